/*
 * Handles one switch of the first statue puzzle. DoEvent stores the switch name and starts
 * EngageEvent, which freezes input, cuts to eventCamera, sets StatueRaiseLower_ plus that name to
 * 1 and plays the statue sound. It returns control after 3.6 seconds. If all five StatueLowered
 * barrier flags are then positive, the puzzle is marked done and the a to d and die1 switch flags
 * are reset to -1.
 */
using UnityEngine;
using System.Collections;

public class Event_StatueBlockade1 : MonoBehaviour {
	public GameObject eventCamera;
	
	int nTimesActivated;
	string curSwitchName;
	
	// Called from animationcompletenotextrigger script.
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
		if (GameState.instance.GetStateFlag("StatueRaiseLowerPuzzle1_Done") == 1) {
			// This exit comes before controlsEnabled is decremented, so a finished puzzle leaves
			// input untouched.
			yield break;
		}			
		// Freeze input.
		GameObject mainCamera = GameObject.Find("Main Camera");
		InputDrive.instance.controlsEnabled--;
		// nTimesActivated is only read here, so the 1.5-second delay runs on each activation.
		if (nTimesActivated == 0) {
			yield return new WaitForSeconds(1.5f);
		}
		
		switchCameras (mainCamera, eventCamera, false);
		
		// The counter picks a remark: the first toggle (0) and the fifth (4) get one, and the
		// others get none. The counter is stored back incremented.
		int nTimesToggled = GameState.instance.GetStateFlag("nTimesStatuesToggled1");
		// Die1: Need to clear a path
		if (nTimesToggled == 0) {
			yield return new WaitForSeconds(1f);
			MyGUI.instance.SetMessageText ("Hey, the statues are moving!");
		} else if (nTimesToggled == 4) {
			yield return new WaitForSeconds(1f);
			MyGUI.instance.SetMessageText ("I think I need to clear a path through these statues.");
		}
		GameState.instance.SetStateFlag("nTimesStatuesToggled1", nTimesToggled+1);
		
		// Play sound of devastation and doom
		AudioSource audio = GetComponentInChildren<AudioSource>();
		audio.Play ();
		// Switch it
		GameState.instance.SetStateFlag("StatueRaiseLower_"+curSwitchName, 1);
		
		yield return new WaitForSeconds(3.6f);
		
		// The camera and input come back before the completion check, so the closing lines play
		// while the player can move.
		switchCameras (mainCamera, eventCamera, true);
		InputDrive.instance.controlsEnabled++;
		
		// If all switches are off
		if (GameState.instance.GetStateFlag("StatueLowered_Statue1Barrier3") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_Statue1Barrier4") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_Statue1Barrier5") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_Statue1Barrier6") > 0 &&
			GameState.instance.GetStateFlag("StatueLowered_Statue1Barrier7") > 0) {
			GameState.instance.SetStateFlag("StatueRaiseLowerPuzzle1_Done", 1);
			// Reset the switches, make sound again, say "and it's going away"
			MyGUI.instance.SetMessageText ("Ha, that did it.");
			yield return new WaitForSeconds(5f);
			GameState.instance.SetStateFlag("StatueRaiseLower_a", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_b", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_c", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_d", -1);
			GameState.instance.SetStateFlag("StatueRaiseLower_die1", -1);
			// Play sound of devastation and doom
			audio.Play ();
			yield return new WaitForSeconds(1f);
			MyGUI.instance.SetMessageText ("And now they're all going away!");
		}
	}
}
