using UnityEngine;

// When the specified flags change, toggles the emission status of the particle emitters.
public class ParticleToggle : StateFlagHandler {

	public string stateFlagToActivate;
	public string stateFlagToDeactivate;
	
	void Start () {
	}
	
	public override void OnStateFlagChanged(string stateFlag, int val) {
		// Can be set one but not the other.. at least that's all we have code for right now
		bool toggleOn = GameState.instance.IsState(stateFlagToActivate);
		bool toggleOff = GameState.instance.IsState(stateFlagToDeactivate);
		if (toggleOn && !toggleOff) {
			EUtils.setAllEmitters(gameObject, true);
		}
		else if (toggleOff) {
			EUtils.setAllEmitters(gameObject, false);
		}
	}

}
