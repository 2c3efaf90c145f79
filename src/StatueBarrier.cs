using UnityEngine;

/// <summary>
/// A statue of a blockade puzzle. Each time "StatueRaiseLower_" + one of its switches is set to 1
/// it is raised or lowered, and "StatueLowered_" + its name is set to 1 when lowered and 0 when
/// raised. Lowered, its children (the statue and its colliders) are inactive, so it no longer
/// blocks the way. A -1 on one of its switches sends it away for good.
/// </summary>
public class StatueBarrier : StateFlagHandler {
	/// <summary>
	/// The switches that move this statue: the names the switch usages pass as usageParams.
	/// </summary>
	public string[] switchNames;
	public bool startsLowered;

	private bool lowered;

	void Start() {
		// A statue that starts lowered must report it, or its blockade can never see it lowered.
		if (startsLowered) {
			SetLowered(true);
		}
	}

	public override void OnStateFlagChanged(string stateFlag, int val) {
		foreach (string switchName in switchNames) {
			if (stateFlag == "StatueRaiseLower_" + switchName) {
				if (val == 1) {
					SetLowered(!lowered);
				} else if (val == -1) {
					gameObject.SetActiveRecursively(false);
				}
			}
		}
	}

	void SetLowered(bool lower) {
		lowered = lower;
		foreach (Transform child in transform) {
			child.gameObject.SetActiveRecursively(!lower);
		}
		GameState.instance.SetStateFlag("StatueLowered_" + gameObject.name, lower ? 1 : 0);
	}
}
