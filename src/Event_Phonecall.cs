/*
 * Runs the phone-call scene on the hero's first entry, which sets Event_Phonecall. If phone1 can
 * be swapped for phone2 in the inventory, the phone rings until the AnsweredPhone flag is set
 * elsewhere. The item then steps through phone3 and phone4 as the call plays, and the scene ends
 * by setting the Event_Phonecall_End flag.
 */
using UnityEngine;
using System.Collections;

public class Event_Phonecall : MonoBehaviour {
	public AudioClip phoneSfx;
	
	void OnTriggerEnter(Collider byWho) {
		if (GameState.instance.GetStateFlag("Event_Phonecall") == 0 && byWho.gameObject == Hero.instance.gameObject) {
			GameState.instance.SetStateFlag("Event_Phonecall",1);
			StartCoroutine (EngageEvent());
		}
	}
	
	protected IEnumerator EngageEvent () {
		// If the swap fails, the coroutine ends at once, but the trigger flag is already set, so
		// the call will not start again.
		if (Inventory.instance.ReplaceItem("phone1","phone2")) {
			AudioSource audio = Hero.instance.GetComponent<AudioSource>();
			
			// Play phone music
			MyGUI.instance.SetMessageText ("Uh... my phone is ringing!");
			audio.clip = phoneSfx;
			audio.Play ();
			
			
			float timeWaited = 0f;
			float totalTimeWaited = 0f;
			// Replays the ring whenever more than 2.5 seconds of physics time have passed since it
			// last started. Once the total passes 10 seconds the hint is shown, and it is set
			// again on every later step.
			do {
				yield return new WaitForFixedUpdate();
				timeWaited += Time.fixedDeltaTime;
				totalTimeWaited += Time.fixedDeltaTime;
				if (timeWaited > 2.5f) {
					audio.clip = phoneSfx;
					audio.Play ();
					timeWaited = 0f;
				}
				// After sufficient wait, give a hint.
				if (totalTimeWaited > 10f) {
					MyGUI.instance.SetHintText("Find your phone in your inventory and answer it!");
				}
			} while (GameState.instance.GetStateFlag("AnsweredPhone") == 0);
			
			// Remove hint text.
			if (totalTimeWaited > 10f) {
				MyGUI.instance.SetHintText(null);
			}
			
			Inventory.instance.ReplaceItem("phone2","phone3");
			Inventory.instance.DeselectItem();
			
			audio.Stop ();
			
			MyGUI.instance.SetMessageText ("Hello?");
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("Hey babe. You came to my after-party!", -1f, "boyfriend", false);
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("Who is this? Christopher? Is this a joke? That's not funny.");
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("I can't be a prank call because you have no cell reception.\n\nI called to warn you that things aren't going according to plan.", -1f, "boyfriend", false);
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("...", 1f);
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("Look, there's a wave of demonic energy up ahead...", -1f, "boyfriend", false);
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText ("... so you're claiming you're Christopher, and you're alive?");
			do {
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			// This last line is not awaited: the item becomes phone4 and the end flag is set while
			// the message is still showing.
			MyGUI.instance.SetMessageText ("You need holy power to fight demonic energy. There's a pious grave nearby, see if you can... <color=ff0000>&lt;click&gt;", -1f, "boyfriend", false);
			// When he clicks it, he hangs up, "done" phone state.
			Inventory.instance.ReplaceItem("phone3","phone4");
			GameState.instance.SetStateFlag("Event_Phonecall_End",1);
		}
	}
}
