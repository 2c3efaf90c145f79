/*
 * Plays level 1's story jobs end to end through a few helpers. Select places the hero beside a
 * thing and clicks it, and Use then presses the named verb button. AnswerPhone picks up the
 * ringing phone from the inventory, and ReadOn runs frames while clicking message boxes away until
 * a condition holds. Tests follow progress through state flags, inventory counts, text on screen,
 * cameras, music and which objects exist. Switch and Spell build the puzzle tests on top of Use,
 * and each waits out the cutaway or statue turn before the next step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The story jobs of level 1, played: the phone call, the cutaways, the statue puzzles,
/// Christopher's trap, the final portal, the verbs, winning and the gravestones.
/// </summary>
public class StoryJobsTests {
	static GameState State { get { return GameState.instance; } }

	/// <summary>Walks the hero up to a thing, clicks it and clicks the verb button shown.</summary>
	static void Use(GameObject go, string verb) {
		Select(go);
		// The verb must appear as a Button record on the last drawn screen. A missing verb fails
		// with the thing's name in the message.
		GUIRecord button = GUI.lastScreen.FirstOrDefault(r => r.kind == "Button" && r.text == verb);
		Assert.True(button != null, "no verb \"" + verb + "\" for " + go.name);
		Play.ClickOn(button);
	}

	static void Use(string thing, string verb) { Use(GameObject.Find(thing), verb); }

	/// <summary>Steps up to a thing from the path's side and clicks it (a first click may only
	/// dismiss a message).</summary>
	static void Select(GameObject go) {
		Vector3 at = go.transform.position;
		Transform hero = Hero.instance.transform;
		// The x offset is clamped, so a thing at x = 4 puts the hero at 4 − 1.5 = 2.5, and one at
		// x = 0.5 puts it at 0. The hero always stands 2 units south of the thing on z and faces
		// it.
		hero.position = new Vector3(at.x - Mathf.Clamp(at.x, -1.5f, 1.5f), 0, at.z - 2);
		hero.LookAt(new Vector3(at.x, 0, at.z));
		Play.Wait(1);
		Selectable s = go.GetComponent<Selectable>();
		// At most three clicks are made, stopping as soon as the thing is selected.
		for (int i = 0; i < 3 && MyGUI.instance.curSelected != s; i++) Play.ClickOnObject(go);
		Assert.True(MyGUI.instance.curSelected == s, go.name + " not selected");
	}

	/// <summary>Opens the inventory and answers the ringing phone with its verb.</summary>
	static void AnswerPhone() {
		Play.ClickOn("Items");
		Play.Wait(0.3f);
		// First throws if no ringing-phone icon is on screen, so the phone must already be ringing
		// when this is called.
		GUIRecord phone = GUI.lastScreen.First(r => r.image == "Item_PhoneRinging");
		Play.ClickOn(phone);
		Play.Wait(0.1f);
		Play.ClickOn("Answer");
	}

	/// <summary>Plays on, clicking each message away as it shows, until done (or a minute has passed).</summary>
	static void ReadOn(System.Func<bool> done) {
		// A message box is found by its Box record carrying one of these speaker images. If there
		// is one it is clicked, and otherwise one frame is run.
		string[] icons = { "hero", "boyfriend", "skeletonmage", "corpse" };
		// The loop is capped at 3000 passes, so a condition that never comes true fails the final
		// assert instead of hanging.
		for (int i = 0; i < 3000 && !done(); i++) {
			GUIRecord icon = GUI.lastScreen.FirstOrDefault(r => r.kind == "Box" && icons.Contains(r.image));
			if (icon != null) Play.ClickOn(icon);
			else Engine.Frame();
		}
		Assert.True(done());
	}

	static int Count(string item) { return Inventory.instance.GetNumItems(item); }

	[Fact]
	public void PhoneRingsInItsRegionAndTheAnsweredCallEnds() {
		Play.Game();
		Transform hero = Hero.instance.transform;
		Play.Do("axis Vertical 1");
		// Holding the vertical axis walks the hero north until z reaches 11.5 or 1000 frames pass.
		// The phone item then moves on: phone2 while ringing, phone3 once answered, phone4 after
		// the call-end flag is set.
		for (int i = 0; i < 1000 && hero.position.z < 11.5f; i++) Engine.Frame();
		Play.Do("axis Vertical 0");
		Play.Wait(0.1f);
		Assert.Equal(1, Count("phone2"));
		Assert.True(Play.Shows("ringing"));
		AnswerPhone();
		Play.Wait(0.1f);
		Assert.True(Play.Shows("Hello?"));
		Assert.Equal(1, Count("phone3"));
		ReadOn(() => State.GetStateFlag("Event_Phonecall_End") == 1);
		Assert.Equal(1, Count("phone4"));
	}

	[Fact]
	public void GravestoneShowsItsEpitaph() {
		Play.Game();
		// Selecting a gravestone is enough to show its name and epitaph; no verb is pressed.
		Select(GameObject.Find("Sister Magdeline's grave"));
		Play.Wait(0.1f);
		Assert.Contains(GUI.lastScreen, r => r.text == "Sister Magdeline");
		Assert.True(Play.Shows("driver"));
	}

	[Fact]
	public void EachVerbHasItsOwnEffect() {
		Play.Game();
		Hero hero = Hero.instance;
		// The verbs run in order on the same game. The jug is taken before the font fills it, and
		// the staff before the altar.
		Use("Water Pump", "Take a sip");
		Play.Wait(0.5f);
		Assert.Equal(1, State.GetStateFlag("sip_count"));
		Assert.True(Play.Shows("cleaned"));

		Use("Pious Grave", "Take the jug");
		Play.Wait(0.5f);
		Assert.Equal(1, Count("bottle_empty"));
		Assert.True(Play.Shows("font."));
		hero.curPotions = 10;
		Use("Holy Water Font", "Fill the jug");
		Play.Wait(0.5f);
		Assert.Equal(1, Count("bottle_full"));
		// Potions go from 10 to 15, and filling the jug also grants weapon 1 and equips it.
		Assert.Equal(15, hero.curPotions);
		Assert.True(hero.hasWeapon1);
		Assert.Equal(1, hero.curWeaponID);

		GameObject spoon = GameObject.Find("Spoon");
		Use(spoon, "Take");
		Play.Wait(0.5f);
		Assert.Equal(1, Count("spoon"));
		Assert.Equal(1, Statistics.instance.nSpoons);
		Assert.True(spoon == null);

		// Health regeneration is held off, so the step from 50 to 60 shows the food's own +10.
		hero.rechargeHealthDelay = 1000;
		hero.curHealth = 50;
		hero.curStamina = 0;
		Use("Broodwich", "Eat");
		Play.Wait(0.5f);
		Assert.Equal(60, hero.curHealth);
		Assert.Equal(hero.maxStamina, hero.curStamina);

		Use("Loose Brick", "Pull it out");
		Play.Wait(0.5f);
		Assert.True(GameObject.Find("Secret Note") != null);

		GameObject crow = GameObject.Find("Crow");
		Use(crow, "Shoo");
		Play.Wait(0.5f);
		Assert.False(crow.GetComponent<Selectable>().enabled);
		Assert.True(Play.Shows("hops"));
		// Once shooed, the crow's Selectable is disabled, so clicking it selects nothing.
		Play.ClickOnObject(crow);
		Assert.True(MyGUI.instance.curSelected == null);

		Use("Magic Staff", "Take");
		Play.Wait(2);
		Use("Altar of Fire", "Hold the staff in the flames");
		Play.Wait(0.5f);
		Assert.Equal(1, Count("magicstaff"));
		Assert.True(hero.hasWeapon2);
		Assert.Equal(2, hero.curWeaponID);

		Use("Scarecrow", "Put my weapons away");
		Play.Wait(0.5f);
		Assert.Equal(0, hero.curWeaponID);

		Use("Zeus's grave", "Pay homage");
		Play.Wait(0.5f);
		Assert.True(Play.Shows("leap"));
		Assert.True(hero.HasPowerup(Powerup.JumpMasterSecret));
		Assert.True(Statistics.instance.secret3);

		// A corpse talk that pauses keeps the hero in it while its message shows.
		Play.Wait(5);
		// The argument string carries a message and pause=true. With pause set, isUsing is still
		// true 2 s later.
		Usage.doUsageRoutine(Usage.factoryInstantiate(Make.Verb("Listen", "corpsetalk", "msg=Hush.`pause=true")), null, null);
		Play.Wait(2);
		Assert.True(Usage.isUsing);
	}

	[Fact]
	public void GraveyardQuestCutawayShowsTheRisingSkeletonToNewMusic() {
		Play.Game();
		Transform hero = Hero.instance.transform;
		hero.position = new Vector3(0, 0, 47);
		Play.Do("axis Vertical 1");
		// The hero starts at z 47 and walks north until the trigger flag is set, for at most 500
		// frames.
		for (int i = 0; i < 500 && State.GetStateFlag("Event_GraveyardQuest_TriggerStart") == 0; i++) Engine.Frame();
		Play.Wait(0.1f);
		AudioSource music = GameObject.Find("Bgm").audio;
		Assert.Equal("graveyard_quests", music.clip.name);
		Assert.True(music.isPlaying);
		Camera cutaway = GameObject.Find("EventCamera_GraveyardQuests").camera;
		Assert.True(cutaway.enabled);
		Assert.True(Camera.main == null);
		Assert.True(Play.Shows("sparkly."));
		float z = hero.position.z;
		Play.Wait(1.5f);
		// While the cutaway runs, the hero does not move even with the axis held, and the main
		// camera is off. The skeleton appears between 1.5 s and 2.5 s. After the cutaway the held
		// axis moves the hero on again.
		Assert.Equal(z, hero.position.z);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Monster"));
		Play.Wait(1);
		GameObject skeleton = GameObject.FindGameObjectsWithTag("Monster").Single();
		Assert.True(Vector3.Distance(skeleton.transform.position, new Vector3(3, 0, 60)) < 0.5f);
		Play.Wait(6);
		Assert.False(cutaway.enabled);
		Assert.True(Camera.main != null);
		Assert.True(hero.position.z > z + 1);
		Play.Do("axis Vertical 0");
	}

	[Fact]
	public void StoryWallHintSparklesAndSparklerFollowTheStory() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.AddPowerup(Powerup.SixthSense1);
		hero.AddPowerup(Powerup.SixthSense2);
		ParticleEmitter sparkles = GameObject.Find("Grave Sparkles").GetComponent<ParticleEmitter>();
		ParticleEmitter sparkler = GameObject.Find("ItemSparkler").GetComponent<ParticleEmitter>();
		// The walk passes the hint region, then stops at the wall.
		Play.Do("axis Vertical 1");
		for (int i = 0; i < 500 && hero.transform.position.z < 4; i++) Engine.Frame();
		Assert.True(Play.Shows("Click"));
		State.SetStateFlag("Event_Phonecall", 1);
		// With the phone-call flag set, the hero placed at z 16 walks but stops between z 18 and
		// 19.9. The call-end flag turns the grave sparkles on. The holy-water flag turns them off
		// and lets the hero pass z 21.
		hero.transform.position = new Vector3(6, 0, 16);
		Play.Wait(2);
		Assert.InRange(hero.transform.position.z, 18, 19.9f);
		Assert.True(Play.Shows("shimmering"));
		Assert.False(sparkles.emit);
		State.SetStateFlag("Event_Phonecall_End", 1);
		Play.Wait(0.1f);
		Assert.True(Play.Shows("holy"));
		Assert.True(sparkles.emit);
		State.SetStateFlag("Recv_HolyWater", 1);
		Play.Wait(1);
		Assert.True(hero.transform.position.z > 21);
		Assert.False(sparkles.emit);
		Play.Do("axis Vertical 0");

		// With the quests on, sparkles show at a hidden object near the hero.
		hero.transform.position = new Vector3(0, 0, 5);
		State.SetStateFlag("QuestsActive", 1);
		// Frames run until the sparkler turns on, for at most 5000. It must sit exactly on the
		// Loose Dirt object.
		for (int i = 0; i < 5000 && !sparkler.emit; i++) Engine.Frame();
		Assert.True(sparkler.emit);
		Assert.Equal(GameObject.Find("Loose Dirt").transform.position, sparkler.transform.position);
	}

	[Fact]
	public void GoingHomeRecordsTheGameAndLoadsTheEnding() {
		Play.Game();
		// The exit door is activated directly, so its verb is usable without the final fight that
		// otherwise opens it.
		GameObject.Find("Event_FinalPortal").GetComponent<Event_FinalPortal>().exitDoor.SetActiveRecursively(true);
		Hero.instance.totalHeroPoints = 7;
		Statistics.instance.FoundSpoon();
		Statistics.instance.FoundSpoon();
		Statistics.instance.FoundSecret2();
		Use("Exit Door", "Go home");
		// Both checks follow the click with no wait. The file holds hero points 7, the three
		// secrets with only the second found, and spoons 2, in the order asserted.
		Assert.True(Statistics.instance.wonGame);
		// Kept beside the program, for the Ending to read.
		Assert.Equal(new string[] { "PreviewHeroPointsEarned 7", "PreviewSecret1 0", "PreviewSecret2 1", "PreviewSecret3 0", "PreviewSpoonsFound 2" },
			System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, "PlayerPrefs.txt")));
		// A short wait later the hero and main camera are gone as the next scene takes over.
		Play.Wait(0.1f);
		Assert.True(GameObject.Find("Hero") == null);
		Assert.True(Camera.main == null);
	}

	/// <summary>Uses a blockade switch and sits through its cutaway; tells whether the cutaway
	/// camera was on.</summary>
	static bool Switch(string name, string verb, string camera) {
		// The button text is the verb followed by the switch name, such as "Pull lever c". The
		// camera is checked 3 s in, and the further 3.5 s lets the cutaway end.
		Use(name, verb + " " + name);
		Play.Wait(3);
		bool cutaway = GameObject.Find(camera).camera.enabled && Camera.main == null;
		Play.Wait(3.5f);
		return cutaway;
	}

	/// <summary>
	/// A barrier counts as standing while an object named after it plus " statue" exists.
	/// </summary>
	static bool Standing(string barrier) { return GameObject.Find(barrier + " statue") != null; }

	[Fact]
	public void StatueBlockade1IsSolvedByTheRightSwitchesOnlyAndItsStatuesGoAway() {
		Play.Game();
		string[] barriers = { "Statue1Barrier3", "Statue1Barrier4", "Statue1Barrier5", "Statue1Barrier6", "Statue1Barrier7" };
		// Trace of the barriers: F T T T F at the start, then T F F T T after c, d and b. die1
		// turns that into F F T T F, not yet solved, and b a second time lowers them all.
		Assert.Equal(new bool[] { false, true, true, true, false }, barriers.Select(Standing).ToArray());
		foreach (string name in new string[] { "c", "d", "b" }) Assert.True(Switch(name, "Pull lever", "EventCamera_StatueBlockade1"));
		Assert.Equal(new bool[] { true, false, false, true, true }, barriers.Select(Standing).ToArray());
		Switch("die1", "Pull lever", "EventCamera_StatueBlockade1");
		Assert.Equal(new bool[] { false, false, true, true, false }, barriers.Select(Standing).ToArray());
		Assert.Equal(0, State.GetStateFlag("StatueRaiseLowerPuzzle1_Done"));
		Switch("b", "Pull lever", "EventCamera_StatueBlockade1");
		Assert.Equal(1, State.GetStateFlag("StatueRaiseLowerPuzzle1_Done"));
		Assert.All(barriers, b => Assert.False(Standing(b)));
		Assert.True(Play.Shows("did"));
		// Six seconds after solving, the barrier objects themselves are gone too.
		Play.Wait(6);
		Assert.All(barriers, b => Assert.True(GameObject.Find(b) == null));
		Assert.True(Play.Shows("away!"));
	}

	[Fact]
	public void StatueBlockade2BooksComeWithTheCallAndFAndHClearThePath() {
		Play.Game();
		// The test starts with 4 hero points and phone4 instead of phone1. The book f appears only
		// after the call has ended with StatueBlockade2Active set.
		Hero.instance.totalHeroPoints = 4;
		Inventory.instance.ReplaceItem("phone1", "phone4");
		Assert.True(GameObject.Find("f") == null);
		Use("Sister Magdeline's grave", "Pay respects");
		// Paying respects leads to phone6 turning up within 1000 frames, and that call is then
		// answered.
		for (int i = 0; i < 1000 && Count("phone6") == 0; i++) Engine.Frame();
		AnswerPhone();
		ReadOn(() => State.GetStateFlag("StatueBlockade2Active") == 1);
		Assert.True(GameObject.Find("f") != null);
		string[] barriers = { "StatueBarrier10", "StatueBarrier13", "StatueBarrier14", "StatueBarrier15", "StatueBarrier18" };
		Assert.True(Switch("f", "Read book", "EventCamera_StatueBlockade2"));
		// Reading f lowers the three middle barriers and leaves the outer two, which h then clears
		// to solve the puzzle.
		Assert.Equal(new bool[] { true, false, false, false, true }, barriers.Select(Standing).ToArray());
		Assert.Equal(0, State.GetStateFlag("StatueRaiseLowerPuzzle2_Done"));
		Switch("h", "Read book", "EventCamera_StatueBlockade2");
		Assert.Equal(1, State.GetStateFlag("StatueRaiseLowerPuzzle2_Done"));
		Assert.All(barriers, b => Assert.False(Standing(b)));
		Play.Wait(6);
		Assert.All(barriers, b => Assert.True(GameObject.Find(b) == null));
		Assert.True(Play.Shows("giving"));
	}

	static void Spell(string word) {
		// Each of the eight statues is set to one letter of the word in turn, with 1.2 s per turn,
		// so the word must be eight letters long.
		for (int i = 0; i < 8; i++) {
			Use("RotatingStatue" + (i + 1), "Set to " + word[i]);
			Play.Wait(1.2f);
		}
		Assert.Equal(word, Usage_RotateStatue.getCurrentStatueWord());
	}

	[Fact]
	public void StatuesSpellingChristopRingThePhoneAndVanquishFulfilsTheQuest() {
		Play.Game();
		Inventory.instance.ReplaceItem("phone1", "phone4");
		Spell("CHRISTOP");
		// Spelling CHRISTOP gives phone6 and the first secret.
		Assert.Equal(1, Count("phone6"));
		Assert.True(Statistics.instance.secret1);
		Use("Chester Felwood's grave", "Listen");
		Spell("VANQUISH");
		// After VANQUISH, the first statue's local forward points along world +z (z above 0.99).
		Assert.True(GameObject.Find("RotatingStatue1").transform.TransformDirection(new Vector3(0, 0, 1)).z > 0.99f);
		Assert.Equal(1, State.GetStateFlag("SpelledDefiance"));
		Assert.True(Play.Shows("\"VANQUISH\"."));
	}

	[Fact]
	public void ChristopherTrapTurnsIntoAFightAndCompletes() {
		Play.Game();
		GameObject grave = GameObject.Find("Christopher's Grave");
		Play.GoTo(grave);
		Assert.True(Play.Shows("graveyard"));
		// Stepping out and back in while the lines show starts no second run.
		Play.GoTo(grave, 20);
		Play.GoTo(grave);
		GameObject christopher = null;
		// The clone is looked for frame by frame, for at most 2000 frames. It is renamed so that a
		// later search for the clone name shows whether a second one was spawned.
		for (int i = 0; i < 2000 && christopher == null; i++) {
			Engine.Frame();
			christopher = GameObject.Find("Christopher(Clone)");
		}
		Assert.True(christopher != null);
		christopher.name = "Christopher";
		Play.Wait(6);
		Assert.Null(GameObject.Find("Christopher(Clone)"));
		Use(grave, "Call to him");
		Play.Wait(0.5f);
		Assert.True(Play.Shows("Susan."));
		AudioSource music = Camera.main.audio;
		// ReadOn waits until the main camera's music starts. By then the clone is gone and three
		// monsters are present, compared as names in sorted order.
		ReadOn(() => music.isPlaying);
		Play.Wait(0.1f);
		Assert.Equal("boss_fight", music.clip.name);
		Assert.True(christopher == null);
		GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
		Assert.Equal(new string[] { "Skeleton Mage(Clone)", "Skeleton(Clone)", "Skeleton(Clone)" }, monsters.Select(m => m.name).OrderBy(n => n).ToArray());
		// Each monster takes 999 damage, and the trap must then reach its complete flag with the
		// music stopped.
		foreach (GameObject m in monsters) m.GetComponent<Monster>().OnDamaged(999, true);
		ReadOn(() => State.GetStateFlag("Event_ChristopherTrap_Complete") == 1);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void FinalPortalFightOpensTheExitDoor() {
		Play.Game();
		// The trap-complete flag is set directly, so laying three red flowers and activating the
		// portal are tested on their own.
		State.SetStateFlag("Event_ChristopherTrap_Complete", 1);
		Inventory.instance.AddItem("flower_red", 3);
		Use("Christopher's Grave", "Lay flowers");
		Play.Wait(0.5f);
		Assert.Equal(0, Count("flower_red"));
		Use("Event_FinalPortal", "Activate");
		ReadOn(() => GameObject.Find("Skeleton Mage(Clone)") != null);
		Play.Wait(0.1f);
		AudioSource music = Camera.main.audio;
		Assert.Equal("boss_fight", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Monster").Count(m => m.name == "Boomer(Clone)"));
		Play.Wait(2);
		// The exit door is absent during the fight and present again once the mage is beaten and
		// the complete flag is set.
		Assert.True(GameObject.Find("Exit Door") == null);
		GameObject.Find("Skeleton Mage(Clone)").GetComponent<Monster>().OnDamaged(999, true);
		ReadOn(() => State.GetStateFlag("Event_FinalPortal_Complete") == 1);
		Assert.False(music.isPlaying);
		Assert.True(GameObject.Find("Exit Door") != null);
	}
}
