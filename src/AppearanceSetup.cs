/*
 * Holds one public float, selectorScaling, which defaults to 0.25 and can be set in the inspector.
 */
using UnityEngine;

public class AppearanceSetup : MonoBehaviour {
	
	public float selectorScaling = 0.25f;
}
