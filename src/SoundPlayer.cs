/*
 * Holds a creature's optional sound clips and plays one on request through an AudioSource the
 * caller passes in, so the same clips can sound from whichever source the creature uses. Every
 * public method hands its clip to the private play helper.
 */
using UnityEngine;

/// <summary>
/// The sound effects of a creature. Each play method plays its clip, if one is set, on the given
/// source.
/// </summary>
public class SoundPlayer : MonoBehaviour {
	public AudioClip appear;
	public AudioClip attack1;
	public AudioClip attack2;
	public AudioClip die;
	public AudioClip impact;
	public AudioClip levelUp;
	public AudioClip outOfAmmo;
	public AudioClip splashGrenade;
	public AudioClip waterMove;
	public AudioClip wounded;

	public void playAppear(AudioSource src) {
		play(src, appear);
	}

	public void playAttack1(AudioSource src) {
		play(src, attack1);
	}

	public void playAttack2(AudioSource src) {
		play(src, attack2);
	}

	public void playDie(AudioSource src) {
		play(src, die);
	}

	public void playImpact(AudioSource src) {
		play(src, impact);
	}

	public void playLevelUp(AudioSource src) {
		play(src, levelUp);
	}

	public void playOutOfAmmo(AudioSource src) {
		play(src, outOfAmmo);
	}

	public void playSplashGrenade(AudioSource src) {
		play(src, splashGrenade);
	}

	public void playWaterMove(AudioSource src) {
		play(src, waterMove);
	}

	public void playWounded(AudioSource src) {
		play(src, wounded);
	}

	private void play(AudioSource src, AudioClip clip) {
		// Unity's Object truth test skips a clip left unassigned or destroyed, so an empty slot
		// stays silent; PlayOneShot also leaves clips already playing on src running.
		if (clip) {
			src.PlayOneShot(clip);
		}
	}
}
