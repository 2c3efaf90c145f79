/*
 * Runs the fake-Christopher encounter in two stages. When the hero enters the trigger, two lines
 * play and the Christopher object is spawned into christopherTrap. Later, when the ChristopherTrap
 * state flag arrives, DoEvent1 plays the dialogue, transforms that object through BecomeAMonster,
 * spawns lackeys at sibling spawn spots and starts looping battle music. It then polls until the
 * lackeys and the registered boss are dead or destroyed, fades the music, plays the closing lines
 * and sets Event_ChristopherTrap_Complete to 1. The trigger must fire first, because DoEvent1
 * reads christopherTrap without a null check.
 */
using UnityEngine;
using System.Collections;

public class Event_ChristopherTrap : StateFlagHandler {
	public Transform christopherSpawnSpot;
	public GameObject christopherTemplate;
	public GameObject lackeyTemplate;
	public AudioClip bgm;
	
	GameObject christopherTrap;
	/// <summary>
	/// Boss that SetBossMonster registers, polled in the battle loop. While it is null it counts as
	/// dead, so the fight can end on the lackeys alone.
	/// </summary>
	GameObject bossMonster;
	bool isTriggered;
	
	/// <summary>
	/// Unity runs an IEnumerator OnTriggerEnter as a coroutine, so the waits below pause only this
	/// handler and not the physics callback.
	/// </summary>
	IEnumerator OnTriggerEnter(Collider byWho) {
		// isTriggered is set at once, so re-entering while the messages play starts no second run.
		if (!isTriggered && byWho.gameObject == Hero.instance.gameObject) {
			isTriggered = true;
			MyGUI.instance.SetMessageText ("What in the world? Where'd the graveyard go?");
			// Each message stays up for at least 4 seconds. The loop then polls once per physics
			// step until the GUI reports that the message is finished.
			yield return new WaitForSeconds (4f);
			do {
				yield return new WaitForFixedUpdate ();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("It's like a statue factory had a serious malfunction...");
			yield return new WaitForSeconds (4f);
			do {
				yield return new WaitForFixedUpdate ();
			} while (MyGUI.instance.IsMessaging());
			
			christopherTrap = (GameObject)Instantiate (christopherTemplate, christopherSpawnSpot.position, christopherSpawnSpot.rotation);
		}
	}
	
	public void SetBossMonster (GameObject boss) {
		bossMonster = boss;
	}
	
	public override void OnStateFlagChanged (string stateFlag, int val) {
		// On event trigger.
		if (stateFlag == "ChristopherTrap") {
			StartCoroutine (DoEvent1());
		}
	}
	
	/// <summary>
	/// Every line is shown and then awaited with the same poll, so the script moves on only as each
	/// message completes.
	/// </summary>
	protected IEnumerator DoEvent1 () {
		GameObject mainCamera = GameObject.Find("Main Camera");
		MyGUI.instance.SetMessageText ("Hi Susan. You look good!", -1f, "boyfriend", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Is that really you, Chris?");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Kind of. I'm projected into your consciousness. You know how I always joked that you were psychic?", -1f, "boyfriend", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Yeah?", 1.5f);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Turns out I wasn't joking. Which means there's a way you can help me come back!", -1f, "boyfriend", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("... You've lost me. I'm psychic?");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Yeah! You have tons of latent power. I can open up your mind to all your possibilities.\n\nYou just need to find a knife and shed a drop of blood onto my grave.", -1f, "boyfriend", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Uh huh. Sounds like... what, a magic spell, right?");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Yes. To augment your powers.\n\nSo you can bring me back!", -1f, "boyfriend", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Mmmhmm. I see.");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("You seem hesitant. I don't understand.", -1f, "boyfriend", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Well, it's just that you're not my husband.\n\nHe would have called me by my pet name. And the real Christopher hates being called 'Chris', and he would make a face whenever I called him that.\n\nYou're a fake.");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Well, you can't blame me for trying.", -1f, "skeletonmage", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Sure I can.");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		
		// Christopher turns into a monster!
		BecomeAMonster monster = christopherTrap.GetComponent<BecomeAMonster>();
		// Yielding the component's own coroutine suspends this one until Transition finishes, so
		// the lackeys appear only after the transformation.
		yield return monster.StartCoroutine(monster.Transition ());
		
		// Spawn chaos. Kill Christopher.
		int nLackeys = 0;
		// Makes two passes over the parent's children. The first counts those named
		// LackeySpawnSpot to size the array, and the second fills it in the same order. With three
		// such spots the array has length 3 and idx runs from 0 to 2.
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
		// The battle music replaces whatever clip the main camera's AudioSource held and loops at
		// full volume until it is stopped below.
		AudioSource audio = mainCamera.GetComponent<AudioSource>();
		audio.clip = bgm;
		audio.loop = true;
		audio.volume = 1f;
		audio.Play();
		MyGUI.instance.SetMessageText ("I'll just shed your blood on the grave myself!", -1f, "skeletonmage", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Let's see if you like holy water.");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		
		
		// Loop while Christopher or any summoned monster is still alive.
		float timeSpent = 0f;
		// timeSpent grows by 0.25 on each poll, so 120 polls reach the 30-second mark that the
		// outer loop tests.
		bool diedEarly = false;
		bool bossAlive;
		do {
			bool anyAlive;
			
			// The inner loop ends only when no lackey and no boss is alive. A destroyed lackey
			// (null) counts as dead, and the scan stops at the first living one.
			do {
				anyAlive = false;
				bossAlive = false;
				yield return new WaitForSeconds(0.25f);
				timeSpent += 0.25f;
				foreach (GameObject lackey in lackeys) {
					if (lackey != null && !lackey.GetComponent<Monster>().IsDead()) {
						anyAlive = true;
						break;
					}
				}
				if (bossMonster != null && !bossMonster.GetComponent<Monster>().IsDead ()) {
					anyAlive = true;
					bossAlive = true;
				}
				
				// Stop the music if the player died.
				if (Hero.instance.IsDead ()) {
					// The music stops when the hero dies, but polling goes on. diedEarly only
					// skips the fade afterwards.
					diedEarly = true;
					audio.Stop ();
					audio.volume = 1f;
				}
			} while (anyAlive);
		} while (timeSpent < 30f && bossAlive);
		
		// If not killed, continue.
		if (!diedEarly) {
			// Lowers the volume by fixedDeltaTime on each physics step for one second; with a 0.02
			// step that is 50 steps from 1 to about 0. The volume is then reset to 1 so the next
			// clip on this source starts at full volume.
			float t = 1f;
			while (t > 0f) {
				yield return new WaitForFixedUpdate();
				t -= Time.fixedDeltaTime;
				audio.volume -= Time.fixedDeltaTime;
			}
			audio.Stop ();
			audio.volume = 1f;
		}
		
		MyGUI.instance.SetMessageText ("Fool! We aren't the enemy here! Can't you tell that Destriel is coming? And you are to blame!", -1f, "skeletonmage", false);
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		MyGUI.instance.SetMessageText ("Okay. First, you melt in holy water, so you can give up the holier-than-thou act, because you are LITERALLY unholy. Second, I...\n\nDamn, he melted before I finished. Rude!");
		do {
			yield return new WaitForFixedUpdate ();
		} while (MyGUI.instance.IsMessaging());
		
		// Completion is signalled through GameState only after the last line has finished.
		GameState.instance.SetStateFlag("Event_ChristopherTrap_Complete",1);
	}
}
