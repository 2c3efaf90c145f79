using UnityEngine;

/// <summary>
/// The things of level 1 along the path ahead of the hero's start (+z): a verb of every kind, the
/// graves, the phone call, the story wall, the graveyard quests, both statue blockades, the
/// rotating statues, Christopher's trap and the final portal. Things stand at x = -3 and x = 3;
/// triggers lie on layer 2, so the mouse ray passes through them.
/// </summary>
public static class World {
	const int ignoreRaycast = 2;

	public static void Build(Transform hero) {
		Trigger("HintRegion", new Vector3(0, 1, 4), new Vector3(10, 2, 3)).AddComponent<HintRegion>().hintText = "Click on things to look at them, and walk up close to use them.";

		// The first things, the phone call and holy water.
		Thing("Water Pump", "An old hand pump over a mossy trough.", new Vector3(3, 1, 8), new Vector3(1, 2, 1),
			Make.Verb("Take a sip", "sip"));
		UsageInfo respects = Once("Pay respects", "gravegift", "msg=Rest easy, sister. Mind the road up there.", "Gift_Magdeline");
		respects.doAnimation = UsageEnum.PayRespects;
		Grave(2, new Vector3(-3, 0.75f, 8), respects);

		Trigger("EventRegion_Phonecall", new Vector3(0, 1, 12), new Vector3(12, 2, 2)).AddComponent<Event_Phonecall>().phoneSfx = Make.Sound("phone_ring");

		Thing("Pious Grave", "A well kept grave with a stone angel. There is a jug in its hands.", new Vector3(3, 0.75f, 15), new Vector3(1, 1.5f, 2),
			Once("Take the jug", "corpsetalk", "msg=Take it, child, and fill it at the font.`give=bottle_empty", "Recv_Jug"));
		UsageInfo fill = Make.Verb("Fill the jug", "fillholywater");
		fill.requireFlag = "Recv_Jug";
		Thing("Holy Water Font", "A stone basin of holy water.", new Vector3(-3, 0.5f, 15), new Vector3(1, 1, 1), fill);

		// Blocks the way until the hero has holy water.
		GameObject wall = Make.Thing("Demonic Barrier", new Vector3(0, 1.5f, 20), null, "StateFlagHandler");
		// Layer 9: a wall the follow camera pulls in at.
		wall.layer = 9;
		Make.Box(wall, new Vector3(16, 3, 0.5f));
		wall.AddComponent<Renderer>();
		StoryWall story = wall.AddComponent<StoryWall>();
		story.stateFlagToDisableWall = "Recv_HolyWater";
		story.defaultMessage = "A shimmering wall of demonic energy blocks the way.";
		StoryWallRule rule = new StoryWallRule();
		rule.stateFlag = "Event_Phonecall_End";
		rule.message = "Christopher said I need holy power to get through this. The pious grave had a jug...";
		story.messages = new StoryWallRule[] { rule };
		// Plain walls close the path from the story wall to the exit door, so nothing is walked around.
		Wall("West Wall", new Vector3(-8, 1.5f, 96), new Vector3(1, 3, 152));
		Wall("East Wall", new Vector3(8, 1.5f, 96), new Vector3(1, 3, 152));
		Wall("North Wall", new Vector3(0, 1.5f, 172), new Vector3(17, 3, 1));

		// A verb of every other kind.
		Flower("flower_red", "Red Flower", new Vector3(3, 0.25f, 24));
		Flower("flower_pink", "Pink Flower", new Vector3(-3, 0.25f, 24));
		Thing("Spoon", "A silver spoon, half buried.", new Vector3(3, 0.25f, 28), new Vector3(0.5f, 0.5f, 0.5f),
			Destroyed(Make.Verb("Take", "take", "spoon")));
		Thing("Broodwich", "A sandwich left on a grave. It still looks fresh, somehow.", new Vector3(-3, 0.25f, 28), new Vector3(0.5f, 0.5f, 0.5f),
			Destroyed(Make.Verb("Eat", "heal", "h=10`s=20")));
		GameObject brick = Thing("Loose Brick", "One brick of this crypt wall sticks out.", new Vector3(3, 0.5f, 32), new Vector3(1, 1, 1),
			Make.Verb("Pull it out", "activatechild", "Secret Note"));
		GameObject note = Thing("Secret Note", "A folded note, tucked behind the brick.", new Vector3(2, 0.25f, 31), new Vector3(0.5f, 0.5f, 0.5f),
			Once("Read", "corpsetalk", "msg=If you are reading this, the caretaker hid the good whiskey in the crypt.`icon=hero", "FoundSecretNote1"));
		note.transform.parent = brick.transform;
		note.active = false;
		Thing("Old Bone", "A femur. Whose, it doesn't say.", new Vector3(-3, 0.25f, 32), new Vector3(0.5f, 0.5f, 0.5f),
			Destroyed(Make.Verb("Take", "lootbone")));
		UsageInfo shoo = Make.Verb("Shoo", "stopbeingselectable");
		shoo.messageAfterUsage = "The crow hops aside, and keeps staring at me.";
		Thing("Crow", "A crow, watching you closely.", new Vector3(3, 0.5f, 36), new Vector3(0.5f, 1, 0.5f), shoo);
		Thing("Scarecrow", "A scarecrow with empty hands.", new Vector3(-3, 1, 36), new Vector3(1, 2, 1),
			Make.Verb("Put my weapons away", "setweapon", "0"));
		UsageInfo takeStaff = Destroyed(Make.Verb("Take", "take", "magicstaff0"));
		takeStaff.doAnimation = UsageEnum.Pickup;
		Thing("Magic Staff", "A gnarled staff. It is cold to the touch.", new Vector3(3, 0.5f, 40), new Vector3(0.5f, 1, 0.5f), takeStaff);
		UsageInfo charge = Make.Verb("Hold the staff in the flames", "grantweapon2");
		charge.requireItemID = "magicstaff0";
		Thing("Altar of Fire", "An altar with a fire that does not burn down.", new Vector3(-3, 0.5f, 40), new Vector3(1, 1, 1), charge);
		Flower("flower_purple", "Purple Flower", new Vector3(3, 0.25f, 44));
		// Three more kinds of item, so the inventory fills more than a page.
		Thing("Candle Stub", "A candle stub on a grave, long gone out.", new Vector3(-3, 0.25f, 44), new Vector3(0.5f, 0.5f, 0.5f),
			Destroyed(Make.Verb("Take", "take", "candle")));
		Thing("Locket", "A locket on a broken chain, glinting in the grass.", new Vector3(3, 0.25f, 48), new Vector3(0.5f, 0.5f, 0.5f),
			Destroyed(Make.Verb("Take", "take", "locket")));
		Thing("Prayer Card", "A prayer card, tucked into a wreath.", new Vector3(-3, 0.25f, 48), new Vector3(0.5f, 0.5f, 0.5f),
			Destroyed(Make.Verb("Take", "take", "prayercard")));

		// The graveyard quests: a cutaway on entering, then graves that want something.
		GameObject quests = Trigger("EventRegion_GraveyardQuests", new Vector3(0, 1, 52), new Vector3(14, 2, 4));
		Event_GraveyardQuests cutaway = quests.AddComponent<Event_GraveyardQuests>();
		cutaway.eventCamera = EventCamera("EventCamera_GraveyardQuests", new Vector3(0, 5, 46), new Vector3(0, 0, 60));
		cutaway.monsterSpawnSpot = Make.Thing("MonsterSpawnSpot_GraveyardQuests", new Vector3(3, 0, 60)).transform;
		cutaway.monsterTemplate = Levels.meleeMonster;
		cutaway.bgm = Make.Sound("graveyard_quests");
		Thing("Sparkly Grave", "That grave is sparkly. That's not a stock tombstone feature...", new Vector3(-3, 0.75f, 58), new Vector3(1, 1.5f, 2),
			Once("Dig in the sparkles", "gravegift", "msg=A note in the dirt: the restless dead here need your help.`icon=hero", "QuestsActive"));
		UsageInfo spoon = Once("Give him the spoon", "gravegift", "msg=Finally, I can eat my soup in peace!", "Gift_Ned");
		spoon.requireItemID = "spoon";
		spoon.destroyItemCount = 1;
		Grave(1, new Vector3(3, 0.75f, 58), spoon);
		UsageInfo bone = Once("Give him a bone", "gravegift", "msg=Mmm, marrow. Thank you kindly.", "Gift_Jimmy");
		bone.requireItemID = "bone";
		bone.destroyItemCount = 1;
		Grave(0, new Vector3(-3, 0.75f, 64), bone);
		Grave(8, new Vector3(3, 0.75f, 64), Once("Pay homage", "gravegift", "msg=Finally, a believer! Take my gift: leap like a god.`jumpmaster=yes", "Gift_Zeus"));
		UsageInfo tell = Make.Verb("Tell him about the statues", "gravegift", "msg=VANQUISH! Good, now I can rest.");
		tell.requireFlag = "SpelledDefiance,!Defiance_Done";
		tell.setFlag = "Defiance_Done";
		Grave(9, new Vector3(-3, 0.75f, 70),
			Once("Listen", "corpsetalk", "msg=The statues by the crypt spell out whatever Destriel likes. Make them spell VANQUISH, and I'll rest easy.", "GetQuest_Defiance"),
			tell);

		// Statue blockade 1: switches a to die1 toggle barriers 3 to 7, rows across the path one
		// behind another; c, d and die1 lower them all.
		GameObject blockade1 = Make.Thing("Event_StatueBlockade1", new Vector3(0, 0, 84));
		blockade1.AddComponent<AudioSource>().clip = Make.Sound("statues_move");
		blockade1.AddComponent<Event_StatueBlockade1>().eventCamera = EventCamera("EventCamera_StatueBlockade1", new Vector3(0, 6, 78), new Vector3(0, 1, 90));
		string[] switches1 = { "a", "b", "c", "d", "die1" };
		for (int i = 0; i < 5; i++) {
			Switch(switches1[i], "Lever", "A lever set in a stone post. Statues stand beyond it.", "Pull lever", "switch", new Vector3(-6 + 3 * i, 0.5f, 80));
		}
		Barrier("Statue1Barrier3", new Vector3(0, 0, 86), true, "c", "die1");
		Barrier("Statue1Barrier4", new Vector3(0, 0, 88), false, "a", "c");
		Barrier("Statue1Barrier5", new Vector3(0, 0, 90), false, "a", "b", "die1");
		Barrier("Statue1Barrier6", new Vector3(0, 0, 92), false, "b", "d");
		Barrier("Statue1Barrier7", new Vector3(0, 0, 94), true, "d", "die1");

		// The word puzzle: letters 0 to 3 face +x, -z, -x and +z; the statues start on SPECTRAL.
		Transform statues = Make.Thing("RotatingStatues", new Vector3(0, 0, 100)).transform;
		string start = "SPECTRAL", christop = "CHRISTOP", filler = "GRAVEYRD", vanquish = "VANQUISH";
		for (int i = 0; i < 8; i++) {
			GameObject statue = Make.Thing("RotatingStatue" + (i + 1), new Vector3(-7 + 2 * i, 1, 100), statues);
			// Half a unit wide, so the hero (one unit) passes between them.
			Make.Box(statue, new Vector3(0.5f, 2, 0.5f));
			statue.AddComponent<Renderer>();
			statue.AddComponent<AudioSource>().clip = Make.Sound("statue_turn");
			RotatingStatue r = statue.AddComponent<RotatingStatue>();
			r.entityName = "Statue " + (i + 1);
			r.entityDesc = "A statue on a turntable, pointing at the letter %DIR%.";
			Distances(r);
			r.directionLetters = "" + start[i] + christop[i] + filler[i] + vanquish[i];
			r.curDirectionLetter = "" + start[i];
		}

		// Statue blockade 2: the bookstands appear with StatueBlockade2Active; f and h lower all.
		GameObject blockade2 = Make.Thing("Event_StatueBlockade2", new Vector3(0, 0, 114), null, "StateFlagHandler");
		blockade2.AddComponent<AudioSource>().clip = Make.Sound("statues_move");
		blockade2.AddComponent<Event_StatueBlockade2>().eventCamera = EventCamera("EventCamera_StatueBlockade2", new Vector3(0, 6, 108), new Vector3(0, 1, 120));
		string[] switches2 = { "e", "f", "g", "h", "die2" };
		for (int i = 0; i < 5; i++) {
			GameObject stand = Make.Thing("Bookstand", new Vector3(-6 + 3 * i, 0, 112), blockade2.transform);
			Switch(switches2[i], "Binding Book", "A binding book on a stand. Reading it aloud moves the statues.", "Read book", "switch2", new Vector3(-6 + 3 * i, 0.75f, 112)).transform.parent = stand.transform;
			stand.SetActiveRecursively(false);
		}
		Barrier("StatueBarrier10", new Vector3(0, 0, 116), false, "e", "h");
		Barrier("StatueBarrier13", new Vector3(0, 0, 118), false, "e", "f");
		Barrier("StatueBarrier14", new Vector3(0, 0, 120), false, "f", "die2");
		Barrier("StatueBarrier15", new Vector3(0, 0, 122), true, "g", "die2");
		Barrier("StatueBarrier18", new Vector3(0, 0, 124), false, "g", "h", "die2");

		// Christopher's trap: calling at his grave starts the dialogue, the fight, then the flowers.
		Transform trapArea = Make.Thing("ChristopherTrap", new Vector3(0, 0, 135)).transform;
		GameObject trapRegion = Trigger("EventRegion_ChristopherTrap", new Vector3(0, 1, 135), new Vector3(16, 2, 10));
		trapRegion.tag = "StateFlagHandler";
		trapRegion.transform.parent = trapArea;
		Event_ChristopherTrap trap = trapRegion.AddComponent<Event_ChristopherTrap>();
		trap.christopherSpawnSpot = Make.Thing("ChristopherSpawnSpot", new Vector3(0, 0, 142), trapArea).transform;
		GameObject christopher = Make.Thing("Christopher", Vector3.zero);
		christopher.AddComponent<Renderer>();
		christopher.AddComponent<BecomeAMonster>().monsterForm = Levels.projectileMonster;
		trap.christopherTemplate = Make.Template(christopher);
		trap.lackeyTemplate = Levels.meleeMonster;
		trap.bgm = Make.Sound("boss_fight");
		Make.Thing("LackeySpawnSpot", new Vector3(-6, 0, 140), trapArea);
		Make.Thing("LackeySpawnSpot", new Vector3(6, 0, 140), trapArea);
		UsageInfo flowers = Make.Verb("Lay flowers", "gravegift", "msg=I brought you flowers, Christopher.`icon=hero");
		flowers.requiredMinNumberOfFlowers = 3;
		flowers.requiredMaxNumberOfFlowers = 99;
		flowers.destroyItemCount = 3;
		flowers.requireFlag = "Event_ChristopherTrap_Complete,!Event_ChristopherFlowers_Complete";
		flowers.setFlag = "Event_ChristopherFlowers_Complete";
		Thing("Christopher's Grave", "Christopher. Beloved husband.", new Vector3(0, 0.75f, 138), new Vector3(2, 1.5f, 1),
			Once("Call to him", "", "", "ChristopherTrap"), flowers);

		// The final portal: activating it brings bodyguards, Boomers that blow themselves up; the exit
		// door opens when the boss falls.
		Transform portalArea = Make.Thing("FinalPortal", new Vector3(0, 0, 155)).transform;
		UsageInfo activate = Make.Verb("Activate", "");
		activate.requireFlag = "Event_ChristopherFlowers_Complete,!Event_FinalPortal";
		activate.setFlag = "Event_FinalPortal";
		GameObject portal = Thing("Portal Doodad", "A ring of stones humming with power.", new Vector3(0, 1, 155), new Vector3(2, 2, 1), activate);
		portal.name = "Event_FinalPortal";
		portal.tag = "StateFlagHandler";
		portal.transform.parent = portalArea;
		Event_FinalPortal fight = portal.AddComponent<Event_FinalPortal>();
		fight.lackeyTemplate = Levels.explodingMonster;
		fight.bossTemplate = Levels.projectileMonster;
		fight.bgm = Make.Sound("boss_fight");
		Make.Thing("LackeySpawnSpot", new Vector3(-6, 0, 160), portalArea);
		Make.Thing("LackeySpawnSpot", new Vector3(6, 0, 160), portalArea);
		Make.Thing("BossSpawnSpot", new Vector3(0, 0, 165), portalArea);
		fight.exitDoor = Thing("Exit Door", "The way out of this graveyard. Finally.", new Vector3(0, 1.5f, 170), new Vector3(2, 3, 0.5f),
			Make.Verb("Go home", "endgame"));
		fight.exitDoor.transform.parent = portalArea;
		fight.exitDoor.SetActiveRecursively(false);
	}

	/// <summary>A selectable thing with a box collider and a renderer to glow.</summary>
	static GameObject Thing(string name, string desc, Vector3 position, Vector3 size, params UsageInfo[] verbs) {
		GameObject go = Make.Thing(name, position);
		Make.Box(go, size);
		go.AddComponent<Renderer>();
		Selectable s = go.AddComponent<Selectable>();
		s.entityName = name;
		s.entityDesc = desc;
		s.usageInfo = verbs;
		Distances(s);
		return go;
	}

	static void Distances(Selectable s) {
		s.detectionDistance = 25;
		s.examineDistance = 12;
		s.useDistance = 5;
	}

	/// <summary>A gravestone whose name and epitaph come from Epitaphs.</summary>
	static GameObject Grave(int epitaphID, Vector3 position, params UsageInfo[] verbs) {
		GameObject go = Thing(Epitaphs.names[epitaphID] + "'s grave", "", position, new Vector3(1, 1.5f, 0.5f), verbs);
		go.AddComponent<GravestonePopup>().epitaphID = epitaphID;
		return go;
	}

	static void Flower(string itemID, string name, Vector3 position) {
		UsageInfo pick = Destroyed(Make.Verb("Pick", "take", itemID));
		pick.doAnimation = UsageEnum.Pickup;
		Thing(name, "A flower growing between the graves.", position, new Vector3(0.5f, 0.5f, 0.5f), pick);
	}

	/// <summary>A verb shown until it has been used once: it sets the flag it requires unset.</summary>
	static UsageInfo Once(string displayVerb, string usageName, string usageParams, string flag) {
		UsageInfo u = Make.Verb(displayVerb, usageName, usageParams);
		u.setFlag = flag;
		u.requireFlag = "!" + flag;
		return u;
	}

	static UsageInfo Destroyed(UsageInfo u) {
		u.destroyObjectAfterUse = true;
		return u;
	}

	/// <summary>A plain wall on layer 9, which the follow camera pulls in at.</summary>
	static void Wall(string name, Vector3 position, Vector3 size) {
		GameObject go = Make.Thing(name, position);
		go.layer = 9;
		Make.Box(go, size);
		go.AddComponent<Renderer>();
	}

	static GameObject Trigger(string name, Vector3 position, Vector3 size) {
		GameObject go = Make.Thing(name, position);
		go.layer = ignoreRaycast;
		Make.Box(go, size, true);
		return go;
	}

	/// <summary>A cutaway camera, off until its event switches to it.</summary>
	static GameObject EventCamera(string name, Vector3 position, Vector3 lookAt) {
		GameObject go = Make.Thing(name, position);
		go.transform.LookAt(lookAt);
		go.AddComponent<Camera>().enabled = false;
		go.AddComponent<AudioListener>().enabled = false;
		return go;
	}

	static GameObject Switch(string name, string title, string desc, string verb, string usageName, Vector3 position) {
		GameObject go = Thing(name, desc, position, new Vector3(0.5f, 1.5f, 0.5f), Make.Verb(verb + " " + name, usageName, name));
		go.GetComponent<Selectable>().entityName = title + " " + name;
		return go;
	}

	/// <summary>A barrier statue: its child is the solid statue across the path, gone while it is lowered.</summary>
	static void Barrier(string name, Vector3 position, bool startsLowered, params string[] switchNames) {
		GameObject go = Make.Thing(name, position, null, "StateFlagHandler");
		StatueBarrier b = go.AddComponent<StatueBarrier>();
		b.switchNames = switchNames;
		b.startsLowered = startsLowered;
		GameObject statue = Make.Thing(name + " statue", position + new Vector3(0, 1.5f, 0), go.transform);
		Make.Box(statue, new Vector3(15, 3, 1));
		statue.AddComponent<Renderer>();
	}
}
