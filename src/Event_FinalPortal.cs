/*
 * Runs the final portal fight when the Event_FinalPortal state flag arrives. It spawns a lackey at
 * each sibling named LackeySpawnSpot and a boss at each sibling named BossSpawnSpot, starts
 * looping music on the main camera, and polls every 0.25 seconds until no boss is alive. It then
 * fades the music, activates exitDoor, plays a closing line and sets Event_FinalPortal_Complete to
 * 1.
 */
using UnityEngine;
using System.Collections;

public class Event_FinalPortal : StateFlagHandler {
	public GameObject lackeyTemplate;
	public GameObject bossTemplate;
	public GameObject exitDoor;
	public AudioClip bgm;
	
	GameObject[] bossMonsters;
	
	public override void OnStateFlagChanged (string stateFlag, int val) {
		// On event trigger.
		if (stateFlag == "Event_FinalPortal") {
			StartCoroutine (DoEvent1());
		}
	}
	
	protected IEnumerator DoEvent1 () {
		MyGUI.instance.SetMessageText ("It's activated. Something's happening... I can sort of sense it... Uh oh...\n\nI think it has bodyguards.");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		// Spawn chaos.
		int nLackeys = 0;
		foreach (Transform child in transform.parent) {
			if (child.gameObject.name == "LackeySpawnSpot") {
				nLackeys++;
			}
		}
		GameObject[] lackeys = new GameObject[nLackeys];
		
		int idx = 0;
		foreach (Transform child in transform.parent) {
			if (child.gameObject.name == "LackeySpawnSpot") {
				lackeys[idx++] = (GameObject)Instantiate (lackeyTemplate, child.transform.position, child.transform.rotation);
			}
		}
		
		
		
		// Uses the same count-then-fill pattern as the lackeys. With no BossSpawnSpot the array is
		// empty and the fight below ends after a single poll.
		int nBosses = 0;
		foreach (Transform child in transform.parent) {
			if (child.gameObject.name == "BossSpawnSpot") {
				nBosses++;
			}
		}
		GameObject[] bosses = new GameObject[nBosses];
		
		idx = 0;
		foreach (Transform child in transform.parent) {
			if (child.gameObject.name == "BossSpawnSpot") {
				bosses[idx++] = (GameObject)Instantiate (bossTemplate, child.transform.position, child.transform.rotation);
			}
		}
		
		
		// This line is not awaited, so it shows while the music starts and the fight begins.
		MyGUI.instance.SetMessageText ("This might get stressful...");
		
		GameObject mainCamera = GameObject.Find("Main Camera");
		// Turn on BGM.
		AudioSource audio = mainCamera.GetComponent<AudioSource>();
		audio.clip = bgm;
		audio.loop = true;
		audio.volume = 1f;
		audio.Play();
		
		// Loop while any boss is alive
		bool diedEarly = false;
		float timeSpent = 0f;
		bool bossAlive;
		// Only bosses are checked, so surviving lackeys do not keep the loop running. A destroyed
		// boss (null) counts as dead.
		do {
			bossAlive = false;
			
			yield return new WaitForSeconds(0.25f);
			timeSpent += 0.25f;
			foreach (GameObject boss in bosses) {
				if (boss != null && !boss.GetComponent<Monster>().IsDead()) {
					bossAlive = true;
					break;
				}
			}
			// Stop the music if the player died.
			if (Hero.instance.IsDead ()) {
				diedEarly = true;
				audio.Stop ();
				audio.volume = 1f;
			}
		} while (bossAlive);
		
		// If not killed, continue.
		if (!diedEarly) {
			// The same one-second fade as the other events, after which the volume goes back to 1
			// for the next clip.
			float t = 1f;
			while (t > 0f) {
				yield return new WaitForFixedUpdate();
				t -= Time.fixedDeltaTime;
				audio.volume -= Time.fixedDeltaTime;
			}
			audio.Stop ();
			audio.volume = 1f;
		}
		
		exitDoor.SetActiveRecursively(true);
		
		MyGUI.instance.SetMessageText ("Got it! Piece of cake. And now to blow this joint...");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		
		GameState.instance.SetStateFlag("Event_FinalPortal_Complete",1);
	}
}
