/*
 * Drives one enemy through its life: it rises out of the ground, chases and attacks the hero, then
 * dies. Start sets up the animation layers and launches StartupAnimations. While
 * isDoingSpecialSequence is true, Update skips targeting and PerformNPCLogic, so the startup,
 * fling and death coroutines have sole control of the monster. After that, Update takes the hero
 * as victim inside detectDistance and drops it beyond chaseDistance. PerformNPCLogic then steers a
 * CharacterController and starts attacks whose damage lands later in delayed coroutines. Damage
 * comes in through OnHitByProjectile, OnCoveredInHolyWater or OnDamaged, and OnDeath schedules
 * deletion through timeTilDeletion.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Monster : CreatureBase {

	public float detectDistance = 25.0f;
	public float chaseDistance = 40.0f;
	public float attackRange = 3.0f;
	public float moveSpeed = 8.0f;
	public float gravity  = 20.0f;
	public float flingSpeed = 20.0f;
	public float timeBetweenAttacks = 1.5f;
	/// <summary>
	/// For melee attacks, 0 makes PerformNPCAttack use 60% of the chosen clip's length times its
	/// speed. The explode and projectile attacks use this value as it is.
	/// </summary>
	public float attackAnimationDelay = 0.25f; // leave this one as 0 to auto determine it
	public int attackDamage = 5;
	
	public LootOverride[] lootOverrides;

	public bool autoFatalitiesWhenStartingUp = true;
	public float runSpeed = 16.0f;
	/// <summary>
	/// OnDamaged lowers this value, and zero or below calls OnDeath.
	/// </summary>
	public int HitPoints = 2;
	public int HolyWaterDmgTaken = 1;
	/// <summary>
	/// -1 means a projectile hit deals the damage passed in; any other value replaces that damage.
	/// </summary>
	public int ProjectileDmgTaken = -1;
	
	/// <summary>
	/// Absolute Time.time at which Update destroys the object; 0 means no deletion is scheduled
	/// yet.
	/// </summary>
	private float timeTilDeletion = 0;

	public float climbingOutOfGroundTime = 5.0f;
	public float climbingOutOfGroundOffsetPerSecond = 0.1f;
	public string startupAnimations = "crawl_standup";
	
	/// <summary>
	/// Update counts this down while the avatar sinks after a holy-water death. OnDeath also adds
	/// it to the deletion delay.
	/// </summary>
	public float killedWithHolyWaterDeathDuration = 3.0f;

	/// <summary>
	/// Melee and explode attacks add their delay here, so this can hold a future time and the
	/// cooldown starts when the hit lands.
	/// </summary>
	private float lastAttackTime = 0.0f;
	private UnityEngine.GameObject myActualAvatar;
	public bool canAttackInAir = false;

	public MonsterAttackType attackType = MonsterAttackType.Melee;
	public UnityEngine.GameObject[] waypoints;
	/// <summary>
	/// Index of the next waypoint. It advances once the monster is within 5 units of that waypoint,
	/// and waypoints are ignored once it passes the end of the array.
	/// </summary>
	private int curWaypoint = 0;

	/// <summary>
	/// While above zero, movement uses runSpeed and the run clip if one exists. Update counts it
	/// down and clamps it at 0.
	/// </summary>
	public float initialRunDuration = 0;

	/// <summary>
	/// A grounded monster whose target is within this range leaps. leaptDramaticallyRecently then
	/// blocks another leap until the next attack clears it.
	/// </summary>
	public float dramaticLeapRange = 0;
	private float dramaticLeapLeft = 0;
	private bool leaptDramaticallyRecently = false;

	public UnityEngine.GameObject explosionPrefab;
	public UnityEngine.GameObject projectilePrefab;

	// Private memeber data
	private UnityEngine.Vector3 npcMoveDirection = UnityEngine.Vector3.zero;
	private bool isNpcGrounded = true;
	
	public UnityEngine.GameObject climbingOutOfGroundParticleTemplate;
	private UnityEngine.GameObject climbingOutOfGroundParticles;
	public UnityEngine.GameObject killedWithHolyWaterParticleTemplate;
	private UnityEngine.GameObject killedWithHolyWaterParticles;
	
	bool isKilledWithHolyWater = false;
	bool isDead = false;
	
	GameObject heroObj;
	public GameObject victim;

	bool isDoneWithStartupSequence = false;
	/// <summary>
	/// Starts true so that Update does nothing before StartupAnimations takes over.
	/// </summary>
	bool isDoingSpecialSequence = true;
	
	bool useIdle2 = false;
	bool useWalk2 = false;
	
	void Start() {


		heroObj = GameObject.FindGameObjectWithTag("Hero");

		myActualAvatar = EUtils.FindChildNamed(transform, "Avatar");
		
		useIdle2 = false;
		useWalk2 = false;
		
		// Higher layers take precedence in legacy Animation, so hit reactions, attacks, jumps and
		// the explode clip play over the walk and idle clips on layer 0.
		Animation a = GetComponentInChildren<Animation>();
		if (a) {
			if (a["ouch"]) {
				a["ouch"].layer = 1;
			}
			if (a["ouch2"]) {
				a["ouch2"].layer = 1;
			}

			if (a["attack"]) {
				a["attack"].layer = 2;
			}
			if (a["attack2"]) {
				a["attack2"].layer = 2;
			}
			
			if (a["jump"]) {
				a["jump"].layer = 3;
			}
			
			if (a["enraged"]) {
				a["enraged"].layer = 3;
			}
			
			if (a["explode"]) {
				a["explode"].speed *= 2.0f;
				a["explode"].layer = 3;
			}
			
			// When an alternate clip exists, it is chosen with 50% odds and kept for the monster's
			// whole life.
			if (a["idle2"]) {
				useIdle2 = (UnityEngine.Random.Range(0, 2) == 0);
			}
			if (a["walk2"]) {
				useWalk2 = (UnityEngine.Random.Range(0, 2) == 0);
			}
		}
		
		
		StartCoroutine(StartupAnimations());
		
	}
	
	// Update is called once per frame
	void Update () {

		
		// Checked first so that nothing else runs on the frame the object is destroyed.
		if (timeTilDeletion > 0 && Time.time >= timeTilDeletion) {
			DestroyObject(gameObject );
			return;
		}

		if (transform.position.y < -4.0f) {
			Debug.LogWarning("Monster "+name+" just fell off the world! "+transform.position.x+","+transform.position.y+","+transform.position.z);
			DestroyObject(gameObject);
		}

		if (dramaticLeapLeft > 0) {
			dramaticLeapLeft -= Time.deltaTime;
		}


		Animation a = GetComponentInChildren<Animation>();

		// The avatar sinks 0.3 units per second. When the timer drops below zero it is clamped to
		// 0, so the finishing step runs once: particles stop, die plays, loot drops and the
		// CharacterController is removed.
		if (isKilledWithHolyWater && killedWithHolyWaterDeathDuration > 0) {
			killedWithHolyWaterDeathDuration -= Time.deltaTime;
			if (myActualAvatar != null) {
				myActualAvatar.transform.Translate(0, -Time.deltaTime * 0.3f, 0);
			}
			if (killedWithHolyWaterDeathDuration < 0) {
				killedWithHolyWaterDeathDuration = 0;
				setEmitter(killedWithHolyWaterParticles, false);
				a.Play("die");

				Hero.instance.CreateLoot(this.transform, this.lootOverrides);

				CharacterController cc = GetComponent<CharacterController>();
				if (cc != null) {
					Destroy(cc);
				}
			}
		}


		if (!isDoingSpecialSequence) {

			if (initialRunDuration > 0) {
				initialRunDuration -= Time.deltaTime;
				if (initialRunDuration < 0) {
					initialRunDuration = 0;
				}
			}
			
			// The hero is the only candidate target. With the defaults of 25 and 40, a victim near
			// the detect edge is not dropped and reacquired every frame.
			if (victim == null) { // look for the closest target to connect to
				float distanceToGameObject = Vector3.Distance (transform.position, heroObj.transform.position);
				if (distanceToGameObject <= detectDistance) {
					victim = heroObj;
				}
			} else {
				float distanceToGameObject = Vector3.Distance(transform.position, victim.transform.position);
				if (distanceToGameObject > chaseDistance) {
					victim = null;
				}
			}
			
			PerformNPCLogic();
		}

	}



	/// <summary>
	/// Waits on fixed updates and uses fixedDeltaTime, so the rise speed does not depend on frame
	/// rate, and the loop ends early if the monster dies. The startupAnimations then play before
	/// control passes to Update.
	/// </summary>
	protected IEnumerator StartupAnimations() {
		
		Animation a = GetComponentInChildren<Animation>();
		
		isDoingSpecialSequence = true;
		
		// Sinks the monster before the rise. With the defaults of 5 s at 0.1 per second, it starts
		// 0.45 below its spawn point and climbs 0.5 back up.
		transform.Translate(0, -(climbingOutOfGroundOffsetPerSecond*climbingOutOfGroundTime-0.05f), 0);
		
		if (climbingOutOfGroundParticleTemplate != null) {
			climbingOutOfGroundParticles = (GameObject)GameObject.Instantiate(
				 climbingOutOfGroundParticleTemplate, transform.position, transform.rotation);
			climbingOutOfGroundParticles.transform.parent = this.transform;
		}
		setEmitter(climbingOutOfGroundParticles, true);
		
		a.Play("crawl");
		while (climbingOutOfGroundTime > 0 && !isDead) {
			yield return new WaitForFixedUpdate();
			
			climbingOutOfGroundTime	-= Time.fixedDeltaTime;
			
			transform.Translate(0, climbingOutOfGroundOffsetPerSecond*Time.fixedDeltaTime, 0);
		}
		
		setEmitter(climbingOutOfGroundParticles, false);
		
		yield return StartCoroutine(ForcePlayAnimation(startupAnimations, ForcePlayStopConditions.Dead));
		
		isDoingSpecialSequence = false;
		isDoneWithStartupSequence = true;
	}

	/// <summary>
	/// Marks the monster dead at once, so the damage handlers and delayed attacks ignore it. It
	/// then plays the given animations and destroys the object.
	/// </summary>
	public IEnumerator PerformDeathSequence(string animsToPlay) {
		isDoingSpecialSequence = true;
		isDead = true;

		yield return StartCoroutine(ForcePlayAnimation(animsToPlay, ForcePlayStopConditions.None));

		DestroyObject(gameObject);

		isDoingSpecialSequence = false;
	}

	/// <summary>
	/// On each fixed step the monster moves up by height (never below -gravity) and backwards by
	/// amount, both in local space. Both values fall by flingSpeed per second, and amount is held
	/// at 1 so the monster keeps drifting until the controller reports ground below. Example: with
	/// flingSpeed 20, a height of 5 reaches 0 after 0.25 s and the monster starts to fall. A
	/// monster that survives plays dead_standup before die is stopped.
	/// </summary>
	public IEnumerator DoFlingMe(float amount, float height) {
		isDoingSpecialSequence = true;
		

		Animation a = animation;
		if (a == null) {
			a = GetComponentInChildren<Animation>();
		}

		a.Play("die");
		CharacterController cc = GetComponent<CharacterController>();
		do {
			npcMoveDirection = transform.TransformDirection(0, Mathf.Max(-gravity, height), -amount);

			yield return new WaitForFixedUpdate();
			
			CollisionFlags cf = cc.Move(npcMoveDirection*Time.fixedDeltaTime);
			isNpcGrounded = ((cf & CollisionFlags.Below) != 0);
			
			amount -= Time.fixedDeltaTime*flingSpeed;
			if (amount < 1) amount = 1;
			
			height -= Time.fixedDeltaTime*flingSpeed;
			
		} while (!isNpcGrounded);

		if (!isDead) {
			yield return StartCoroutine(ForcePlayAnimation("dead_standup", ForcePlayStopConditions.Dead));
		}
		
		a.Stop("die");

		isDoingSpecialSequence = false;
	}

	public void OnAppear() {
		SoundPlayer sfx = GetComponent<SoundPlayer>();
		if (sfx) {

			sfx.playAppear(this.gameObject.audio);

		}

	}
	
	/// <summary>
	/// The knock-back happens only after startup and outside other sequences, so it cannot cut into
	/// the rise or death coroutines.
	/// </summary>
	public override void OnHitByProjectile(int damage) {
		if (isDead) {
			return;
		}
		
		OnDamaged(ProjectileDmgTaken == -1 ? damage : ProjectileDmgTaken, true);
		if (!isDoingSpecialSequence && isDoneWithStartupSequence) {
			FlingMe(UnityEngine.Random.Range(10, 20), 5);
		}
	}

	
	/// <summary>
	/// Unlike the projectile path, this skips the fling when the hit was fatal.
	/// </summary>
	public void OnCoveredInHolyWater() {
		if (isDead) {
			return;
		}
		
		OnDamaged(HolyWaterDmgTaken, true);
		if (!isDead && !isDoingSpecialSequence && isDoneWithStartupSequence) {
			FlingMe(UnityEngine.Random.Range(20, 30), 5);
		}
	}
	
	/// <summary>
	/// During startup with autoFatalitiesWhenStartingUp, any hit is fatal whatever dmg is. OnDeath
	/// receives true whatever holyDamage is, so every death here takes the holy-water sinking path.
	/// </summary>
	public void OnDamaged(int dmg, bool holyDamage) {
		if (isDead) {
			return;
		}
		
		if (!isDoneWithStartupSequence && autoFatalitiesWhenStartingUp) {
			HitPoints = 0;
		} else {
			HitPoints -= dmg;
		}
		
		if (HitPoints <= 0) {
			OnDeath(true);
		}
	}
	
	/// <summary>
	/// Clears the GUI selection and removes the Selectable so the dead monster can no longer be
	/// targeted. Setting isDead stops movement, attacks and further damage.
	/// </summary>
	public void OnDeath(bool holy) {
		
		Statistics.instance.KilledMonster();


		Selectable s = GetComponent<Selectable>();
		if (s) {
			if (MyGUI.instance.curSelected == s) {
				MyGUI.instance.SelectTarget(null);
			}
			Destroy(s);
		}
		
		
		Animation a = GetComponentInChildren<Animation>();
		a.Play("enraged");
		
		SoundPlayer sfx = GetComponent<SoundPlayer>();
		if (sfx) {

			sfx.playDie(this.gameObject.audio);

		}
		
		
		isDead = true;
		isKilledWithHolyWater = holy;
		
		if (isKilledWithHolyWater) {
			
			if (killedWithHolyWaterParticleTemplate != null) {
				killedWithHolyWaterParticles = (GameObject)GameObject.Instantiate(
				         killedWithHolyWaterParticleTemplate, transform.position, transform.rotation);
				killedWithHolyWaterParticles.transform.parent = this.transform;
			}
			setEmitter(killedWithHolyWaterParticles, true);
		}

		// With the defaults this is 3 + 5 = 8 s, enough for Update to finish the sinking and play
		// the die animation.
		timeTilDeletion = Time.time + killedWithHolyWaterDeathDuration + 5.0f;
	}
	
	/// <summary>
	/// Called by Update on each frame outside special sequences. It attacks when the cooldown has
	/// passed and the victim is closer than attackRange minus 0.5 (2.5 with the defaults). While
	/// the cooldown runs, the monster falls to the idle branch even with a victim in sight. Gravity
	/// builds up in npcMoveDirection.y and resets only when a grounded branch overwrites the
	/// vector.
	/// </summary>
	public void PerformNPCLogic () {
		GameObject aiObject = this.gameObject;
	    Animation walkingAnimation = GetComponentInChildren<Animation>();
		
		if (victim != null && !isDead && IsEligibleToAttack()) {
			float distance = Vector3.Distance(aiObject.transform.position, victim.transform.position);
			float minRangeToAttack = MinAttackRange (victim);
			bool isAttacking = false;
			if (minRangeToAttack > -1.0f && distance < minRangeToAttack - 0.5) { // cuz theres a half second delay between attacks and the attacks are passed as well
				if (isNpcGrounded || canAttackInAir) {
					// XXX: Only face the target when we're grounded, so that you dont start spinning like a top if
					// something in the air is hiding beneath you while you're jumping ANd attempting to turn towards it
					// HOWEVER! With canAttackInAir, we need to be able to fire at something flying above us, 
					// so we need to be able to turn in mid-air in that case.
					if (isNpcGrounded) {
						FaceTarget(victim.transform, false);
						npcMoveDirection = aiObject.transform.TransformDirection(0, 0, 0);
					}

					if (Hero.instance.IsDead()) {
						// jump for joy if the hero is dead
						walkingAnimation.Blend("enraged");
					} else {
						PerformNPCAttack(victim, distance);
					}

					isAttacking = true;
				}
			}
			
			if (!isAttacking) {
				// Example: with the victim 20 away and the waypoint 8 away, the monster heads for
				// the waypoint and moves to the next one once under 5 away.
				if (curWaypoint < waypoints.Length) {
					float distToWaypoint = Vector3.Distance(aiObject.transform.position, waypoints[curWaypoint].transform.position);
					if (distToWaypoint < distance) {
			
						CalculateNPCMovementTowardsTarget(waypoints[curWaypoint].transform, distToWaypoint, false);
						
						if (distToWaypoint < 5) {
							curWaypoint += 1;
						}
					} else {
						CalculateNPCMovementTowardsTarget(victim.transform, distance, false);
					}
				} else {
					CalculateNPCMovementTowardsTarget(victim.transform, distance, false);
				}
				
				if (initialRunDuration > 0 && walkingAnimation["run"]) {
					walkingAnimation.Play("run");
				} else {
					walkingAnimation.Play(useWalk2 ? "walk2" : "walk");
				}
			}
				
		} else {
			if (isNpcGrounded) {
				npcMoveDirection = aiObject.transform.TransformDirection (0, 0, 0);
				
				if (!isDead) {
					walkingAnimation.Play(useIdle2 ? "idle2" : "idle");
				}
			}
		}
		// Applied each frame, so the monster keeps falling faster while it is off the ground.
		npcMoveDirection.y -= gravity*Time.deltaTime;
		
		CharacterController cc = aiObject.GetComponent<CharacterController>();
		if (cc) {
			CollisionFlags cf = cc.Move(npcMoveDirection*Time.deltaTime);
			isNpcGrounded = ((cf & CollisionFlags.Below) != 0);
			// aiObject is this same object, so these two assignments leave the transform as it
			// was.
			transform.position = aiObject.transform.position;
			transform.rotation = aiObject.transform.rotation;
		}
		
	}
	
	/// <summary>
	/// Example: a 0.25 s melee delay with a 1.5 s cooldown allows the next attack 1.75 s after the
	/// swing starts.
	/// </summary>
	protected bool IsEligibleToAttack() {
		return (lastAttackTime + timeBetweenAttacks <= Time.time);
	}
	
	private void FaceTarget(Transform target, bool isFleeing) {
		GameObject aiObject = this.gameObject;

		aiObject.transform.LookAt(target);
		
		if (isFleeing) {
			aiObject.transform.Rotate(0, 180, 0);	
		}
	}

	
	/// <summary>
	/// Turns toward the target on every call but changes velocity only when grounded, so in the air
	/// the previous vector and gravity carry on. &amp;&amp; binds tighter than ||, so a positive
	/// dramaticLeapLeft forces a leap whatever the range or the recent flag.
	/// </summary>
	private void CalculateNPCMovementTowardsTarget(Transform target, float distanceToVictim, bool isFleeing) {
		FaceTarget(target, isFleeing);

		GameObject aiObject = this.gameObject;
		
		if (isNpcGrounded) {
			if (dramaticLeapRange >= distanceToVictim && !leaptDramaticallyRecently || dramaticLeapLeft > 0) {
				// have it leap towards us... this is very rudimentary and sloppy
				npcMoveDirection = aiObject.transform.TransformDirection(UnityEngine.Random.Range(-0.2f, 0.2f)*flingSpeed, flingSpeed/2, flingSpeed);	
				
				leaptDramaticallyRecently = true;
				
			} else {
				float curMoveSpeed = moveSpeed;
				if (initialRunDuration > 0) {
					curMoveSpeed = runSpeed;
				}
				
				npcMoveDirection = aiObject.transform.TransformDirection (0, 0, 1);
				npcMoveDirection *= curMoveSpeed;
			}
		}
	}
	

	private void PerformNPCAttack(GameObject victim, float distance) {
		if (isDead) {
			return;
		}

		if (IsEligibleToAttack()) {
			// Each attack lets the next approach leap again.
			leaptDramaticallyRecently = false;

			Animation a = GetComponentInChildren<Animation>();
			SoundPlayer sfx = GetComponent<SoundPlayer>();
			
			if (attackType == MonsterAttackType.Melee || attackType == MonsterAttackType.MeleeChecked) {
				float atkDelay = attackAnimationDelay;
				int rnd = UnityEngine.Random.Range(0, 2);
				if (rnd == 0) {
					a.Play("attack");
					sfx.playAttack1(this.gameObject.audio);
					// Example: a 1.0 s clip at speed 1 gives a 0.6 s delay before the damage.
					if (atkDelay == 0) atkDelay = a["attack"].length * a["attack"].speed * 0.6f;
				} else {
					a.Play("attack2");
					sfx.playAttack2(this.gameObject.audio);
					if (atkDelay == 0) atkDelay = a["attack2"].length * a["attack2"].speed * 0.6f;
				}
				
				lastAttackTime = Time.time + atkDelay;
				
				// MeleeChecked makes the delayed hit check the distance again, so a hero who moved
				// away takes no damage.
				StartCoroutine(DoDelayedMeleeDamage(atkDelay, (attackType == MonsterAttackType.MeleeChecked)));
			} else if (attackType == MonsterAttackType.Explode) {
				lastAttackTime = Time.time + attackAnimationDelay;
				StartCoroutine(DoDelayedExplodeDamage(attackAnimationDelay));
			} else if (attackType == MonsterAttackType.Projectile) {
				a.Blend("attack");
				sfx.playAttack1(this.gameObject.audio);
				StartCoroutine(DoDelayedProjectileAttack(attackAnimationDelay));
				// The projectile cooldown counts from now, not from when the projectile spawns.
				lastAttackTime = Time.time;
			}
		} else {
			Animation walkingAnimation = GetComponentInChildren<Animation>();
			walkingAnimation.Play(useIdle2 ? "idle2" : "idle");
		}
	}
	
	/// <summary>
	/// Damage lands after waitTime only if the monster is alive and still has a victim that has a
	/// Hero component. In checked mode the hero must be within 1.5 × attackRange, which is 4.5 with
	/// the defaults.
	/// </summary>
	protected IEnumerator DoDelayedMeleeDamage(float waitTime, bool recheckDistance) {
		yield return new WaitForSeconds(waitTime);

		if (IsDead()) {
			yield break;
		}
		
		if (victim == null) {
			yield break;
		}
		
		Hero h = victim.GetComponent<Hero>();
		if (h) {
			if (recheckDistance && Vector3.Distance (h.transform.position, transform.position) > attackRange*1.5f) {
				// they ducked or jumped out of the way
				yield break;
			}
			
			h.onDamaged(attackDamage);	
		}
	}
	
	/// <summary>
	/// Needs a child named ProjectileSpawnSpot. It spawns projectilePrefab there and passes this
	/// monster to Setup.
	/// </summary>
	protected IEnumerator DoDelayedProjectileAttack(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		GameObject spot = EUtils.FindChildNamed(transform, "ProjectileSpawnSpot");
		GameObject fb = (GameObject)Instantiate(projectilePrefab, spot.transform.position, spot.transform.rotation);
		Projectile p = fb.GetComponent<Projectile>();
		if (p) {
			p.Setup(this.gameObject);
		} else {
			Debug.LogError("No PROJECTILE!");
		}
		
	}


	/// <summary>
	/// The timing comes from the explode clip, which Start set to double speed. If the hero is
	/// still within 2 × attackRange (6 with the defaults), this spawns the explosion, deals the
	/// damage and ends with the die2 death sequence; otherwise the monster lives on.
	/// </summary>
	protected IEnumerator DoDelayedExplodeDamage(float waitTime) {
		
		SoundPlayer sfx = GetComponent<SoundPlayer>();
		sfx.playAttack1(this.gameObject.audio);
		

		yield return StartCoroutine(ForcePlayAnimation("explode", ForcePlayStopConditions.Dead));
		
		if (IsDead()) {
			yield break;
		}
		
		if (victim == null) {
			yield break;
		}
		
		Hero h = victim.GetComponent<Hero>();
		if (Vector3.Distance (h.transform.position, transform.position) <= attackRange*2.0f) { // you have about a half second to escape
			Instantiate(explosionPrefab, transform.position, transform.rotation);

			if (h) {
				h.onDamaged(attackDamage);	
			}

			yield return StartCoroutine(PerformDeathSequence("die2"));
		}
	}
	
	private float MinAttackRange (GameObject victim) {
		return attackRange;
	}
	
	/// <summary>
	/// Entry points to DoFlingMe; this form flings with zero height.
	/// </summary>
	public void FlingMe (float amt) {
		FlingMe(amt, 0);
	}
	
	public void FlingMe (float amt, float ht) {
		StartCoroutine(DoFlingMe(amt, ht));
	}
	
	/// <summary>
	/// Returns early on null, so callers can pass particle objects that were never created because
	/// the templates are unset.
	/// </summary>
	private void setEmitter(GameObject obj, bool enabled) {
		if (obj == null) {
			return;
		}
		
		
		ParticleEmitter[] es = obj.GetComponentsInChildren<ParticleEmitter>();
		for (int i=0; i<es.Length; i++) {
			es[i].emit = enabled;
		}
	}


	public override bool IsDead() {
		return isDead;
	}
	
	/// <summary>
	/// Creates the climb particles outside StartupAnimations, under the same template check.
	/// </summary>
	public void DoHackParticlesStart() {
		if (climbingOutOfGroundParticleTemplate != null) {
			climbingOutOfGroundParticles = (GameObject)GameObject.Instantiate(
				 climbingOutOfGroundParticleTemplate, transform.position, transform.rotation);
			climbingOutOfGroundParticles.transform.parent = this.transform;
		}
		setEmitter(climbingOutOfGroundParticles, true);
	}
	
	/// <summary>
	/// Unparents the particles so they outlive the monster, then stops them and destroys them after
	/// 3.5 s so the emitted particles can fade out.
	/// </summary>
	public void DoHackParticlesEnd() {
		if (climbingOutOfGroundParticles) {
			setEmitter(climbingOutOfGroundParticles, false);
			climbingOutOfGroundParticles.transform.parent = null;
			Destroy(climbingOutOfGroundParticles, 3.5f);
		}
	}
	
	public IEnumerator DoHackParticlesWithDeathSequence(string sequence) {
		DoHackParticlesStart();
		yield return StartCoroutine(PerformDeathSequence(sequence));
		DoHackParticlesEnd();
	}
}
