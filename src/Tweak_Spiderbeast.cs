/*
 * Doubles the speed of the child's run animation, when a run clip exists.
 */
using UnityEngine;

public class Tweak_Spiderbeast : MonoBehaviour
{
	// Use this for initialization
	void Start () 
  {
    Animation anim = GetComponentInChildren<Animation>();
    if( anim["run"] )
    {
      anim["run"].speed = 2;
    }
	}
}
