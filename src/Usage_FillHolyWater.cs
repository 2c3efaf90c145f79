/*
 * Refills holy water, swaps the empty bottle for a full one and sets the received flag. The first
 * fill also grants weapon 1 and starts a tutorial prompt on the hero. Later fills select weapon 1
 * only when the current weapon id is 0.
 */
using System.Collections;
using UnityEngine;

public class Usage_FillHolyWater : Usage
{
  public Usage_FillHolyWater( UsageInfo config ) : base( config )
  {
  }

  protected override IEnumerator Use()
  {
    // Empty usageParams adds 5; otherwise the parsed number is added. For example, 3 potions of a
    // maximum 6 plus 5 gives 8, which is clamped to 6.
    Hero.instance.curPotions +=
      ( usageConfig.usageParams == string.Empty ? 5 : int.Parse( usageConfig.usageParams ) );
    if( Hero.instance.curPotions > Hero.instance.maxPotions )
    {
      Hero.instance.curPotions = Hero.instance.maxPotions;
    }

    Inventory.instance.ReplaceItem( "bottle_empty", "bottle_full" );
    if( Inventory.instance.IsItemSelected( "bottle_full" ) )
    {
      Inventory.instance.RefreshSelectedItemDesc();
    }

    // Mark holy water as received
    GameState.instance.SetStateFlag("Recv_HolyWater", 1);

    if( !Hero.instance.hasWeapon1 )
    {
      Hero.instance.hasWeapon1 = true;
      Hero.instance.curWeaponID = 1;
      Hero.instance.StartCoroutine( DoStorySequenceFirstGotWeapon() );
    }
    else if( Hero.instance.curWeaponID == 0 )
    {
      Hero.instance.curWeaponID = 1;
    }
    yield return null;
  }

  protected IEnumerator DoStorySequenceFirstGotWeapon()
  {
    // Get text
    MyGUI.instance.SetMessageText( "Well, a jug of holy water. Guess this is a weapon...");

    float timeWaited = 0;
    // The snapshot is taken after the refill, and the loop ends once the potion count differs from
    // it. After 2 s the hint is set again on every step.
    int curNumPotions = Hero.instance.curPotions;
    do
    {
      yield return new WaitForFixedUpdate();
      timeWaited += Time.fixedDeltaTime;

      if( timeWaited > 2f )
      {
        MyGUI.instance.SetHintText( "Press CTRL to fling holy water. Try it now!" );
      }
    } while( Hero.instance.curPotions == curNumPotions );

    MyGUI.instance.SetHintText( null );
  }
}
