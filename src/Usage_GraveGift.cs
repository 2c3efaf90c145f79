/*
 * Grants a grave gift by applying the inherited usage settings (powerup, message, item), then
 * starting BestowHeroPoint on the Hero. BestowHeroPoint reads the hero's totalHeroPoints before
 * changing it and picks a scripted sequence from that count. Every branch adds one to both
 * unspentHeroPoints and totalHeroPoints. The sequences mostly poll MyGUI.IsMessaging so each line
 * appears only after the previous message is gone. The phone branch works through the AnswerPhone6
 * state flag and by swapping phone items in the inventory.
 */
using UnityEngine;
using System.Collections;

public class Usage_GraveGift : Usage_CorpseTalk
{
	public Usage_GraveGift(UsageInfo config) : base(config)
	{
	}

	protected override IEnumerator Use() {
		// processParameters() is called before any of the inherited settings below are read.
		processParameters();
		if (bestowJumpmaster) {
			Hero.instance.AddPowerup(Powerup.JumpMasterSecret);
			Statistics.instance.FoundSecret3();
		}
		MyGUI.instance.SelectTarget(null);
		MyGUI.instance.SetMessageText(message, displayDuration, icon, false);
		if (giveItem != null) {
			Inventory.instance.AddItem(giveItem, giveCount);
		}
		// With pauseForDuration set, the hero point waits until the message's display time has
		// passed; otherwise Use waits a single frame.
		if (pauseForDuration) {
			yield return new WaitForSeconds(displayDuration);
		} else {
			yield return null;
		}
		
		// Started on the Hero rather than yielded, so Use returns while this sequence keeps
		// running, even when it waits a long time on player input.
		Hero.instance.StartCoroutine(BestowHeroPoint());
	}
	
	public static IEnumerator BestowHeroPoint() {
		Statistics.instance.DidTask();
		Debug.Log("BestowHeroPoint");
		// The branch depends on the count before this call adds its point: 0 is the first gift, 2
		// and 4 ring the phone, and 7 gives the portal remark only when the flowers event state is
		// set. Every other count, including 7 without that state, just adds the point.
		if (Hero.instance.totalHeroPoints == 0)
		{
			// First grave gift
			yield return new WaitForSeconds(1.0f);
			// Polls each physics step until any message still on screen is dismissed, so the new
			// line does not replace it.
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("I feel odd... my brain is on fire!");
			do
			{
				yield return new WaitForEndOfFrame();
			} while (MyGUI.instance.IsMessaging());
		
			// The point is added before the hint appears, so it is already available when the
			// player opens the powerup window.
			Hero.instance.unspentHeroPoints ++;
			Hero.instance.totalHeroPoints ++;
			MyGUI.instance.SetHintText("Your good deed has made you more powerful!\nClick the button on the bottom right to choose a powerup.");
			// Blocks until PowerupGUI.showWindow is true, so the hint stays up until the player
			// opens the window, however long that takes.
			do
			{
				yield return new WaitForEndOfFrame();
			} while (!Hero.instance.GetComponent<PowerupGUI>().showWindow);
			MyGUI.instance.SetHintText(null);
		}
		else if ((Hero.instance.totalHeroPoints == 2) || (Hero.instance.totalHeroPoints == 4))
		{
			yield return new WaitForSeconds(10.0f);
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			
			// Whichever of phone4 or phone5 the inventory holds becomes phone6. The ReplaceItem
			// results are not checked here.
			Inventory.instance.ReplaceItem("phone4", "phone6");
			Inventory.instance.ReplaceItem("phone5", "phone6");
			
			AudioSource audio = Hero.instance.GetComponent<AudioSource>();
			AudioClip sfx = GameObject.Find("EventRegion_Phonecall").GetComponent<Event_Phonecall>().phoneSfx;
			audio.clip = sfx;
			audio.Play();
			
			MyGUI.instance.SetMessageText("There goes my phone again...");
			float timeWaited = 0.0f;
			float totalTimeWaited = 0.0f;
			// Adds fixedDeltaTime each physics step. The ring replays each time timeWaited passes
			// 2.5 s, then timeWaited is reset. For example, with fixedDeltaTime 0.02 the hint
			// appears after about 500 steps. The loop exits only when something sets AnswerPhone6
			// to nonzero.
			do
			{
				yield return new WaitForFixedUpdate();
				timeWaited += Time.fixedDeltaTime;
				totalTimeWaited += Time.fixedDeltaTime;
				if (timeWaited > 2.5f)
				{
					audio.clip = sfx;
					audio.Play();
					timeWaited = 0.0f;
				}
				if (totalTimeWaited > 10.0f)
				{
					// Set again on every step once 10 s have passed, not just once.
					MyGUI.instance.SetHintText("Find your phone in your inventory and answer it!");
				}
			} while (GameState.instance.GetStateFlag("AnswerPhone6") == 0);
			
			Inventory.instance.DeselectItem();
			Inventory.instance.ReplaceItem("phone6", "phone7");
			
			// The hint is cleared only if it was shown, so an unrelated hint is left in place.
			if (totalTimeWaited > 10.0f)
			{
				MyGUI.instance.SetHintText(null);
			}
			audio.Stop();
			
			// The count is still 2 or 4 here, because the counters are raised only after the
			// dialogue.
			if (Hero.instance.totalHeroPoints == 2)
			{
				MyGUI.instance.SetMessageText("Hello?");
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("Can you reach my grave?", -1f, "boyfriend", false);
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("I think it's blocked.");
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("Okay, I'll see what I can do from here.\n\nIn the mean time, keep helping the distressed spirits... I can tell you're becoming more powerful.\n\nOh crap, gotta go. <color=ff0000>&lt;Click&gt;</color>", -1f, "boyfriend", false);
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("Wait!\n\n...\nDamn!");
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
			}
			else
			{
				MyGUI.instance.SetMessageText("Christopher?");
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("Okay, SueBun, go find the statues now. I found where Destriel was hiding the binding books, and brought them to your plane.", -1f, "boyfriend", false);
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("... I hate that nickname, but I miss you calling me that.\n\nNobody's called me SueBun since you died. ... Or pretended to die?");
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("I'm so sorry for how this turned out. I miss you every second.\n\nI have to run, but don't be too afraid of Destriel -- there's a rebellion forming among his own legions. He's just a petty tyrant. In the big picture, he's just a pawn.\n\nWhat? Oh crap, I think he heard me!<color=ff0000>&lt;Click&gt;</color>", -1f, "boyfriend", false);
				do
				{
					yield return new WaitForFixedUpdate();
				} while (MyGUI.instance.IsMessaging());
				MyGUI.instance.SetMessageText("Christopher? ...\n\nWell, I guess I should work my way to the statues blocking the way to his grave.");
				// Only the fourth-point call sets StatueBlockade2Active.
				GameState.instance.SetStateFlag("StatueBlockade2Active", 1);
			}
		
			// Resets the flag and returns the phone to phone5, so a later call finds phone5 to
			// replace and waits on AnswerPhone6 again.
			GameState.instance.SetStateFlag("AnswerPhone6", 0);
			Inventory.instance.ReplaceItem("phone7", "phone5");
			
			Hero.instance.unspentHeroPoints += 1;
			Hero.instance.totalHeroPoints += 1;
		}
		else if ((Hero.instance.totalHeroPoints == 7) && (GameState.instance.IsState("Event_ChristopherFlowers_Complete")))
		{
			yield return new WaitForSeconds(1.5f);
			
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("I think I might be able to use the portal doodad now.");
			
			Hero.instance.unspentHeroPoints += 1;
			Hero.instance.totalHeroPoints += 1;
		}
		else
		{
			Hero.instance.unspentHeroPoints ++;
			Hero.instance.totalHeroPoints ++;
		}
	}
}
