/*
 * Rotates the used statue one step, then reads the letters shown by the eight statues as a word.
 * One specific word starts a one-time phone call sequence on the Hero. "VANQUISH" sets
 * SpelledDefiance if the GetQuest_Defiance state is set. The phone call rings until AnswerPhone6
 * is set, plays a scripted dialogue, then resets the flag and the phone item.
 */
using UnityEngine;
using System.Collections;

public class Usage_RotateStatue : Usage
{
	public Usage_RotateStatue(UsageInfo config) : base(config)
	{
	}
	
	protected override IEnumerator Use() {
		// The selection is cleared during the rotation and restored afterwards, so the player
		// cannot act on a target while the statue turns.
		Selectable orgSelected = MyGUI.instance.curSelected;
		MyGUI.instance.SelectTarget(null);
		
		RotatingStatue statue = usee.GetComponent<RotatingStatue>();
		// Only the first character of usageParams is passed to Rotate. Waiting for that coroutine
		// means the word below reflects the finished rotation.
		yield return statue.StartCoroutine(statue.Rotate(usageConfig.usageParams[0]));
		MyGUI.instance.SelectTarget(orgSelected);
		
		Debug.Log("All done rotatin'. We're at "+getCurrentStatueWord());
		string curWord = getCurrentStatueWord();
		// HadStatuePhoneCall is set only inside DoEventPhonecall, so the call can still start on a
		// later rotation if it did not run.
		if ((curWord == "CHRISTOP") && !GameState.instance.IsState("HadStatuePhoneCall"))
		{
			Hero.instance.StartCoroutine(DoEventPhonecall());
		}
		else if ((curWord == "VANQUISH") && GameState.instance.IsState("GetQuest_Defiance"))
		{
			GameState.instance.SetStateFlag("SpelledDefiance", 1);
			MyGUI.instance.SetMessageText("\"VANQUISH\". Hopefully that will make the old caretaker happy.");
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Looks up RotatingStatue1 through RotatingStatue8 by name and joins their curDirectionLetter
	/// in that order. For example, letters V,A,N,Q,U,I,S,H from statues 1 to 8 give "VANQUISH".
	/// </summary>
	public static string getCurrentStatueWord()
	{
		string output = string.Empty;
		for (int i = 1; i <= 8; i ++)
		{
			GameObject statue = GameObject.Find("RotatingStatue"+i);
			output += statue.GetComponent<RotatingStatue>().curDirectionLetter;
		}
		return output;
	}

	IEnumerator DoEventPhonecall() {
		// The || short-circuits: phone5 is tried only if replacing phone4 returned false. If
		// neither phone is held, nothing happens and HadStatuePhoneCall stays unset.
		if (Inventory.instance.ReplaceItem("phone4", "phone6") || Inventory.instance.ReplaceItem("phone5", "phone6"))
		{
			GameState.instance.SetStateFlag("HadStatuePhoneCall", 1);
			
			AudioSource audio = Hero.instance.GetComponent<AudioSource>();
			AudioClip sfx = GameObject.Find("EventRegion_Phonecall").GetComponent<Event_Phonecall>().phoneSfx;
			audio.clip = sfx;
			audio.Play();
			
			yield return new WaitForSeconds(1.0f);
			
			MyGUI.instance.SetMessageText("The phone's ringing again...");
			float timeWaited = 0.0f;
			float totalTimeWaited = 0.0f;
			// Same ringing loop as the grave gift call: the ring replays every 2.5 s of fixed
			// time, and a hint appears after 10 s until AnswerPhone6 becomes nonzero.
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
					MyGUI.instance.SetHintText("Find your phone in your inventory and answer it!");
				}
			} while (GameState.instance.GetStateFlag("AnswerPhone6") == 0);
			
			Inventory.instance.DeselectItem();
			Inventory.instance.ReplaceItem("phone6", "phone7");
			
			// The hint is cleared only if the 10 s mark was reached.
			if (totalTimeWaited > 10.0f)
			{
				MyGUI.instance.SetHintText(null);
			}
			audio.Stop();
			
			yield return new WaitForSeconds(0.3f);
			MyGUI.instance.SetMessageText("Nice, you weakened Destriel's hold on the graveyard! I have a second or two to talk before he figures out what's happened.", -1f, "boyfriend", false);
			// Each do-while waits for the current message to end before the next line is shown.
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("So are you dead?");
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("Yeah babe, I'm dead and gone, but it's not quite that simple, see, there's a curse, and you and I and Mr. Stevens are part of it.", -1f, "boyfriend", false);
			
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("Wait, Mr. Stevens, your boss from work? What's he have to do with you being dead?");
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("Well, I was fated to kill him, and I didn't want to do it, so I tried to find a way out.\n\nI know you think I lost my mind near the end there, but I had tapped into the truth!", -1f, "boyfriend", false);
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("So the 'truth' is you had to commit suicide so you didn't murder your boss? That is the...");
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("Wait, commit suicide? No no, don't be crazy. Susan, i loved you. I always will! That's part of the curse too. You see, I...", -1f, "boyfriend", false);
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			
			MyGUI.instance.SetMessageText("<color=ff0000>No, you listen to me!</color> You should have come to me with this. Even when I knew you were crazy I was always on your side, wasn't I?\n\nI could have helped you. But you shut me out. That's not what 'love' means, Christopher.\n\nAll this time I thought you had gone crazy, and it turns out you had just gone stupid instead! ...\n\nHello?");
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
			MyGUI.instance.SetMessageText("The line went dead.");
			do
			{
				yield return new WaitForFixedUpdate();
			} while (MyGUI.instance.IsMessaging());
		
			// Resets the answer flag and swaps phone7 back to phone5, so later calls can find a
			// phone and wait on AnswerPhone6 again.
			GameState.instance.SetStateFlag("AnswerPhone6", 0);
			Inventory.instance.ReplaceItem("phone7", "phone5");
		}
	}

}
