/*
 * A coroutine fades this object's child renderer from white to black and transparent over about
 * one second. It then spawns monsterForm at the same spot facing the hero, destroys itself, and
 * hands the monster to the trap event.
 */
using UnityEngine;
using System.Collections;

public class BecomeAMonster : MonoBehaviour {
	
	public GameObject monsterForm;
	
	public IEnumerator Transition()
	{
		Renderer renderer = GetComponentInChildren<Renderer>();
		
		float timeout = 1f;
		while( timeout > 0f )
		{
			renderer.material.color = new Color(timeout,timeout,timeout,timeout);
			timeout -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		GameObject monster = (GameObject)Instantiate(monsterForm,transform.position,Quaternion.identity);
		Vector3 fullLookAt = Hero.instance.transform.position - transform.position;
		// Zeroing the vertical part of the direction keeps the monster upright while it faces the
		// hero.
		monster.transform.rotation = Quaternion.LookRotation(new Vector3( fullLookAt.x, 0, fullLookAt.z ) );
		
		Destroy(this.gameObject);
		
		GameObject.Find("EventRegion_ChristopherTrap").GetComponent<Event_ChristopherTrap>().SetBossMonster(monster);
		
		yield break;
	}
}
