/*
 * Drives level 1 through the Play and Engine helpers and checks the script components by their
 * visible effects: animation states, inventory counts, state flags, text on screen and whether
 * objects still exist. Each scenario begins with Play.Game(). Time passes only through Play.Wait
 * or Engine.Frame, so the waits are placed just before and just after each expected change to
 * bracket its timing. Shared helpers (Interrupted, Fire, PicksItselfUp) set up one scenario and
 * return what they saw, so that one test can compare several variants.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the game's scripts as they run in the example's level 1: forced animations,
/// usages, MyGUI's messages and selection, projectiles, holy-water splashes, loot and hint regions.
/// </summary>
public class ScriptTests {
	// ---- CreatureBase.ForcePlayAnimation ----

	[Fact]
	public void ForcePlayAnimationPlaysTheSequenceAndAReversedClip() {
		// The sequence string lists clips separated by commas, and the '!' prefix marks duck_stop
		// to play reversed. Dead is the only stop condition passed, and nothing in this test kills
		// the hero.
		Play.Game();
		Hero hero = Hero.instance;
		Animation anim = hero.animation;
		hero.StartCoroutine(hero.ForcePlayAnimation("duck_start, !duck_stop", ForcePlayStopConditions.Dead));
		// The waits bracket the change of clip. At 0.5 s the first clip runs. At 1.5 s the
		// reversed second clip is mid-play, its time running backwards and somewhere between 0.3
		// and 0.8.
		Play.Wait(0.5f);
		Assert.True(anim.IsPlaying("duck_start"));
		Assert.False(anim.IsPlaying("duck_stop"));
		Play.Wait(1f);
		AnimationState back = anim["duck_stop"];
		Assert.True(anim.IsPlaying("duck_stop"));
		Assert.True(back.speed < 0, "a '!' clip plays backwards");
		Assert.InRange(back.time, 0.3f, 0.8f);
		Assert.Equal(WrapMode.Once, back.wrapMode);
		// DidLastForcePlaySucceed stays false while the sequence runs and turns true only after
		// the last clip ends. By then the reversed clip's speed, time and wrap mode have been put
		// back to 1, 0 and Default.
		Assert.False(hero.DidLastForcePlaySucceed);
		Play.Wait(1f);
		Assert.True(hero.DidLastForcePlaySucceed);
		Assert.Equal(1f, back.speed);
		Assert.Equal(0f, back.time);
		Assert.Equal(WrapMode.Default, back.wrapMode);
	}

	[Fact]
	public void ForcePlayAnimationSkipsAnUnknownClipAndFails() {
		// An unknown clip name does not stop the sequence: duck_start still plays. Yet the whole
		// run reports failure.
		Play.Game();
		Hero hero = Hero.instance;
		hero.StartCoroutine(hero.ForcePlayAnimation("no_such_clip,duck_start", ForcePlayStopConditions.None));
		Play.Wait(0.1f);
		Assert.True(hero.animation.IsPlaying("duck_start"));
		Play.Wait(1.5f);
		Assert.False(hero.DidLastForcePlaySucceed);
	}

	// Deals a blow halfway through "duck_start,duck_stop"; tells whether duck_stop still played and
	// whether the sequence counted as a success.
	static bool[] Interrupted(ForcePlayStopConditions stop, bool kill) {
		Play.Game();
		Hero hero = Hero.instance;
		Animation anim = hero.animation;
		hero.StartCoroutine(hero.ForcePlayAnimation("duck_start,duck_stop", stop));
		Play.Wait(0.5f);
		// kill sets curHealth to 0 directly, while the other branch goes through onDamaged(10).
		// The two branches are paired with the Dead and Hurt conditions in the test below.
		if (kill) hero.curHealth = 0;
		else hero.onDamaged(10);
		// The 0.04 s step is taken right after the blow, so firstGoesOn shows whether the clip was
		// cut at once, not whether it ended on its own.
		Play.Wait(0.04f);
		bool firstGoesOn = anim.IsPlaying("duck_start");
		bool secondPlayed = false;
		// The 100 frames run one at a time and the result is OR-ed each frame. A second clip that
		// starts and ends inside the window is therefore still caught.
		for (int i = 0; i < 100; i++) {
			Engine.Frame();
			secondPlayed |= anim.IsPlaying("duck_stop");
		}
		// The order is: first clip still playing after the blow, second clip ever played, sequence
		// reported success.
		return new bool[] { firstGoesOn, secondPlayed, hero.DidLastForcePlaySucceed };
	}

	[Fact]
	public void ForcePlayAnimationEndsOnDeathOrHitOnlyWithTheMatchingCondition() {
		// A hit with Hurt stops the clip at once and ends the sequence.
		Assert.Equal(new bool[] { false, false, false }, Interrupted(ForcePlayStopConditions.Hurt, false));
		// A hit without Hurt changes nothing.
		Assert.Equal(new bool[] { true, true, true }, Interrupted(ForcePlayStopConditions.Dead, false));
		// Death with Dead lets the clip finish, then ends the sequence.
		Assert.Equal(new bool[] { true, false, false }, Interrupted(ForcePlayStopConditions.Dead, true));
		// Death without Dead changes nothing.
		Assert.Equal(new bool[] { true, true, true }, Interrupted(ForcePlayStopConditions.Hurt, true));
	}

	[Fact]
	public void ForcePlayAnimationReversesFromTheEndAndFailsOnAHitInTheLastClip() {
		Play.Game();
		Hero hero = Hero.instance;
		AnimationState die = hero.animation["die"];
		hero.StartCoroutine(hero.ForcePlayAnimation("!die", ForcePlayStopConditions.Dead));
		// "die" plays at 1.5 on the hero: a reversed clip still starts at its very end.
		Assert.Equal(die.length, die.time, 3);
		Play.Wait(1.5f);

		// This is a single-clip sequence with Hurt, so a hit during its only clip is a hit in the
		// last clip, and the run must still fail.
		hero.StartCoroutine(hero.ForcePlayAnimation("duck_start", ForcePlayStopConditions.Hurt));
		Play.Wait(0.5f);
		hero.onDamaged(10);
		Play.Wait(0.5f);
		Assert.False(hero.DidLastForcePlaySucceed);
	}

	// ---- Usage ----

	[Fact]
	public void IsUsableNeedsTheFlagItemsFlowersAndHeroPoints() {
		// One UsageInfo is changed step by step while the same Usage is asked again. Each
		// requirement is tested on its own and then reset (requireItemID to empty, flower bounds
		// to 0) before the next one.
		Play.Game();
		Inventory inv = Inventory.instance;
		UsageInfo info = Make.Verb("Use", "");
		Usage usage = new Usage(info);
		Assert.True(usage.IsUsable());

		info.requireFlag = "Lit";
		Assert.False(usage.IsUsable());
		GameState.instance.SetStateFlag("Lit", 1);
		Assert.True(usage.IsUsable());

		info.requireItemID = "bone";
		info.requireItemMinCount = 2;
		info.requireItemMaxCount = 3;
		// The count bounds include both ends. With min 2 and max 3, one bone fails, two pass, and
		// four (2 + 2) fail.
		inv.AddItem("bone");
		Assert.False(usage.IsUsable());
		inv.AddItem("bone");
		Assert.True(usage.IsUsable());
		inv.AddItem("bone", 2);
		Assert.False(usage.IsUsable());
		info.requireItemID = "";

		// The three colours count together.
		info.requiredMinNumberOfFlowers = 2;
		info.requiredMaxNumberOfFlowers = 3;
		// Worked through: one red gives 1 and fails, a pink makes 2 and passes, and two purples
		// bring the total to 4, above the max of 3.
		inv.AddItem("flower_red");
		Assert.False(usage.IsUsable());
		inv.AddItem("flower_pink");
		Assert.True(usage.IsUsable());
		inv.AddItem("flower_purple", 2);
		Assert.False(usage.IsUsable());
		info.requiredMaxNumberOfFlowers = 0;
		info.requiredMinNumberOfFlowers = 0;

		// With no hero points the minimum of 1 is not met. A total of 3 lies within 1..5, and 6 is
		// above it.
		info.requiredMinHeroPoints = 1;
		info.requiredMaxHeroPoints = 5;
		Assert.False(usage.IsUsable());
		Hero.instance.totalHeroPoints = 3;
		Assert.True(usage.IsUsable());
		Hero.instance.totalHeroPoints = 6;
		Assert.False(usage.IsUsable());
		// A maximum of 0 turns the hero-point check off.
		info.requiredMaxHeroPoints = 0;
		Assert.True(usage.IsUsable());
	}

	[Fact]
	public void DoUsageRefusesWhatIsNotUsable() {
		Play.Game();
		GameObject pump = GameObject.Find("Water Pump");
		UsageInfo info = Make.Verb("Use", "");
		info.requireFlag = "Lit";
		info.setFlag = "Used";
		info.destroyObjectAfterUse = true;
		// The flag requirement is not met, so the routine only shows a refusal. No flag is set,
		// isUsing ends false, and the pump survives even though destroyObjectAfterUse is set.
		Usage.doUsageRoutine(new Usage(info), pump, null);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("can't"));
		Assert.Equal(0, GameState.instance.GetStateFlag("Used"));
		Assert.False(Usage.isUsing);
		Assert.True(pump != null);
	}

	[Fact]
	public void DoUsageWaitsForItsAnimationAndIsCancelledWhenItFails() {
		Play.Game();
		UsageInfo info = Make.Verb("Pay respects", "");
		info.setFlag = "Used";
		info.doAnimation = UsageEnum.PayRespects;
		Usage.doUsageRoutine(new Usage(info), null, null);
		// PayRespects makes the usage wait for its animation. Half a second in, the flag is unset
		// and isUsing is true. A hit at that point cancels the usage, so even 4 s later the flag
		// stays 0.
		Play.Wait(0.5f);
		Assert.True(Usage.isUsing);
		Assert.Equal(0, GameState.instance.GetStateFlag("Used"));
		Hero.instance.onDamaged(10);
		Play.Wait(4);
		Assert.False(Usage.isUsing);
		Assert.Equal(0, GameState.instance.GetStateFlag("Used"));

		// Without a hit, the same usage completes. The flag is still 0 at 2.5 s and set by 4 s,
		// which bounds the animation between those times.
		Usage.doUsageRoutine(new Usage(info), null, null);
		Play.Wait(2.5f);
		Assert.Equal(0, GameState.instance.GetStateFlag("Used"));
		Play.Wait(1.5f);
		Assert.Equal(1, GameState.instance.GetStateFlag("Used"));
		Assert.False(Usage.isUsing);
	}

	[Fact]
	public void DoUsageSetsItsFlagTakesItsCostsAndDestroysAfterUse() {
		Play.Game();
		Inventory inv = Inventory.instance;
		// The stock covers both kinds of cost. Passing "spoon" as the item used in the routine
		// makes it consume the spoon as well.
		inv.AddItem("bone", 3);
		inv.AddItem("flower_red", 2);
		inv.AddItem("flower_pink", 2);
		inv.AddItem("flower_purple", 2);
		inv.AddItem("spoon");
		GameObject pump = GameObject.Find("Water Pump");
		UsageInfo info = Make.Verb("Use", "");
		info.setFlag = "Used";
		info.requireItemID = "bone";
		info.destroyItemCount = 2;
		info.requiredMinNumberOfFlowers = 1;
		info.requiredMaxNumberOfFlowers = 99;
		info.messageAfterUsage = "Splendid";
		info.destroyObjectAfterUse = true;
		Usage.doUsageRoutine(new Usage(info), pump, "spoon");
		Play.Wait(0.1f);
		Assert.Equal(1, GameState.instance.GetStateFlag("Used"));
		// The item cost comes first, and then the flowers are left alone.
		Assert.Equal(1, inv.GetNumItems("bone"));
		// Three bones minus destroyItemCount 2 leaves 1. The six flowers, two of each colour, are
		// all still there.
		Assert.Equal(6, inv.GetNumItems("flower_red") + inv.GetNumItems("flower_pink") + inv.GetNumItems("flower_purple"));
		Assert.True(pump == null);
		Assert.Equal(0, inv.GetNumItems("spoon"));
		Assert.True(Play.Shows("Splendid"));
		Assert.False(Usage.isUsing);

		// Flowers only: purple first, then red, then pink.
		info.requireItemID = "";
		// Three flowers are taken. Both purples go first (2 → 0), then one red (2 → 1), and pink
		// stays at 2.
		info.destroyItemCount = 3;
		Usage.doUsageRoutine(new Usage(info), null, null);
		Play.Wait(0.1f);
		Assert.Equal(new int[] { 0, 1, 2 }, new int[] { inv.GetNumItems("flower_purple"), inv.GetNumItems("flower_red"), inv.GetNumItems("flower_pink") });
	}

	// ---- MyGUI messages ----

	[Fact]
	public void MessageLastsItsOptimalDuration() {
		Play.Game();
		MyGUI gui = MyGUI.instance;
		// Short: the 3 s minimum.
		gui.SetMessageText("Zebra");
		// The checks at 2.9 s and 3.1 s bracket the 3 s minimum for a five-letter message.
		Play.Wait(2.9f);
		Assert.True(Play.Shows("Zebra"));
		Play.Wait(0.2f);
		Assert.False(Play.Shows("Zebra"));
		// 50 characters: 0.1 s each.
		gui.SetMessageText("Walrus " + new string('w', 43));
		// "Walrus " has 7 characters, plus 43 more makes 50. At 0.1 s each that gives 5 s,
		// bracketed by the checks at 4.9 s and 5.1 s.
		Play.Wait(4.9f);
		Assert.True(Play.Shows("Walrus"));
		Play.Wait(0.2f);
		Assert.False(Play.Shows("Walrus"));
	}

	[Fact]
	public void LowPriorityMessageNeverReplacesANormalOne() {
		// A low-priority message replaces another low-priority one, but not a normal message still
		// on screen. After the 1 s wait the low-priority text shows again.
		Play.Game();
		MyGUI gui = MyGUI.instance;
		gui.SetLowPriMessageText("Walrus", 10);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Walrus"));
		gui.SetLowPriMessageText("Otter", 10);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Otter"));
		gui.SetMessageText("Zebra", 1);
		gui.SetLowPriMessageText("Walrus", 10);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Zebra"));
		Assert.False(Play.Shows("Walrus"));
		Play.Wait(1);
		gui.SetLowPriMessageText("Walrus", 10);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Walrus"));
	}

	[Fact]
	public void ClickInsideTheMessageBoxDismissesIt() {
		Play.Game();
		MyGUI.instance.SetMessageText("Zebra", 30);
		Play.Wait(0.1f);
		// The click at 700, 200 lies outside the message box and leaves the box up. Selecting the
		// pump before dismissing lets the test see whether the dismissing click also changes the
		// selection.
		Play.Click(700, 200);
		Assert.True(Play.Shows("Zebra"));
		Selectable pump = GameObject.Find("Water Pump").GetComponent<Selectable>();
		Play.ClickOnObject(pump.gameObject);
		Play.ClickOn("Zebra");
		Assert.False(Play.Shows("Zebra"));
		// The dismissing click does not reach the world.
		Assert.True(MyGUI.instance.curSelected == pump);
	}

	[Fact]
	public void HintIsSetAndCleared() {
		// Level 1 starts with a hint already shown. SetHintText replaces it, and passing null
		// leaves neither text on screen.
		Play.Game();
		Play.Wait(0.1f);
		Assert.True(Play.Shows("WASD"));
		MyGUI.instance.SetHintText("Zebra");
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Zebra"));
		Assert.False(Play.Shows("WASD"));
		MyGUI.instance.SetHintText(null);
		Play.Wait(0.1f);
		Assert.False(Play.Shows("Zebra"));
	}

	// ---- Projectile ----

	static Projectile Fire(GameObject template, GameObject shooter, Vector3 from, float yaw, float duration = 5) {
		// Spawns the template at a point facing yaw degrees and sets its lifetime in seconds (5
		// unless given). It then calls Setup with the shooter before returning the projectile.
		Projectile p = Play.Spawn(template, from, yaw).GetComponent<Projectile>();
		p.duration = duration;
		p.Setup(shooter);
		return p;
	}

	[Fact]
	public void ProjectilePassesItsShooterTheIgnoredLayersAndStaticThings() {
		Play.Game();
		Hero hero = Hero.instance;
		// Fired south, where nothing stands.
		Projectile p = Fire(hero.fireballType, hero.gameObject, new Vector3(0, 0, -10), 180);
		GameObject crow = GameObject.Find("Crow");
		p.HitThem(hero.gameObject);
		foreach (int layer in new int[] { 1, 2, 9, 12 }) {
			crow.layer = layer;
			p.HitThem(crow);
		}
		crow.layer = 0;
		crow.isStatic = true;
		p.HitThem(crow);
		Play.Wait(0.1f);
		Assert.True(p != null);
		Assert.Equal(100, hero.curHealth);
		// Anything else stops it, creature or not.
		crow.isStatic = false;
		p.HitThem(crow);
		Play.Wait(0.1f);
		Assert.True(p == null);
	}

	[Fact]
	public void ProjectileHurtsTheCreatureItHitsAndDies() {
		Play.Game();
		Hero hero = Hero.instance;
		// Health regeneration is pushed far off, so the hero's health after the hit can be
		// compared exactly with 100 − damage.
		hero.rechargeHealthDelay = 1000;
		// The mage is spawned far north only to act as the shooter, so the hero in its path counts
		// as a target.
		GameObject mage = Play.Spawn(Levels.projectileMonster, new Vector3(0, 0, 40));
		// Flies north to south, into the hero at the origin.
		Projectile p = Fire(Levels.projectileMonster.GetComponent<Monster>().projectilePrefab, mage, new Vector3(0, 0, 6), 180);
		Play.Wait(1);
		Assert.Equal(100 - p.damage, hero.curHealth);
		Assert.True(p == null);
	}

	[Fact]
	public void ProjectileDiesAtTheEndOfItsDurationAndItsFlameLingers() {
		Play.Game();
		Hero hero = Hero.instance;
		// With a duration of 1 s, the projectile is still there at 0.9 s and gone by 1.1 s. Its
		// Flame object outlives it by under 3 s, while no Lightsource is left behind.
		Projectile p = Fire(hero.fireballType, hero.gameObject, new Vector3(0, 0, -10), 180, 1);
		Play.Wait(0.9f);
		Assert.True(p != null);
		Play.Wait(0.2f);
		Assert.True(p == null);
		Assert.True(GameObject.Find("Flame") != null);
		Assert.True(GameObject.Find("Lightsource") == null);
		Play.Wait(3);
		Assert.True(GameObject.Find("Flame") == null);
	}

	// ---- Grenade ----

	[Fact]
	public void GrenadeHurtsAndFlingsMonstersOfEachTagInRangeWithOneSoundATag() {
		Play.Game();
		// Far from the hero, so they stand still once they have climbed out.
		Vector3 at = new Vector3(60, 0, 0);
		// The offsets put four monsters 2, 2, 3 and 4 units from the splash and a fifth 6 units
		// away, which must stay out of range. Two of the in-range monsters share the Monster tag,
		// and the other two have tags of their own.
		Vector3[] offsets = { new Vector3(2, 0, 0), new Vector3(-2, 0, 0), new Vector3(0, 0, 3), new Vector3(0, 0, -4), new Vector3(6, 0, 0) };
		string[] tags = { "Monster", "Monster", "MonsterInForest", "Monster3", "Monster" };
		Monster[] m = new Monster[5];
		for (int i = 0; i < 5; i++) {
			GameObject go = Play.Spawn(Levels.meleeMonster, at + offsets[i]);
			go.tag = tags[i];
			m[i] = go.GetComponent<Monster>();
		}
		Play.Wait(7);
		// Positions are read only after the 7 s wait, so any later movement can be put down to the
		// blast.
		Vector3[] before = m.Select(x => x.transform.position).ToArray();

		GameObject splash = Play.Spawn(Hero.instance.splashParticleType, at);
		ParticleEmitter emitter = splash.GetComponent<ParticleEmitter>();
		// Timeline from the spawn: the emitter is on at 0.1 s and off by 0.3 s. Damage lands
		// between 0.8 s and 1.0 s, taking each in-range monster from 2 hit points to 1.
		Play.Wait(0.1f);
		Assert.True(emitter.emit);
		Play.Wait(0.2f);
		Assert.False(emitter.emit);
		Play.Wait(0.5f);
		Assert.All(m, x => Assert.Equal(2, x.HitPoints));
		Play.Wait(0.2f);
		Assert.Equal(new int[] { 1, 1, 1, 1, 2 }, m.Select(x => x.HitPoints).ToArray());
		// One sound per tag: exactly one of the two Monster-tagged monsters in range plays (hence
		// XOR), each other tag's single monster plays, and the out-of-range one stays silent.
		Assert.Equal(new bool[] { true, true, true, false }, new bool[] {
			m[0].audio.isPlaying ^ m[1].audio.isPlaying, m[2].audio.isPlaying, m[3].audio.isPlaying, m[4].audio.isPlaying });
		Play.Wait(0.5f);
		for (int i = 0; i < 5; i++) {
			// Flung means moved more than 1 unit from the recorded position. Only monsters 0 to 3
			// should be.
			Assert.True((Vector3.Distance(before[i], m[i].transform.position) > 1) == (i < 4), "monster " + i + " flung or not");
		}
		// The splash object goes away between 1.9 s and 2.1 s after it was spawned (0.1 + 0.2 +
		// 0.5 + 0.2 + 0.5 + 0.4, then + 0.2).
		Play.Wait(0.4f);
		Assert.True(splash != null);
		Play.Wait(0.2f);
		Assert.True(splash == null);
	}

	// ---- Loot ----

	// Drops a loot of the hero's profile onto the hero; tells whether it picked itself up.
	static bool PicksItselfUp(string profile, LootAutoPickupReq req) {
		GameObject template = Hero.instance.lootProfiles.First(x => x.name == profile).template;
		// The loot is spawned one unit above the hero and given 0.2 s. If it is still there, it is
		// destroyed so the next call starts clean. The extra 0.1 s lets Unity's end-of-frame
		// destruction happen.
		GameObject loot = Play.Spawn(template, Hero.instance.transform.position + Vector3.up);
		loot.GetComponent<Loot>().autoPickupReq = req;
		Play.Wait(0.2f);
		bool gone = loot == null;
		if (!gone) Object.Destroy(loot);
		Play.Wait(0.1f);
		return gone;
	}

	[Fact]
	public void LootPicksItselfUpAlwaysWithMagneticBonesOrNever() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.curPotions = 10;
		Assert.True(PicksItselfUp("holywater", LootAutoPickupReq.Always));
		// Potions go from 10 to 12, so one holy-water loot adds 2.
		Assert.Equal(12, hero.curPotions);
		// MagneticBone loot stays put until the hero has the powerup, and Never loot stays even
		// then without adding a bone. Only the last call picks up a bone.
		Assert.False(PicksItselfUp("bone", LootAutoPickupReq.MagneticBone));
		hero.AddPowerup(Powerup.MagneticBone);
		Assert.False(PicksItselfUp("bone", LootAutoPickupReq.Never));
		Assert.Equal(0, Inventory.instance.GetNumItems("bone"));
		Assert.True(PicksItselfUp("bone", LootAutoPickupReq.MagneticBone));
		Assert.Equal(1, Inventory.instance.GetNumItems("bone"));
	}

	// ---- HintRegion ----

	[Fact]
	public void HintRegionHintsWhileTheHeroIsInside() {
		Play.Game();
		Transform hero = Hero.instance.transform;
		// z = 4 lies inside the hint region and z = −2 outside it. Leaving clears the region's
		// hint, and the level's opening hint does not come back.
		hero.position = new Vector3(0, 0, 4);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Click"));
		hero.position = new Vector3(0, 0, -2);
		Play.Wait(0.1f);
		Assert.False(Play.Shows("Click"));
		Assert.False(Play.Shows("WASD"));
	}

	// ---- MyGUI click selection ----

	[Fact]
	public void ClickSelectsOnlyWhenPressAndReleaseHitTheSameThing() {
		Play.Game();
		MyGUI gui = MyGUI.instance;
		GameObject pump = GameObject.Find("Water Pump");
		// A click on the pump selects it, and a click on empty screen at 700, 200 clears the
		// selection.
		Play.ClickOnObject(pump);
		Assert.True(gui.curSelected == pump.GetComponent<Selectable>());
		Play.Click(700, 200);
		Assert.True(gui.curSelected == null);

		// Pressed on the pump, released on the grave: nothing.
		Vector3 a = Camera.main.WorldToScreenPoint(pump.transform.position);
		Vector3 b = Camera.main.WorldToScreenPoint(GameObject.Find("Sister Magdeline's grave").transform.position);
		Play.Do("point " + (int)a.x + " " + (int)(Screen.height - a.y));
		Play.Do("hold 0");
		Play.Do("point " + (int)b.x + " " + (int)(Screen.height - b.y));
		Play.Do("release 0");
		Assert.True(gui.curSelected == null);

		// An inventory item is let go by a release on empty space too.
		Play.ClickOn("Items");
		Play.Wait(0.3f);
		// The inventory gets 0.3 s to open before its record with the Item_Phone image is looked
		// up and clicked.
		GUIRecord phone = GUI.lastScreen.First(r => r.image == "Item_Phone");
		Play.ClickOn(phone);
		Assert.Equal("phone1", Inventory.instance.GetSelectedItem().id);
		Play.Click(700, 200);
		Assert.True(Inventory.instance.GetSelectedItem() == null);
	}
}
