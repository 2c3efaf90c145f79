/*
 * Replaces the magicstaff0 item with magicstaff and sets the received flag. The first time, it
 * grants and selects weapon 2 and starts a tutorial sequence. Later uses select weapon 2 only when
 * the current weapon id is 0.
 */
using UnityEngine;
using System.Collections;

public class Usage_GrantWeapon2 : Usage
{
  public Usage_GrantWeapon2( UsageInfo config ) : base( config )
  {}

  protected override IEnumerator Use()
  {
    Inventory.instance.ReplaceItem("magicstaff0", "magicstaff");
    GameState.instance.SetStateFlag( "Recv_MagicStaff", 1);

    if( !Hero.instance.hasWeapon2 )
    {
      Hero.instance.hasWeapon2 = true;
      Hero.instance.curWeaponID = 2;
      Hero.instance.StartCoroutine( DoStorySequenceFirstGotWeapon() );
    }
    else if( Hero.instance.curWeaponID == 0 )
    {
      Hero.instance.curWeaponID = 2;
    }
    yield return null;
  }

  protected IEnumerator DoStorySequenceFirstGotWeapon()
  {
   // Set text
  MyGUI.instance.SetMessageText( "I guess I ... just think fiery thoughts... and ... ");

    float timeWaited = 0;
    // After 2 s the fire hint is set again on every physics step until the first fireball. Two
    // further hints follow, each shown for 10 s after a 1 s gap.
    do
    {
      yield return new WaitForFixedUpdate();
      timeWaited += Time.fixedDeltaTime;

      if( timeWaited > 2f )
      {
        MyGUI.instance.SetHintText( "Press ALT or CTRL to shoot a fireball. Try it now!" );
      }
    } while( Hero.instance.GetNumFireballsFired() == 0 );

    MyGUI.instance.SetHintText( null );

    yield return new WaitForSeconds(1);
    MyGUI.instance.SetHintText( "Shooting fireballs will occasionally consume bones from your inventory.\nIf you don't have any bones, it will drain your health instead!" );
    yield return new WaitForSeconds(10);
    MyGUI.instance.SetHintText( null );

    yield return new WaitForSeconds(1);
    MyGUI.instance.SetHintText( "Switch between your weapons by pressing '1' or '2' on the keyboard, or by clicking the buttons on the screen." );
    yield return new WaitForSeconds(10);
    MyGUI.instance.SetHintText( null );
  }
}
