/*
 * Adds the item named by usageParams to the inventory. Taking "spoon" also records it in
 * Statistics.
 */
using UnityEngine;
using System.Collections;

public class Usage_Take : Usage
{
	public Usage_Take(UsageInfo config) : base(config)
	{
	}

	protected override IEnumerator Use() {
		Inventory.instance.AddItem(usageConfig.usageParams);
		if (usageConfig.usageParams == "spoon")
		{
			Statistics.instance.FoundSpoon();
		}
		yield return null;
	}
}
