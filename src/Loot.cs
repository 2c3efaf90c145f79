/*
 * UsageInfo is serializable data describing how something is used and what it needs; Loot is a
 * Selectable pickup that can spin and, when the hero enters its trigger, runs its first usage if
 * its auto-pickup rule allows.
 */
using UnityEngine;

[System.Serializable]
public class UsageInfo {
	public string displayVerb;
	public string usageName;
	public string usageParams;
	public string messageAfterUsage;
	public string setFlag;
	public string requireFlag;
	public string requireItemID;
	public int requireItemMinCount = 1;
	public int requireItemMaxCount = 99999;
	public int destroyItemCount;
	public int requiredMinNumberOfFlowers;
	public int requiredMaxNumberOfFlowers;
	public int requiredMinHeroPoints;
	public int requiredMaxHeroPoints;
	public UsageEnum doAnimation;
	public UsageSfx doSfx;
	public bool destroyObjectAfterUse;

	public UsageInfo Clone() {
		// A shallow member copy.
		return this.MemberwiseClone() as UsageInfo;
	}
}

public class Loot : Selectable {
	public float pickupRadius = 2.0f;
	public LootAutoPickupReq autoPickupReq;
	public bool rotateAppealingly;

	// Update is called once per frame
	protected virtual void FixedUpdate () {
		if (rotateAppealingly) {
			// Spins 30 degrees per second about its local x axis and about world up.
			transform.Rotate(Vector3.right * Time.fixedDeltaTime * 30);
			transform.Rotate(Vector3.up * Time.fixedDeltaTime * 30, Space.World);
		}
	}

	void OnTriggerEnter(Collider byWho) {
		if (byWho.gameObject.GetComponent<Hero>() != null) {
			// automatic
			if (autoPickupReq == LootAutoPickupReq.Always ||
				(autoPickupReq == LootAutoPickupReq.MagneticBone && Hero.instance.HasPowerup(Powerup.MagneticBone))) {
					if (usages.Length > 0)
						Usage.doUsageRoutine(usages[0], this.gameObject, null, true);
			}
		}
	}
}
