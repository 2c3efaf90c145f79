/*
 * Carries one integer epitaph index as a field on a GameObject.
 */
using UnityEngine;

public class GravestonePopup : MonoBehaviour {
	public int epitaphID;
}
