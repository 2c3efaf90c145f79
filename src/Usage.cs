/*
 * Runs a configured interaction with a scene object or an inventory item. factoryInstantiate picks
 * a subclass from the config's usage name, and doUsageRoutine starts doUsage on MyGUI's instance.
 * doUsage checks IsUsable, plays the hero's animation and applies sound, flag and item costs. It
 * then waits for the subclass's Use, shows the follow-up message and, if configured, destroys the
 * used object. The static isUsing marks a routine in progress, and usee and usee_item carry the
 * current target from doUsage to Use and DestroyAfterUse.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class Usage
{
  protected UsageInfo usageConfig;
  /// <summary>
  /// Set by doUsage before Use runs; read by subclass Use methods and by DestroyAfterUse.
  /// </summary>
  protected GameObject usee;
  protected string usee_item;

  /// <summary>
  /// Shared by every Usage. It is true from the start of a usable routine until that routine ends
  /// or its animation fails.
  /// </summary>
  public static bool isUsing = false;

  public Usage( UsageInfo config )
  {
    usageConfig = config;
  }

  public virtual string GetVerb()
  {
    return usageConfig.displayVerb;
  }

  /// <summary>
  /// Every configured requirement must hold. A null or empty string field skips its check.
  /// </summary>
  public bool IsUsable()
  {
    bool usable = true;

    if( usageConfig.requireFlag != null && usageConfig.requireFlag != string.Empty )
    {
      if( !GameState.instance.IsState( usageConfig.requireFlag ) )
      {
        usable = false;
      }
    }

    if( usageConfig.requireItemID != null && usageConfig.requireItemID != string.Empty )
    {
      int itemCount = Inventory.instance.GetNumItems( usageConfig.requireItemID );
      if( itemCount < usageConfig.requireItemMinCount || itemCount > usageConfig.requireItemMaxCount )
      {
        usable = false;
      }
    }

    // Red, pink and purple flowers count as one pool, and both bounds apply to the total.
    if( usageConfig.requiredMinNumberOfFlowers > 0 || usageConfig.requiredMaxNumberOfFlowers > 0 )
    {
      int totalNumberOfFlowers = Inventory.instance.GetNumItems("flower_red");
      totalNumberOfFlowers += Inventory.instance.GetNumItems("flower_pink");
      totalNumberOfFlowers += Inventory.instance.GetNumItems("flower_purple");

      if( totalNumberOfFlowers < usageConfig.requiredMinNumberOfFlowers || totalNumberOfFlowers > usageConfig.requiredMaxNumberOfFlowers )
      {
        usable = false;
      }
    }

    // The hero-point range is checked only when its maximum is nonzero; a minimum on its own is
    // ignored.
    if( usageConfig.requiredMaxHeroPoints != 0 )
    {
      if( Hero.instance.totalHeroPoints < usageConfig.requiredMinHeroPoints || Hero.instance.totalHeroPoints > usageConfig.requiredMaxHeroPoints )
      {
        usable = false;
      }
    }

    return usable;
  }

  public bool ShouldDestroyObjectAfterUse()
  {
    return usageConfig.destroyObjectAfterUse;
  }

  protected virtual void DisplayMessageAfterUsage()
  {
    MyGUI.instance.SetMessageText( usageConfig.messageAfterUsage );
  }

  protected virtual void DestroyAfterUse()
  {
    if( usee )
    {
      GameObject.Destroy( usee );
    }

    if( usee_item != null && usee_item != string.Empty )
    {
      Inventory.instance.DeleteItem( usee_item );
    }
  }

  protected virtual IEnumerator Use()
  {
    yield return null;
  }

  public static void doUsageRoutine( Usage usage, GameObject obj, string itemId )
  {
    doUsageRoutine( usage, obj, itemId, false );
  }

  /// <summary>
  /// Usage is not a MonoBehaviour, so MyGUI's instance hosts the coroutine.
  /// </summary>
  public static void doUsageRoutine( Usage usage, GameObject obj, string itemId, bool ignoreAnimation )
  {
    MyGUI.instance.StartCoroutine( usage.doUsage( obj, itemId, ignoreAnimation ) );
  }

  protected IEnumerator doUsage( GameObject obj, string itemId, bool ignoreAnimation )
  {
    // A refusal leaves isUsing unset and changes nothing.
    if( !IsUsable() )
    {
      MyGUI.instance.SetMessageText("I can't use that right now.");
      yield break;
    }

    isUsing = true;

    usee = obj;
    usee_item = itemId;

    if( usageConfig.doAnimation != UsageEnum.None && !ignoreAnimation)
    {
      switch( usageConfig.doAnimation )
      {
        case UsageEnum.PayRespects:
          yield return Hero.instance.StartCoroutine(
            Hero.instance.ForcePlayAnimation(
            "duck_start,duck_loop,duck_stop",
            ForcePlayStopConditions.Dead | ForcePlayStopConditions.Hurt
          ) );
        break;

        case UsageEnum.Pickup:
          yield return Hero.instance.StartCoroutine(
            Hero.instance.ForcePlayAnimation(
            "duck_start,duck_stop",
            ForcePlayStopConditions.Dead
          ) );
        break;
      }

      // If the forced animation reports failure, the use stops before any sound, flag, item or
      // effect is applied.
      if( !Hero.instance.DidLastForcePlaySucceed )
      {
        isUsing = false;
        yield break;
      }
    }

    if( usageConfig.doSfx != UsageSfx.None )
    {
      Hero.instance.DoUsageSfx( usageConfig.doSfx );
    }

    if( usageConfig.setFlag != null && usageConfig.setFlag != string.Empty )
    {
      GameState.instance.SetStateFlag( usageConfig.setFlag, 1);
    }

    // Items are consumed before Use runs, so Use sees the inventory after the cost.
    if( usageConfig.destroyItemCount > 0 )
    {
      if( usageConfig.requireItemID != string.Empty )
      {
        Inventory.instance.DeleteItem( usageConfig.requireItemID, usageConfig.destroyItemCount );
      }
      else if( usageConfig.requiredMinNumberOfFlowers > 0 || usageConfig.requiredMaxNumberOfFlowers > 0 )
      {
        // Note - this bit isn't very "extendable" as it only deletes flowers.
        int total = Inventory.instance.DeleteItem( "flower_purple", usageConfig.destroyItemCount );
        // The counts returned so far are subtracted from each request. If the purple call returns
        // 1 of 3, red is asked for 2, and pink for whatever remains.
        total += Inventory.instance.DeleteItem( "flower_red", usageConfig.destroyItemCount - total );
        total += Inventory.instance.DeleteItem( "flower_pink", usageConfig.destroyItemCount - total );
      }
      
    }

    // Runs the subclass's Use on the hero and waits for it, so the message and the destruction
    // follow its effects.
    yield return Hero.instance.StartCoroutine(Use());

    if( usageConfig.messageAfterUsage != null && usageConfig.messageAfterUsage != string.Empty )
    {
      DisplayMessageAfterUsage();
    }

    if( ShouldDestroyObjectAfterUse() )
    {
      DestroyAfterUse();
    }

    isUsing = false;
  }

   public static Usage factoryInstantiate( UsageInfo config )
  {
    // Matching ignores case. An empty name gives the plain Usage, whose Use does nothing, and an
    // unknown name logs an error and falls back to the same.
    string name = config.usageName.ToLower();
    switch( name )
    {
      case "sip":
        return new Usage_Sip( config );
      case "switch":
        return new Usage_Switch( config );
      case "switch2":
        return new Usage_Switch2( config );
      case "take":
        return new Usage_Take( config );
      case "heal":
        return new Usage_Heal( config );
      case "activatechild":
        return new Usage_ActivateChild( config );
      case "fillholywater":
        return new Usage_FillHolyWater( config );
      case "corpsetalk":
        return new Usage_CorpseTalk( config );
      case "gravegift":
        return new Usage_GraveGift( config );
      case "lootbone":
        return new Usage_LootBone( config );
      case "stopbeingselectable":
        return new Usage_StopBeingSelectable( config );
      case "grantweapon2":
        return new Usage_GrantWeapon2( config );
      case "setweapon":
        return new Usage_SetWeapon( config );
      case "endgame":
        return new Usage_EndGame( config );
      case "":
        return new Usage( config );
      default:
        Debug.LogError( "Trying to instantiate a verb \"" + config.usageName + "\" that doesn't exist" );
        return new Usage( config );
    }
  }
}
