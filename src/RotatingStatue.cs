/*
 * A selectable statue that faces one of four directions, each named by a letter of
 * directionLetters, and turns between them over about one second. Start plays the first turn, then
 * offers four usages, one per letter; setting curDirectionLetter and the update flag also starts a
 * turn. After each turn, the description's %DIR% placeholder is refilled with the new letter.
 */
using UnityEngine;
using System.Collections;

public class RotatingStatue : Selectable {
	
	//Usage_RotateStatue uses letters to store the orientation!
	public string directionLetters;

	public string curDirectionLetter;
	
	private string orgDesc;
	
	public bool update;
	
	private char letterToRotateTo = '\0';
	private bool inSetupMove = true;

	protected IEnumerator Start() {
		ReallyStart();
		
		orgDesc = entityDesc;
		UpdateDesc();
		
		if (curDirectionLetter == string.Empty) {
			yield return StartCoroutine (Rotate (directionLetters[0]));
		} else {
			char letter = curDirectionLetter[0];
			curDirectionLetter = " ";
			yield return StartCoroutine (Rotate (letter));
		}
		
		// Usages are built only after the first turn finishes, and directionLetters needs at least
		// four letters.
		usages = new Usage[4];
		UsageInfo info = new UsageInfo();
		int i = 0;
		while (i < 4) {
			info.displayVerb = "Set to " + directionLetters[i];
			info.usageParams = "" + directionLetters[i];
			usages[i] = new Usage_RotateStatue(info);
			// Cloned so each usage keeps its own verb and parameter.
			info = info.Clone();
			
			i++;
		}
	}
	
	private void UpdateDesc() {
		entityDesc = orgDesc.Replace("%DIR%", curDirectionLetter);
	}
	
	public void Update() {
		if( update ) {
            StartCoroutine(Rotate(curDirectionLetter[0]));
			update = false;
		}
	}

	public Quaternion getFacing( char letter ) {
		// Letters map in order to the parent's +x, -z, -x and +z directions.
		if( letter == directionLetters[0] ) {
			return Quaternion.LookRotation(transform.parent.TransformDirection(new Vector3( 1,0,0 )));
		} else if( letter == directionLetters[1] ) {
			return Quaternion.LookRotation(transform.parent.TransformDirection(new Vector3( 0,0,-1 )));
		} else if( letter == directionLetters[2] ) {
			return Quaternion.LookRotation(transform.parent.TransformDirection(new Vector3( -1,0,0 )));
		} else if( letter == directionLetters[3] ) {
			return Quaternion.LookRotation(transform.parent.TransformDirection(new Vector3( 0,0,1 )));
		} else {
			Debug.LogError("RotatingStatue: getting angle for letter " + letter + ", but that letter doesn't exist in " + directionLetters + "!");
			return Quaternion.identity;
		}
	}
	
	public IEnumerator Rotate(char letter) {
		// A turn is skipped when it already targets this letter, or when the statue is idle and
		// already faces it, except during the setup move.
		if (letter == letterToRotateTo) yield break;
		if (letterToRotateTo == '\0' && letter == curDirectionLetter[0] && !inSetupMove) {
			yield break;
		}
		
		StopCoroutine("DoRotateAnim");
		letterToRotateTo = letter;
		yield return StartCoroutine("DoRotateAnim");
	}

	IEnumerator DoRotateAnim() {
		if (audio && !inSetupMove) {
			audio.Play ();
		}
		inSetupMove = false;

		Quaternion startQ = transform.rotation;
		Quaternion goalQ = getFacing(letterToRotateTo);
		
		// t falls from 1 by deltaTime per frame; Slerp(goal, start, t) starts at the old rotation
		// and ends at the goal.
		for (float rotationTime = 1; rotationTime > 0; rotationTime -= Time.deltaTime) {
			yield return new WaitForEndOfFrame();
			transform.rotation = Quaternion.Slerp(goalQ, startQ, rotationTime);
		}
		transform.rotation = goalQ;

		curDirectionLetter = "" + letterToRotateTo;
		letterToRotateTo = '\0';
		
		UpdateDesc();
	}
}
