using UnityEngine;

/// <summary>
/// Base for scripts on objects tagged "StateFlagHandler": GameState.SetStateFlag tells each of
/// them of every flag it sets. Does nothing unless overridden.
/// </summary>
public class StateFlagHandler : MonoBehaviour {
	public virtual void OnStateFlagChanged(string stateFlag, int val) {
	}
}
