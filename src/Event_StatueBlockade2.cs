/*
 * Runs the second statue puzzle the same way as the first, with three differences: no remark
 * depends on the toggle count, the barriers checked are 10, 13, 14, 15 and 18, and the reset
 * covers switches e to h and die2. It also listens for the StatueBlockade2Active state flag and
 * then activates every child named Bookstand along with its descendants.
 */
using UnityEngine;
using System.Collections;

public class Event_StatueBlockade2 : StateFlagHandler {
	public GameObject eventCamera;
	
	int nTimesActivated;
	string curSwitchName;
	
	public override void OnStateFlagChanged (string stateFlag, int val) {
		// On event trigger.
		if (stateFlag == "StatueBlockade2Active") {
			// Only direct children of this object are searched, not deeper descendants.
			foreach (Transform child in transform) {
				if (child.gameObject.name == "Bookstand") {
					child.gameObject.SetActiveRecursively (true);
				}
			}
		}
	}
	
	public void DoEvent (string switchName) {
		curSwitchName = switchName;
		StartCoroutine (EngageEvent ());
	}
	
	void switchCameras (GameObject mainCamera, GameObject eventCamera, bool useMainCamera) {
		mainCamera.GetComponent<Camera>().enabled = useMainCamera;
		mainCamera.GetComponent<AudioListener>().enabled = useMainCamera;
		eventCamera.GetComponent<Camera>().enabled = !useMainCamera;
		eventCamera.GetComponent<AudioListener>().enabled = !useMainCamera;
	}
	
	protected IEnumerator EngageEvent () {
		// Don't do anything if already done
		if (GameState.instance.GetStateFlag("StatueRaiseLowerPuzzle2_Done") == 1) {
			// Returning here, before the decrement, keeps input enabled once the puzzle is done.
			yield break;
		}			
		// Freeze input.
		GameObject mainCamera = GameObject.Find("Main Camera");
		InputDrive.instance.controlsEnabled--;
		if (nTimesActivated == 0) {
			yield return new WaitForSeconds(1.5f);
		}
		
		switchCameras (mainCamera, eventCamera, false);
		
		int nTimesToggled = GameState.instance.GetStateFlag("nTimesStatuesToggled2");
		GameState.instance.SetStateFlag("nTimesStatuesToggled2", nTimesToggled+1);
		
		// Play sound of devastation and doom
		AudioSource audio = GetComponentInChildren<AudioSource>();
		audio.Play ();
		// Switch it
		GameState.instance.SetStateFlag("StatueRaiseLower_"+curSwitchName, 1);
		
		yield return new WaitForSeconds(3.6f);
		
		switchCameras (mainCamera, eventCamera, true);
		InputDrive.instance.controlsEnabled++;
		
		// If all switches are off
		if (GameState.instance.GetStateFlag("StatueLowered_StatueBarrier10") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_StatueBarrier13") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_StatueBarrier14") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_StatueBarrier15") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_StatueBarrier18") > 0) {
			GameState.instance.SetStateFlag("StatueRaiseLowerPuzzle2_Done", 1);
			// Reset the switches, make sound again, say "and it's going away"
			MyGUI.instance.SetMessageText ("Got it!");
			// Five seconds pass between marking the puzzle done and resetting the switches to -1
			// and replaying the sound.
			yield return new WaitForSeconds(5f);
			GameState.instance.SetStateFlag("StatueRaiseLower_e", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_f", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_g", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_h", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_die2", -1);
			// Play sound of devastation and doom
			audio.Play ();
			yield return new WaitForSeconds(1f);
			MyGUI.instance.SetMessageText ("And now they're giving up and going away.");
		}
	}
}
