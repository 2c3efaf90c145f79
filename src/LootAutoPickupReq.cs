/*
 * Three named options; Never, valued 0, is the enum's default value.
 */
using UnityEngine;

public enum LootAutoPickupReq {
	Never,
	Always,
	MagneticBone
}
