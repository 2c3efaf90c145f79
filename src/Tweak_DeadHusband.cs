/*
 * Snaps the character down onto whatever collider lies below, then turns it toward the hero while
 * the hero is within 30 units.
 */
using UnityEngine;

public class Tweak_DeadHusband : MonoBehaviour
{

	void Start ()
  {
    GetComponent<CharacterController>().Move(Vector3.down * 1000);
	}

  void Update()
  {
    // Look at Hero
    if( Vector3.Distance( this.transform.position, Hero.instance.transform.position ) < 30f )
    {
      Vector3 point = Hero.instance.transform.position - this.transform.position;
      this.transform.rotation = Quaternion.LookRotation(new Vector3(point.x, 100f, point.z)); 
    }
  }
}
