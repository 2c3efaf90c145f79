/*
 * Sets the hero's weapon to the integer in usageParams, then clears the selected inventory item.
 */
using UnityEngine;
using System.Collections;

public class Usage_SetWeapon : Usage
{
	public Usage_SetWeapon(UsageInfo config) : base(config) {}
	
	protected override IEnumerator Use() {
		Hero.instance.curWeaponID = int.Parse(usageConfig.usageParams);
		Inventory.instance.DeselectItem();
		yield return null;
	}
}
