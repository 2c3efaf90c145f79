/*
 * Runs three independent countdowns from spawn: the emitters stop after particleDuration, damage
 * lands when fuseDuration runs out, and the object is destroyed after totalDuration. Damage
 * reaches every object with one of three monster tags within explosionRadius.
 */
using UnityEngine;

public class Grenade : MonoBehaviour {
	public float particleDuration = .2f;
	public float fuseDuration = .9f;
	public float totalDuration = 2.0f;
	
	public float explosionRadius = 5;
	
	bool hasExploded = false;
	
	void Update()
	{
		particleDuration -= Time.deltaTime;
		if(particleDuration <= 0) {
			setParticles(false);
		}
		fuseDuration -= Time.deltaTime;
		// hasExploded keeps the blast to a single frame, because fuseDuration keeps falling below
		// zero afterward.
		if(fuseDuration <= 0 && !hasExploded) {
			HitTargets();
			hasExploded = true;
		}
		totalDuration -= Time.deltaTime;
		if(totalDuration <= 0) {
			Object.DestroyObject(gameObject);
		}
	}
	
	private void HitTargets() 
	{
				
		_HitTargets("Monster");
		_HitTargets("MonsterInForest");
		_HitTargets("Monster3");
	}
	
	/// <summary>
	/// hitAnySound resets per tag, so one explosion plays at most one cry for each of the three
	/// tags. The choice between the die and wounded sounds is made after the hit is applied.
	/// </summary>
	private void _HitTargets(string tagname)
	 {
	
		GameObject[] monsters = GameObject.FindGameObjectsWithTag(tagname);
		
		bool hitAnySound = false;
		
		for(int i = 0; i < monsters.Length; ++i) {
			if(Vector3.Distance(transform.position, monsters[i].transform.position) <= explosionRadius) {
				// Hurt this monster
				Monster monster = monsters[i].GetComponent<Monster>();
				
				if(monster != null) {
					monster.OnCoveredInHolyWater();
				}
				if(monster != null && !hitAnySound) {
					SoundPlayer sp = monsters[i].GetComponent<SoundPlayer>();
					AudioSource src = monsters[i].GetComponent<AudioSource>();
					if(sp != null && src != null) {
						if(monster.IsDead()) {
							sp.playDie(src);
						} else {
							sp.playWounded(src);
						}
						hitAnySound = true;
					}
				}
			}
		}
	}
	
	void setParticles(bool on) 
	{
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		for(int i = 0; i < emitters.Length; ++i) {
			emitters[i].emit = on;
		}
	}
}
