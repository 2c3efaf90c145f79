/*
 * Shows a corpse's spoken message and can give items. It either holds the usage routine for the
 * message's duration or lets the routine continue. Parameters in usageParams are parsed on each
 * Use into the protected fields, and subclasses can extend processParameter. The follow-up message
 * waits until the corpse message is done.
 */
using UnityEngine;
using System.Collections;

public class Usage_CorpseTalk : Usage
{
  protected bool pauseForDuration = false;
  protected string giveItem = null;
  protected bool bestowJumpmaster = false;
  protected float displayDuration = -1f;
  protected string message = string.Empty;
  protected int giveCount = 1;
  protected string icon = "corpse";

  public Usage_CorpseTalk( UsageInfo config ) : base( config )
  {
  }

  /// <summary>
  /// With a pause, doUsage only reaches this point after the message's duration, so the text can
  /// show at once. Otherwise it waits for the GUI to finish messaging.
  /// </summary>
  protected override void DisplayMessageAfterUsage()
  {
    if( pauseForDuration)
    {
      base.DisplayMessageAfterUsage();
    }
    else
    {
      Hero.instance.StartCoroutine( DoDelayedPostText() );
    }
  }

  IEnumerator DoDelayedPostText()
  {
    // Polls once per physics step, always at least once, until no message is showing.
    do
    {
      yield return new WaitForFixedUpdate();
    } while( MyGUI.instance.IsMessaging() );

    MyGUI.instance.SetMessageText( usageConfig.messageAfterUsage );

    yield return null;
  }

  /// <summary>
  /// Returns false for an unknown key so processParameters can log it. A bare value, which has an
  /// empty key, becomes the message.
  /// </summary>
  protected virtual bool processParameter( string key, string val )
  {
    if( key == "message" || key == "msg" || key == string.Empty )
    {
      message = val;
    }
    else if( key == "jumpmaster" )
    {
      bestowJumpmaster = true;
    }
    else if( key == "pause" || key == "pauseforduration" )
    {
      pauseForDuration = bool.Parse( val );
    }
    else if( key == "give" )
    {
      giveItem = val;
    }
    else if( key == "count" )
    {
      giveCount = int.Parse( val );
    }
    else if( key == "icon" )
    {
      icon = val;
    }
    else
    {
      return false;
    }

    return true;
  }

  protected void processParameters()
  {
    // Parameters are separated by `, each one given as key=value or as a bare message
    string[] splitParams = usageConfig.usageParams.Split('`');
    foreach( string parameter in splitParams )
    {
      // Only the first two '=' pieces are used, so "give=bone=x" yields key give and value bone.
      // For example, "msg=Hello`give=bone`count=2" sets the message and gives two bones.
      string[] splitParameter = parameter.Split('=');
      string key = string.Empty;
      string val = string.Empty;
      if( splitParameter.Length == 1 )
      {
        key = string.Empty;
        val = splitParameter[0].Trim();
      }
      else
      {
        key = splitParameter[0].Trim().ToLower();
        val = splitParameter[1].Trim();
      }

      bool success = processParameter( key, val );
      if( !success )
      {
        Debug.LogError( "Error processing CorpseTalk/GraveGift parameters: unhandled param: \"" + key + "\" = \"" + val + "\".\nFull parameters are " + usageConfig.usageParams );
      }
    }
    // -1 means the message's length-based duration, so a pause waits for the message.
    if( displayDuration == -1 )
    {
      displayDuration = MyGUI.instance.GetOptimalDuration( message );
    }
  }

  protected override IEnumerator Use()
  {
    processParameters();

    MyGUI.instance.SelectTarget( null );

    // Set message display time and put out text
    MyGUI.instance.SetMessageText( message, displayDuration, icon, false );

    if( giveItem != null )
    {
      Inventory.instance.AddItem( giveItem, giveCount );
    }

    if( pauseForDuration )
    {
      // Holding here keeps doUsage from showing its follow-up text or destroying the object until
      // the message has had its time.
      yield return new WaitForSeconds( displayDuration );
    }
    else
    {
      yield return null;
    }
  }
}
