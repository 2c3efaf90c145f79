/*
 * A fired projectile. Setup moves it by an offset in its own frame and pushes it forward. It is
 * destroyed on its first counted hit or when its duration ends, and any "Flame" child is left to
 * fade.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	
	public float ProjectileSpeed = 1.0f;
	public float yOffset = 1.0f;
	public float xOffset;
	public float zOffset = 1.0f;
	
	public float duration = 5f;
	public int damage = 5;
	
	
	protected GameObject creator;
	protected float stopTime;
	protected float startTime;
	private bool alreadyDead;
	
	public virtual void Setup( GameObject shooter ) {
		creator = shooter;
		startTime = Time.time;
		stopTime = startTime + duration;
		
		transform.Translate( new Vector3( xOffset, yOffset, zOffset), Space.Self );
		
		rigidbody.AddRelativeForce( Vector3.forward * ProjectileSpeed );
	}

	void FixedUpdate () {
		if ( alreadyDead ) {
			return;
		}
		if( Time.time >= stopTime ) {
			Die();
		}
	}

	public void OnCollisionEnter (Collision c) {
		HitThem( c.gameObject );
	}

	public void HitThem( GameObject them ) {
	
		//no friendlyfire
		if (them == creator) {
			return;
		}
		
		// Hits on these layers or on static objects neither deal damage nor end the projectile.
		if( them.layer == 2
		 || them.layer == 1
		 || them.layer == 9
		 || them.layer == 12
		 || them.isStatic ) {
			return;
		}
		
		ApplyAttack( them );
	}
	
	protected void ApplyAttack(GameObject tgt) {
		CreatureBase cr = tgt.GetComponent<CreatureBase>();
		if (cr != null) {
			cr.OnHitByProjectile( damage );
		}
		Die();
	}


	protected void Die () {
		EUtils.setAllEmitters( gameObject, false );
		
		Transform flame = transform.Find("Flame");
		if (flame) {
			// Detached so its emitters can finish for 3 seconds after the projectile goes; its
			// light child is removed at once.
			flame.parent = null;
			Destroy( flame.gameObject, 3 );
			
			Transform lightsrc = flame.Find("Lightsource");
			if( lightsrc ) {
				Destroy(lightsrc.gameObject);
			}
		}

		Destroy (gameObject);
	}
}
