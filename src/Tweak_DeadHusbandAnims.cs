/*
 * Plays the death clip backwards at double speed as a resurrection. It switches to idle after half
 * the clip's length, which at speed -2 is when the reversed clip ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tweak_DeadHusbandAnims : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start () 
  {
    // Resurrect the man!
    animation.AddClip( animation.GetClip("die"), "resurrect" );
    animation["resurrect"].speed = -2;
    animation["resurrect"].time = animation["resurrect"].length;
    animation["resurrect"].wrapMode = WrapMode.Once;

    float waitTime = animation["resurrect"].length / 2;
    animation.Play("resurrect");
    while( waitTime > 0 )
    {
      yield return new WaitForFixedUpdate();
      waitTime -= Time.fixedDeltaTime;
    }

    animation.Play("idle");
  }
}
