/*
 * These tests play the example game through the Play helpers: Play.Game or Intro loads a level,
 * Play.Do sends text commands such as "axis Vertical -1" or "key Space", Play.Wait advances game
 * time, and Play.Shows or Play.Drawn checks what the GUI drew. Each test then asserts on
 * positions, health, potions and objects found by name. The state they share is static:
 * GameState.instance, Statistics.instance, Random.seed, Time.timeScale and the loaded scene. So a
 * helper must reset that state before a test relies on it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hero's jobs played through the example's levels: the intro, walking, the follow camera, the
/// HUD, holy water, fireballs, the speed boost, monsters, loot and death.
/// </summary>
public class HeroJobsTests {
	// Loads the intro with the game's state new, as Play.Game does for level 1.
	static void Intro() {
		// The singletons and the seed are static, so they are reset here; otherwise a previous
		// test's flags, kills or random sequence would leak in. The fixed seed of 1 makes random
		// choices repeat from run to run.
		Levels.Register();
		GameState.instance = new GameState();
		Statistics.instance = new Statistics();
		Usage.isUsing = false;
		Time.timeScale = 1;
		Random.seed = 1;
		Engine.LoadLevel(0);
		// One frame runs so that the intro's objects exist before the test waits or clicks.
		Engine.Frame();
	}

	// Holds an axis for a while, then lets it go.
	static void Hold(string axis, float value, float seconds) {
		// The "0" command afterwards matters because an axis keeps its value until it is set
		// again.
		Play.Do("axis " + axis + " " + value);
		Play.Wait(seconds);
		Play.Do("axis " + axis + " 0");
	}

	[Fact]
	public void IntroTellsTheStoryThenLoadsLevel1AndAClickSkipsAhead() {
		Intro();
		Play.Wait(5);
		Assert.True(Play.Shows("Apparently he had"));
		// By 27 s the title shows but the hero does not exist yet; the next 2.5 s load level 1.
		Play.Wait(22);
		Assert.True(Play.Shows("Premature Death"));
		Assert.True(GameObject.Find("Hero") == null);
		Play.Wait(2.5f);
		Assert.True(GameObject.Find("Hero") != null);

		Intro();
		Play.Wait(1);
		// A click after 1 s skips the rest of the story, so the hero exists at once.
		Play.Click(500, 300);
		Assert.True(GameObject.Find("Hero") != null);
	}

	[Fact]
	public void HeroWalksTurnsRunsOnStaminaAndSwimsBelowTheWaterline() {
		Play.Game();
		Hero hero = Hero.instance;
		Transform t = hero.transform;
		Hold("Vertical", -1, 0.5f);
		// The range expects about 10 units a second backward: 0.5 s takes z from 0 to about -5,
		// and plain walking spends no stamina.
		Assert.InRange(t.position.z, -5.5f, -4.5f);
		Assert.Equal(5f, hero.curStamina);
		Play.Do("axis Run 1");
		Hold("Vertical", -1, 0.5f);
		Play.Do("axis Run 0");
		// Running doubles that: another 0.5 s takes z from about -5 to about -15. Stamina drops
		// from 5 to about 4.5, roughly 1 a second.
		Assert.InRange(t.position.z, -15.5f, -14f);
		Assert.InRange(hero.curStamina, 4.4f, 4.6f);
		Hold("Horizontal", 1, 0.45f);
		// Holding Horizontal for 0.45 s turns him about 90 degrees, so he now faces +x and
		// "backward" below means -x.
		Assert.InRange(t.eulerAngles.y, 85, 95);
		Play.Do("key Space");
		Play.Wait(0.2f);
		Assert.True(t.position.y > 0.5f, "jumped");
		Play.Wait(1);
		Assert.Equal(0, t.position.y, 0.01f);

		// After a jump forward, a step backward off a ledge falls on backward.
		Play.Do("axis Vertical 1");
		Play.Do("key Space");
		Play.Wait(1);
		Play.Do("axis Vertical 0");
		Play.Wait(0.1f);
		GameObject ledge = new GameObject("ledge");
		ledge.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		// The 2-unit box, centred 1 above his feet, spans his height range up to 2 above the
		// ground. Lifting him by 2 stands him on its top.
		ledge.transform.position = t.position + new Vector3(0, 1, 0);
		t.position = t.position + new Vector3(0, 2, 0);
		float start = t.position.x;
		Hold("Vertical", -1, 0.7f);
		Assert.Equal(0, t.position.y, 0.01f);
		// Walking backward for 0.7 s must carry him past the box's 1-unit half-width and down to
		// the ground, more than 5 along -x.
		Assert.True(t.position.x < start - 5, "fell backward");

		// The pond, 5 deep: the hero sinks, then swims at half speed.
		t.position = new Vector3(-30, 0, 20);
		Play.Wait(3);
		// Within 3 s he sinks below -2 in the 5-deep pond.
		Assert.True(t.position.y < -2);
		float x = t.position.x;
		Play.Do("axis Vertical 1");
		Play.Wait(0.5f);
		Assert.True(hero.animation.IsPlaying("swim"));
		Play.Do("axis Vertical 0");
		// Plain walking would cover about 5 in 0.5 s, so 2 to 3 is half speed.
		Assert.InRange(t.position.x - x, 2, 3);
	}

	[Fact]
	public void CameraTrailsTheHeroZoomsLooksAroundAndPullsInAtWalls() {
		Play.Game();
		Transform cam = Camera.main.transform, hero = Hero.instance.transform;
		Play.Do("point 512 300");
		Play.Wait(0.5f);
		Vector3 focus = hero.position + new Vector3(0, 2, 0);
		// The camera sits about 3 from a focus 2 above the hero's feet. Since the hero starts
		// facing +z, being behind him means z below -2.9.
		Assert.InRange(Vector3.Distance(cam.position, focus), 2.9f, 3.1f);
		Assert.True(cam.position.z < -2.9f);

		// It swings round behind the hero when he turns.
		Hold("Horizontal", 1, 0.45f);
		Play.Wait(3);
		Assert.True(cam.position.x < -2.9f);

		Hold("Mouse ScrollWheel", -1, 0.2f);
		Play.Wait(0.5f);
		// Scrolling down for 0.2 s pulls the camera out from about 3 to about 5.5.
		Assert.InRange(Vector3.Distance(cam.position, focus), 5.4f, 5.6f);

		// Left button held: the mouse swings the camera away from behind him.
		Play.Do("hold 0");
		Hold("Mouse X", 0.2f, 0.5f);
		Play.Wait(2);
		Play.Do("release 0");
		// Adding 360 before the modulo keeps the yaw difference between 0 and 360, so a swing to
		// either side reads 45 to 180.
		Assert.InRange((cam.eulerAngles.y - hero.eulerAngles.y + 360) % 360, 45, 180);

		// A wall on layer 9 behind him pulls the camera in.
		Play.Wait(3);
		GameObject wall = Make.Thing("Wall", new Vector3(-2, 2, 0));
		wall.layer = 9;
		Make.Box(wall, new Vector3(0.2f, 4, 4));
		Play.Wait(0.1f);
		Assert.InRange(Vector3.Distance(cam.position, focus), 1.5f, 2);
	}

	[Fact]
	public void HudShowsOpeningHintsMetersAndWeaponButtons() {
		Play.Game();
		Hero hero = Hero.instance;
		Play.Wait(0.1f);
		Assert.True(Play.Shows("WASD"));
		// At first only the WASD hint shows; the meters stay hidden.
		Assert.False(Play.Shows("Health"));
		Assert.False(Play.Shows("Stamina"));
		Play.Wait(5);
		Play.Do("axis Run 1");
		Hold("Vertical", -1, 0.3f);
		Play.Do("axis Run 0");
		Play.Wait(1.2f);
		Assert.False(Play.Shows("WASD"));
		Assert.True(Play.Shows("earlier."));
		// Running spends stamina, which brings up the Stamina meter; 6.5 s in, the "earlier." hint
		// has replaced the WASD one.
		Assert.True(Play.Shows("Stamina"));

		hero.onDamaged(10);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Health"));

		hero.hasWeapon1 = true;
		Play.Wait(0.1f);
		Assert.Equal(0, hero.curWeaponID);
		GUIRecord water = Play.Drawn("x 20");
		// The first click on the holy-water button only selects weapon 1; the second click below
		// spends a dose, taking the count from 20 to 19.
		Play.Do("click " + (int)(water.rect.x + 20) + " " + (int)(water.rect.y + 20) + " 1");
		Assert.Equal(1, hero.curWeaponID);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("x 20"));
		Play.ClickOn(water);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("x 19"));

		hero.unspentHeroPoints = 1;
		Play.Wait(0.1f);
		// GUI.lastScreen holds the previous frame's drawn records, so the powerup button is found
		// by its image.
		GUIRecord pow = GUI.lastScreen.First(r => r.image == "GUI_Powerup");
		Play.Click(pow.rect.x + 20, pow.rect.y + 20);
		Assert.True(hero.GetComponent<PowerupGUI>().showWindow);
	}

	[Fact]
	public void HolyWaterThrownHurtsAndFlingsTheMonsterAndCostsADose() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.hasWeapon1 = true;
		Monster m = Play.Spawn(Levels.meleeMonster, new Vector3(0, 0, 4)).GetComponent<Monster>();
		Play.Wait(6.5f);
		Hold("Weapon1", 1, 0.1f);
		Assert.Equal(1, hero.curWeaponID);
		Vector3 before = m.transform.position;
		Hold("Fire1", 1, 0.02f);
		Play.Wait(1.4f);
		Assert.Equal(19, hero.curPotions);
		Assert.True(Play.Shows("x 19"));
		// One throw leaves the monster with 1 hit point and the hero with 19 doses.
		Assert.Equal(1, m.HitPoints);
		Play.Wait(0.3f);
		Assert.True(Vector3.Distance(before, m.transform.position) > 2, "flung");
	}

	[Fact]
	public void FireballsCostHealthWithoutBonesOrElseBonesAndHitACreature() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.hasWeapon2 = true;
		// The huge recharge delay stops health from recharging, so the losses stay measurable.
		hero.rechargeHealthDelay = 1000;
		Monster m = Play.Spawn(Levels.meleeMonster, new Vector3(0, 0, 8)).GetComponent<Monster>();
		Hold("Weapon2", 1, 0.1f);
		Hold("Fire1", 1, 0.02f);
		Assert.True(GameObject.Find("Fireball(Clone)") != null);
		Play.Wait(1);
		// Without bones a fireball costs 4 health: 100 becomes 96.
		Assert.Equal(96, hero.curHealth);
		Assert.True(m.IsDead());

		Inventory.instance.AddItem("bone", 5);
		Hold("Fire1", 1, 2);
		// With 5 bones, 2 s of firing spends bones and health stays at 96.
		Assert.Equal(96, hero.curHealth);
		Assert.True(Inventory.instance.GetNumItems("bone") < 5);
	}

	[Fact]
	public void SpeedBoostDoublesTheSpeedForTwoSecondsForThreeDoses() {
		Play.Game();
		Hero hero = Hero.instance;
		Transform t = hero.transform;
		Hold("Weapon3", 1, 0.1f);
		Hold("Fire1", 1, 0.02f);
		// The boost costs three doses: 20 becomes 17.
		Assert.Equal(17, hero.curPotions);
		Hold("Vertical", -1, 0.5f);
		// Boosted, 0.5 s of walking reaches about -10, twice the plain walk, and still spends no
		// stamina.
		Assert.InRange(t.position.z, -10.5f, -9.5f);
		Assert.Equal(5f, hero.curStamina);
		Play.Wait(1.5f);
		Hold("Vertical", -1, 0.5f);
		// The boost lasts 2 s, and 0.5 + 1.5 s have passed, so the next 0.5 s only adds about 5.
		Assert.InRange(t.position.z, -15.5f, -14.5f);
	}

	[Fact]
	public void MonsterSpawnsNearTheHeroClimbsOutChasesHurtsDiesAndDropsLoot() {
		Play.Game();
		Hero hero = Hero.instance;
		Transform spot = GameObject.Find("MonsterSpawnSpot1").transform;
		Play.GoTo(spot.gameObject, 15);
		GameState.instance.SetStateFlag("QuestsActive", 1);
		Play.Wait(29);
		// None has spawned by 29 s, and exactly one exists 1.5 s later.
		Assert.Empty(GameObject.FindGameObjectsWithTag("MonsterInForest"));
		Play.Wait(1.5f);
		GameObject[] spawned = GameObject.FindGameObjectsWithTag("MonsterInForest");
		// One is kept alive.
		Assert.Single(spawned);
		Monster m = spawned.Select(x => x.GetComponent<Monster>()).OrderBy(x => Vector3.Distance(x.transform.position, spot.position)).First();
		Assert.True(Vector3.Distance(m.transform.position, spot.position) < 1);
		Assert.True(m.transform.position.y < -0.3f, "it starts in the ground");
		Play.Wait(3);
		// Over the first 3 s it stays at the spot's z while it climbs out.
		Assert.Equal(spot.position.z, m.transform.position.z, 0.1f);
		Assert.Equal(100, hero.curHealth);
		Play.Wait(6);
		Assert.True(Vector3.Distance(m.transform.position, hero.transform.position) < 3, "it came over");
		Assert.True(hero.curHealth < 100, "it hit");

		hero.hasWeapon2 = true;
		hero.transform.LookAt(m.transform.position);
		Hold("Weapon2", 1, 0.1f);
		Hold("Fire1", 1, 0.02f);
		Play.Wait(0.5f);
		Assert.True(m.IsDead());
		Assert.Equal(1, Statistics.instance.monstersKilled);
		Play.Wait(3);
		Assert.True(hero.lootProfiles.Any(p => GameObject.Find(p.template.name + "(Clone)") != null), "loot dropped");
		Play.Wait(5);
		// Like a destroyed Unity object, the monster compares equal to null once it is gone.
		Assert.True(m == null);
		Play.Wait(5);
		// 5 s later a new one has spawned, and there is still just one.
		Assert.Single(GameObject.FindGameObjectsWithTag("MonsterInForest"));
	}

	[Fact]
	public void MageShootsTheHeroAndBoomerBlowsItselfUpOnHim() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.rechargeHealthDelay = 1000;
		GameObject mage = Play.Spawn(Levels.projectileMonster, new Vector3(0, 0, -12));
		Play.Wait(6.6f);
		Assert.True(GameObject.Find("Mage Bolt(Clone)") != null);
		Play.Wait(1);
		// One bolt costs 5 health: 100 becomes 95.
		Assert.Equal(95, hero.curHealth);
		Object.Destroy(mage);

		// The final portal's bodyguards are Boomers; its boss is put down at once.
		hero.transform.position = new Vector3(0, 0, 153);
		GameState.instance.SetStateFlag("Event_FinalPortal", 1);
		Play.Wait(0.1f);
		Play.ClickOn("bodyguards.");
		Play.Wait(0.1f);
		// The huge damage with the second argument true kills the boss at once, leaving only the
		// Boomers.
		GameObject.Find("Skeleton Mage(Clone)").GetComponent<Monster>().OnDamaged(999, true);
		GameObject boomer = GameObject.Find("Boomer(Clone)");
		Play.Wait(8);
		// The Boomer's explosion costs 40 more: 95 becomes 55.
		Assert.Equal(55, hero.curHealth);
		Assert.True(GameObject.Find("Explosion(Clone)") != null);
		Play.Wait(1.5f);
		Assert.True(boomer == null);
	}

	[Fact]
	public void DeadHeroTriesAgainAtTheRespawnSpot() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.hasWeapon1 = true;
		hero.curPotions = 2;
		GameObject spoon = GameObject.Find("Spoon");
		Play.GoTo(spoon);
		GameObject lurker = Play.Spawn(GameObject.Find("MonsterSpawnManager").GetComponent<MonsterSpawnManager>().monsterTemplate, spoon.transform.position + new Vector3(0, 0, 5));
		hero.onDamaged(100);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("You Have Died"));
		Vector3 at = hero.transform.position;
		Hold("Vertical", 1, 0.5f);
		// While dead, the movement input does not move him at all.
		Assert.Equal(at, hero.transform.position);
		Play.ClickOn("Try Again");
		Play.Wait(0.1f);
		Assert.False(Play.Shows("You Have Died"));
		Assert.Equal(Vector3.zero, hero.transform.position);
		Assert.Equal(100, hero.curHealth);
		// Try Again restores the potions to 10, up from the 2 set above, and removes the spawned
		// monster.
		Assert.Equal(10, hero.curPotions);
		Assert.True(lurker == null);
	}

	[Fact]
	public void LootIsPickedUpByWalkingOverItWithMagneticBonesAndABoneHeals() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.rechargeHealthDelay = 1000;
		hero.onDamaged(10);
		GameObject bone = GameObject.Find("Spinning Bone");
		Play.GoTo(bone, 4);
		// Walking forward for 0.8 s from 4 away leaves the bone in place.
		Hold("Vertical", 1, 0.8f);
		Assert.True(bone != null);
		hero.AddPowerup(Powerup.MagneticBone);
		Hold("Vertical", -1, 0.8f);
		Play.Wait(0.1f);
		Assert.True(bone == null);
		Assert.Equal(1, Inventory.instance.GetNumItems("bone"));
		// The bone heals 1: after the 10 damage, 90 becomes 91.
		Assert.Equal(91, hero.curHealth);
	}
}
