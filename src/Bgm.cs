/*
 * Replaces the AudioSource clip and restarts playback at a fixed volume of 0.6.
 */
using UnityEngine;

public class Bgm : MonoBehaviour {

	public void SetBgm( AudioClip clip ) {
		AudioSource aud = GetComponent<AudioSource>();
		aud.clip = clip;
		aud.volume = 0.6f;
		aud.Play();
	}
}
