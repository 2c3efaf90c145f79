/*
 * Serializable pairing of a template object with a float weight.
 */
using UnityEngine;

[System.Serializable]
public class LootOverride {
	public GameObject template;
	public float weight;
}
