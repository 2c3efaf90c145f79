/*
 * Heals 8 with the MarrowMaster powerup or 1 without it, and adds one bone to the inventory.
 */
using UnityEngine;
using System.Collections;

public class Usage_LootBone : Usage
{
  public Usage_LootBone( UsageInfo config ) : base( config ) {}

  protected override IEnumerator Use()
  {
    if( Hero.instance.HasPowerup(Powerup.MarrowMaster) )
    {
      Hero.instance.BoostHealth(8);
    }
    else
    {
      Hero.instance.BoostHealth(1);
    }


    Inventory.instance.AddItem("bone");
    yield return null;
  }
}
