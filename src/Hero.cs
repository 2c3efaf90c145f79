/*
 * Implements the player character: health, stamina and potion pools that regenerate in
 * FixedUpdate, three weapons behind a shared cooldown, damage and death, loot rolls, respawn, and
 * powerups kept as bit flags. ApplyPowerups recomputes powerup effects from baseline stats that
 * Start records through CacheNonPoweredUpStats, so Start must run before any powerup is added. The
 * static instance is set in Start and read by other scripts such as the camera.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A named prefab. CreateLoot spawns the first profile whose name matches the rolled loot name.
/// </summary>
[System.Serializable]
public class LootProfile {
	public string name;
	public GameObject template;
}
	
public class Hero : CreatureBase
{
	public static Hero instance;
	
	public GameObject fireballType;
	public GameObject splashParticleType;
	
	public int maxHealth = 100;
	public int curHealth = 100;
	/// <summary>
	/// Seconds between each 1-point health regeneration tick.
	/// </summary>
	public float rechargeHealthDelay = 3;
	public int curScore;
	public int maxPotions = 20;
	public int curPotions = 20;
	public float maxStamina = 5.0f;
	public float curStamina = 5;
	/// <summary>
	/// Stamina regained per second while the run key is not held.
	/// </summary>
	public float rechargeStaminaMod= .8f;
	/// <summary>
	/// Zero means no weapon, and DoAttack then fails without starting the cooldown.
	/// </summary>
	public int curWeaponID;
	 
	public bool hasWeapon1 = false;
	public bool hasWeapon2 = false;
	public bool hasWeapon3 = false;
	
	/// <summary>
	/// Probability from 0 to 1 that firing a fireball uses up a bone.
	/// </summary>
	public float chanceToConsumeBone = .75f;

	public int totalHeroPoints = 0;
	public int unspentHeroPoints = 0;
	
	
	float lastAttackTime = 0;
	float lastRegenTime = 0;

	public AudioClip sfxUgh;
	public AudioClip sfxPickupLoot;
	
	public LootProfile[] lootProfiles;
	
	public Transform respawnSpot;

	/// <summary>
	/// Bit set of owned powerups. The org fields below hold each stat as it was before any powerup.
	/// </summary>
	private Powerup powerups;
	private int orgMaxPotions;
	private float orgMaxStamina;
	private int orgMaxHealth;
	private float orgRechargeHealthDelay;
	private float orgRechargeStaminaMod;
	private float orgSpeed;
	private float orgTurboSpeed;
	private float orgJumpSpeed;
	private float orgChanceToConsumeBone;

	/// <summary>
	/// Seconds until a thrown holy water grenade is released. -1 means none is pending.
	/// </summary>
	float delayTilGrenade = -1;
	
	/// <summary>
	/// Hurt, attack and duck clips go on layer 2 and death clips on layer 3. This way they override
	/// the base movement clips, death overrides everything else, and death also plays at 1.5x
	/// speed.
	/// </summary>
	void Start()
	{
		instance = this;
		Animation a = GetComponentInChildren<Animation>();
		if(a) {
			if(a["ouch"])
			a["ouch"].layer = 2;
			if(a["ouch2"])
			a["ouch2"].layer = 2;
			
			if(a["attack"])
			a["attack"].layer = 2;
			if(a["attack2"])
			a["attack2"].layer = 2;

			if(a["die"]) {
				a["die"].speed = 1.5f;
				a["die"].layer = 3;
			}
			if(a["die2"]) {
				a["die2"].speed = 1.5f;
				a["die2"].layer = 3;
			}
			
			if(a["duck_start"])
			a["duck_start"].layer = 2;
			if(a["duck_stop"])
			a["duck_stop"].layer = 2;
	
		}
		
		curHealth = maxHealth;
		curStamina = maxStamina;
		
		CacheNonPoweredUpStats();
	}
	
	void FixedUpdate() 
	{
		CameraEffect ceff = MyGUI.instance.GetComponent<CameraEffect> ();
		ceff.redScreenOverride = IsDead();
		


		// doAttack starts this 0.4 s timer. When it expires, the splash sound plays and the splash
		// particle spawns at the ProjectileSpawnSpot child.
		if(delayTilGrenade > 0) {
			delayTilGrenade -= Time.fixedDeltaTime;
			if(delayTilGrenade <= 0) {
				GetComponent<SoundPlayer>().playSplashGrenade(GetComponent<AudioSource>());
				GameObject spawnSpot = EUtils.FindChildNamed(transform, "ProjectileSpawnSpot");
				Instantiate(splashParticleType, spawnSpot.transform.position, spawnSpot.transform.rotation);
				delayTilGrenade = -1;
			}
		}
					
		if(!(InputDrive.instance.WasTryingToUseTheRunKey()) && !IsDead()) {
			curStamina += Time.fixedDeltaTime *rechargeStaminaMod;
			if(curStamina > maxStamina) {
				curStamina = maxStamina;
			}
		}
		
		// Regenerates one point per rechargeHealthDelay seconds: every 3 s at baseline, and every
		// 1.5 s with both Regeneration powerups.
		if(Time.fixedTime > lastRegenTime + rechargeHealthDelay && !IsDead()) {
			lastRegenTime = Time.fixedTime;
			
			BoostHealth(1);
		}
		
		
		// Inspector toggle that sets QuestsActive once and then clears itself.
		if(debug_test) {
			debug_test = false;
			GameState.instance.SetStateFlag("QuestsActive",1);		
		}
	}
	
	public bool debug_test;
	
	private int nFireballsFired = 0;
	
	/// <summary>
	/// With no bones, and only when a SoundPlayer exists, it plays the empty sound and deals 4
	/// damage, then still fires if the hero survives. With bones, one is removed with probability
	/// chanceToConsumeBone.
	/// </summary>
	public void doFireballAttack()
	 {
		SoundPlayer sp = GetComponent<SoundPlayer>();

		if(Inventory.instance.GetNumItems("bone") == 0) {
			if(sp) {
				sp.playOutOfAmmo(gameObject.audio);
				onDamaged(4); // You fumble with an empty red bottle
			}
		} else {
			if(Random.Range(0.0f, 1.0f) < chanceToConsumeBone) {
				Inventory.instance.DeleteItem("bone", 1);
			}
		}
		if(!IsDead()) {
			Animation a = GetComponentInChildren<Animation>();
			a.Blend("attack");
			if(sp) {
				sp.playAttack1(gameObject.audio);
			}
			GameObject spawnSpot = EUtils.FindChildNamed(transform, "ProjectileSpawnSpot");
			GameObject fireball = Instantiate(fireballType, spawnSpot.transform.position, spawnSpot.transform.rotation) as GameObject;
			Projectile projectile = fireball.GetComponent<Projectile>();
			if(projectile) {
				projectile.Setup(gameObject);
			} else {
				Debug.LogError("No PROJECTILE!");
			}
			nFireballsFired ++;
		}
	}
	
	public void doSpeedBoost() 
	{
		GetComponent<InputDrive>().turboSpeedDuration = 2.0f;	
	}
	
	/// <summary>
	/// Weapon 1 spends a potion and throws after a 0.4 s delay handled in FixedUpdate. Weapon 3
	/// spends three potions on a 2 s turbo and does nothing with fewer than three.
	/// </summary>
	public void doAttack(int weapon) 
	{
		if(weapon == 1) {
			if(curPotions > 0) {
				Animation a = GetComponentInChildren<Animation>();
				a.Blend("attack");
				delayTilGrenade = .4f;
				curPotions--;
				if(Inventory.instance.IsItemSelected("bottle_full")) {
					Inventory.instance.RefreshSelectedItemDesc();		
				}
			} else {
				SoundPlayer sp = GetComponent<SoundPlayer>();
				if(sp) {
					sp.playOutOfAmmo(gameObject.audio);
				}
				MyGUI.instance.SetLowPriMessageText("I need more holy water!",2.0f);
			}
			
		}else if(weapon == 2) {
			
			doFireballAttack();
		}else if(weapon == 3) {
			if(curPotions >= 3) {
				doSpeedBoost();
				curPotions -= 3;
			}
		}
	}
	public bool DoAttack() {
		return DoAttack(curWeaponID);
	}
	
	/// <summary>
	/// The cooldown is 1.6 s, or 0.9 s for weapon 2. After an attack at 10.0 s, weapon 1 is next
	/// allowed after 11.6 s. Any nonzero weapon restarts the timer, even if doAttack found no ammo.
	/// </summary>
	public bool DoAttack(int weaponID) {
		if(!IsDead()) {
			float attackDelay = 1.6f ;
			if(weaponID == 2) {
				attackDelay = .9f;
			}
		
			
			if(lastAttackTime + attackDelay < Time.time) {
				if(weaponID != 0) {
					doAttack(weaponID);
					lastAttackTime = Time.time;
					
					return true;
				}
			}
		}
		return false;
	}
	
	public void onDamaged(int dmg) 
	{
		// A dead hero takes no more hits. The killing hit is not clamped and can go below zero.
		if(curHealth <= 0) {
			return;
		}
		curHealth -= dmg;
		Statistics.instance.TookDamage(dmg);
		
		OnHurt();
		Animation a = GetComponentInChildren<Animation>();
		// The killing hit plays the death sound and animation and records the death. Other hits
		// play the wound reaction unless IsForcePlayingAnimation is set.
		if(curHealth <= 0) {
			
			GetComponent<SoundPlayer>().playDie(GetComponent<AudioSource>());
			
			Statistics.instance.Died();
		
			a.Play("die");
		} else if(!IsForcePlayingAnimation ) {
			
			GetComponent<SoundPlayer>().playWounded(GetComponent<AudioSource>());
		
			
			a.Play("ouch");
		}
		
		// THIS is extremely hacky
		GameObject.Find("Main Camera").GetComponent<CameraEffect>().onGotHit();
	}
	
	public int GetHealth() {
		return curHealth;
	}
	
	public int GetScore() {
		return curScore;
	}
	
	public int GetPotions() {
		return curPotions;
	}
	
	public void BoostScore(int amount) 
	{
		curScore += amount;
	}
	
	public void BoostHealth (int amount) 
	{
		curHealth += amount;
		if(curHealth > maxHealth) {
			curHealth = maxHealth;
		}
	}
	/// <summary>
	/// Unlike BoostHealth, stamina is clamped at both 0 and maxStamina.
	/// </summary>
	public void BoostStamina (int amount) 
	{
		curStamina += amount;
		if(curStamina > maxStamina) {
			curStamina = maxStamina;
		}else if(curStamina < 0) {
			curStamina = 0;
		}
	}
	
	public void BoostPotions (int amount) 
	{
		curPotions += amount;
		if(curPotions > maxPotions) {
			curPotions = maxPotions;
		}
	}
	
	public int GetNumFireballs()
	{
		return Inventory.instance.GetNumItems("bone");
	}
	
	/// <summary>
	/// A coroutine, so it only waits when run through StartCoroutine. It stops every clip before
	/// starting idle.
	/// </summary>
	public IEnumerator StandStill(float howLong) //execution halts until the standing is complete.
	{
		Animation anim = GetComponentInChildren<Animation>();
						
		anim.Stop();
		anim.Play("idle");
	
		yield return new WaitForSeconds(howLong);
	}
	
	/// <summary>
	/// Falling below y = -8 also counts as dead, whatever the health.
	/// </summary>
	public override bool IsDead() { 
		return curHealth <= 0 || transform.position.y < -8; 
	}
	
	public void DoUsageSfx(UsageSfx sfx) 
	{
		if(sfx == UsageSfx.Ugh && sfxUgh) {
			audio.clip = sfxUgh;
			audio.Play();
		} else if(sfx == UsageSfx.PickupLoot && sfxPickupLoot) {
			audio.clip = sfxPickupLoot;
			audio.Play();
		}
	}
	protected override void OnControllerColliderHit(ControllerColliderHit hit) 
	{
		StoryWall storyWall = hit.gameObject.GetComponent<StoryWall>();
		if(storyWall != null) {
			storyWall.OnHeroCollides();
		}
		base.OnControllerColliderHit(hit);
	}
	public override void OnHitByProjectile(int damage) 
	{
		onDamaged(damage);
	}
	
	/// <summary>
	/// Rolls one number from 0 to 99 for both stages. Override weights accumulate, and the first
	/// whose running total reaches the roll wins, so weights 10 and 20 take rolls 0-10 and 11-30.
	/// Otherwise rolls 0-75 give a bone, and the powerup bonuses add bands after that. With all
	/// four loot powerups, 76-87 give holy water, 88-93 a broodwich and 94-99 nothing.
	/// </summary>
	public GameObject CreateLoot(Transform whereAt, 
		LootOverride[] lootOverrides)
	{
		int chance = Random.Range(0, 100);
		
		GameObject item = null;
		
		float weightTotal = 0;
		foreach(LootOverride ovr in lootOverrides) {
			weightTotal += ovr.weight;
			if(chance <= weightTotal) {
				item = ovr.template;
				break;
			}
		}
		if(item != null) {
			return Instantiate (item, 
									whereAt.position + new Vector3(0, 1.5f, 0), 
									whereAt.rotation
									) as GameObject;
		}

		// Normal Loot determination
		
		string lootName = null;
		
		int chanceOfBone = 75;
		int extraChanceOfPotions = 0;
		int extraChanceOfFood = 0;
		
		if(HasPowerup(Powerup.HolyWaterLoot1)) {
			extraChanceOfPotions += 7;
		}
		if(HasPowerup(Powerup.HolyWaterLoot2)) {
			extraChanceOfPotions += 5;
		}
		if(HasPowerup(Powerup.BroodwichLoot1)) {
			extraChanceOfFood +=  3;
		}
		if(HasPowerup(Powerup.BroodwichLoot2)) {
			extraChanceOfFood +=  3;
		}

		if(chance <= chanceOfBone) {
			lootName = "bone";
		} else if(chance <= chanceOfBone + extraChanceOfPotions) {
			lootName = "holywater";
			if(HasPowerup(Powerup.HolyWaterLoot2)) {
				lootName = "holywater2";
			}
		}  else if(chance <= chanceOfBone + extraChanceOfPotions + extraChanceOfFood) {
			lootName = "broodwich";
		}
			
		if(lootName != null) {
			// Loot appears 1.5 units above whereAt. A name with no matching profile logs an error
			// and yields null.
			foreach(LootProfile prof in lootProfiles) {
				if(prof.name == lootName) {
					return Instantiate (prof.template, 
											whereAt.position + new Vector3(0, 1.5f, 0), 
											whereAt.rotation
											) as GameObject;
				}
			}
			Debug.LogError("Hero.CreateLoot -- no such loot as \"" + lootName +"\"");
		} 
		
		return null;
	}
	
	/// <summary>
	/// Restores full health and tops potions up to 10 only once weapon 1 is owned. It also stops
	/// the death clip and removes every object tagged MonsterInForest.
	/// </summary>
	public void Respawn() 
	{
		transform.position = respawnSpot.position;
		transform.rotation = respawnSpot.rotation;	
		
		curHealth = maxHealth;
		if(curPotions < 10 && hasWeapon1) {
			curPotions = 10;
		}
		
		Animation a = GetComponentInChildren<Animation>();
		if(a != null) {
			if(a["die"]) {
				a.Stop("die");
			}
		} 
	
		GameObject[] monsters = GameObject.FindGameObjectsWithTag("MonsterInForest");
		for(int i = 0; i < monsters.Length; ++i) {
			Destroy(monsters[i]);
		}
	}
	
	
	
	public int GetNumFireballsFired() {
		return nFireballsFired;
	}
	
	
	/// <summary>
	/// True only when every bit of pow is set, so a combined value needs all of its flags.
	/// </summary>
	public bool HasPowerup(Powerup pow) {
		return (powerups & pow) == pow;
	}
	/// <summary>
	/// ApplyPowerups rebuilds the stats from the baseline, so adding an owned powerup again does
	/// not stack. Max health and max stamina powerups also refill their pool.
	/// </summary>
	public void AddPowerup(Powerup pow) {
		powerups |= pow;
		
		ApplyPowerups();
		
		if(pow == Powerup.MaxHealth1 || pow == Powerup.MaxHealth2) {
			curHealth = maxHealth;	
		}
		if(pow == Powerup.MaxStamina1 || pow == Powerup.MaxStamina2) {
			curStamina = maxStamina;
		}
	}
	
	/// <summary>
	/// Must run before ApplyPowerups, which overwrites the live stats with these values. Changes
	/// made to the live stats after this call are lost on the next apply.
	/// </summary>
	public void CacheNonPoweredUpStats() {
		orgMaxPotions = maxPotions;
		orgMaxStamina = maxStamina;
		orgMaxHealth = maxHealth;
		orgRechargeHealthDelay = rechargeHealthDelay;
		orgRechargeStaminaMod = rechargeStaminaMod;
		orgSpeed = GetComponent<InputDrive>().speed;
		orgTurboSpeed = GetComponent<InputDrive>().turboSpeed;
		orgJumpSpeed = GetComponent<InputDrive>().jumpSpeed;
		
		orgChanceToConsumeBone = chanceToConsumeBone;
	}
	
	/// <summary>
	/// Resets every stat to its baseline, then adds each owned bonus. With baselines of 100 health,
	/// 5 stamina, 3 s regeneration and 20 potions, all the matching powerups give 200, 11.25, 1.5 s
	/// and 40. The bone chance falls from 0.75 to 0.25.
	/// </summary>
	public void ApplyPowerups() {
		maxPotions = orgMaxPotions;
		maxStamina = orgMaxStamina;
		maxHealth = orgMaxHealth;
		rechargeHealthDelay = orgRechargeHealthDelay;
		rechargeStaminaMod = orgRechargeStaminaMod;
		
		GetComponent<InputDrive>().speed = orgSpeed;
		GetComponent<InputDrive>().turboSpeed = orgTurboSpeed;
		GetComponent<InputDrive>().jumpSpeed = orgJumpSpeed;
		
		chanceToConsumeBone = orgChanceToConsumeBone;
		
		// Now apply the powerups!
		if(HasPowerup(Powerup.MaxStamina1)) {
			maxStamina *= 1.5f;
		}
		if(HasPowerup(Powerup.MaxStamina2)) {
			maxStamina *= 1.5f;
		}
		if(HasPowerup(Powerup.StaminaRegen1)) {
			rechargeStaminaMod += .6f;
		}
		if(HasPowerup(Powerup.StaminaRegen2)) {
			rechargeStaminaMod += .6f;
		}
		if(HasPowerup(Powerup.MaxHealth1)) {
			maxHealth += orgMaxHealth / 2 ;
		}
		if(HasPowerup(Powerup.MaxHealth2)) {
			maxHealth += orgMaxHealth / 2;
		}
		if(HasPowerup(Powerup.Regeneration1)) {
			rechargeHealthDelay -= .75f;
		}
		if(HasPowerup(Powerup.Regeneration2)) {
			rechargeHealthDelay -= .75f;
		}
		if(HasPowerup(Powerup.Sprinter1)) {
			GetComponent<InputDrive>().turboSpeed += 2.5f;
		}
		if(HasPowerup(Powerup.Sprinter2)) {
			GetComponent<InputDrive>().turboSpeed += 2.0f;
			GetComponent<InputDrive>().speed += 1.5f;
		}
		if(HasPowerup(Powerup.WaterMiser1)) {
			maxPotions += orgMaxPotions / 2;
		}
		if(HasPowerup(Powerup.WaterMiser2)) {
			maxPotions += orgMaxPotions / 2;
		}
		// The sparkle chance is reset to 0 and raised 0.1 per SixthSense powerup, but is left
		// untouched when neither is owned.
		if(HasPowerup(Powerup.SixthSense1) || HasPowerup(Powerup.SixthSense2)) {
			GameObject sparkler = GameObject.Find("ItemSparkler");
			if(sparkler == null) {
				Debug.LogError("Hero.ApplyPowerups: No ItemSparkler in scene, SixthSense powerups aren't working");
			} else {
				ItemSparkler isp = sparkler.GetComponent<ItemSparkler>();
				isp.chanceOfSparkles = 0;
				if(HasPowerup(Powerup.SixthSense1)) {
					isp.chanceOfSparkles += .1f;
				}
				if(HasPowerup(Powerup.SixthSense2)) {
					isp.chanceOfSparkles += .1f;
				}
			}
		}
		if(HasPowerup(Powerup.BoneSaver)) {
			chanceToConsumeBone -= .25f;
		}
		if(HasPowerup(Powerup.BoneSaver2)) {
			chanceToConsumeBone -= .25f;
		}
		if(HasPowerup(Powerup.JumpMasterSecret)) {
			GetComponent<InputDrive>().turboSpeed += 1;
			GetComponent<InputDrive>().speed += 1;
			GetComponent<InputDrive>().jumpSpeed *= 2.25f;
		}
	}
}
