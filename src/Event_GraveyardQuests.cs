/*
 * Plays a one-time cutscene when the hero enters the trigger. Input is suspended, the view moves
 * to eventCamera, and a skeleton spawns at monsterSpawnSpot between two lines. After seven seconds
 * the main camera and input are restored. The one-time guard is a GameState flag rather than a
 * field.
 */
using UnityEngine;
using System.Collections;

public class Event_GraveyardQuests : MonoBehaviour {

	public GameObject eventCamera;
	public Transform monsterSpawnSpot;
	public GameObject monsterTemplate;
	public AudioClip bgm;
	
	void OnTriggerEnter(Collider byWho) {
		if (GameState.instance.GetStateFlag("Event_GraveyardQuest_TriggerStart") == 0 && byWho.gameObject == Hero.instance.gameObject) {
			GameState.instance.SetStateFlag("Event_GraveyardQuest_TriggerStart",1);
			StartCoroutine (EngageEvent());
		}
	}
	
	/// <summary>
	/// Enables one camera and one AudioListener of the pair and disables the other pair, so only
	/// one of the two listeners is active at a time.
	/// </summary>
	void switchCameras (GameObject mainCamera, GameObject eventCamera, bool useMainCamera) {
		mainCamera.GetComponent<Camera>().enabled = useMainCamera;
		mainCamera.GetComponent<AudioListener>().enabled = useMainCamera;
		eventCamera.GetComponent<Camera>().enabled = !useMainCamera;
		eventCamera.GetComponent<AudioListener>().enabled = !useMainCamera;
	}
	
	protected IEnumerator EngageEvent () {
		// Freeze input.
		InputDrive.instance.controlsEnabled--;
		// Play bgm
		if (bgm) {
			GameObject.Find("Bgm").GetComponent<Bgm>().SetBgm (bgm);
		}
		
		GameObject mainCamera = GameObject.Find("Main Camera");
		
		switchCameras (mainCamera, eventCamera, false);
		
		MyGUI.instance.SetMessageText ("That grave is sparkly. That's not a stock tombstone feature...", 3.5f);
		yield return new WaitForSeconds(2f);
		// Monster burst out of ground
		Instantiate (monsterTemplate, monsterSpawnSpot.position, monsterSpawnSpot.rotation);
		yield return new WaitForSeconds(2f);
		MyGUI.instance.SetMessageText ("But that skeleton swimming up out of the ground is a more pressing problem.");
		yield return new WaitForSeconds(3f);
		
		switchCameras (mainCamera, eventCamera, true);
		// Pairs with the decrement at the start. controlsEnabled works as a counter, so the two
		// changes must stay balanced.
		InputDrive.instance.controlsEnabled++;
		
		yield break;
	}	
}
