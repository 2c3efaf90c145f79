/*
 * Builds each level's scene objects in code and registers the builders with Engine, which runs
 * BuildIntro for level 0 and BuildGame for level 1 when that level loads. BuildGame's order
 * matters. The four monster templates go into static fields first because BuildMonsterSpawns and
 * World.Build read them. The hero is built before the camera that follows it and before the bone
 * copied from its loot profiles, and World.Build runs last. Several helpers hand back templates
 * made with Make.Template rather than scene objects.
 */
using UnityEngine;

/// <summary>
/// The scenes, as the engine's scene files would hold them: level 0 the intro, level 1 the
/// graveyard, level 2 the (empty) ending. The hero starts at the origin facing +z; World places
/// the story along +z, and the objects here stand off to the side (x &lt; -10).
/// </summary>
public static class Levels {
	/// <summary>The monster templates of level 1, one of each attack type; set by BuildGame.</summary>
	public static GameObject meleeMonster, projectileMonster, explodingMonster, spiderbeast;

	public static void Register() {
		Engine.RegisterLevel(0, "Intro", BuildIntro);
		Engine.RegisterLevel(1, "Graveyard", BuildGame);
		// Level 2 is registered with a builder that does nothing, so loading it builds nothing.
		Engine.RegisterLevel(2, "Ending", () => { });
	}

	public static void BuildIntro() {
		// The dead man runs toward +z along his local -y, and dies; layer 8 is the only one the
		// camera keeps once the note is read.
		GameObject deadGuy = Make.Thing("Dead Man", Vector3.zero);
		deadGuy.transform.rotation = Quaternion.Euler(-90, 0, 0);
		deadGuy.layer = 8;
		deadGuy.AddComponent<Renderer>();
		// Only run is set to loop; die keeps the clip's default wrap mode.
		Make.Clips(deadGuy, "run", "die")["run"].wrapMode = WrapMode.Loop;
		deadGuy.AddComponent<AudioSource>();

		// The camera stands 6 units out along +z and looks back at the origin, so the dead man
		// runs toward it; the MainCamera tag is what Unity's Camera.main looks up.
		GameObject cam = Make.Thing("Main Camera", new Vector3(0, 1.5f, 6), null, "MainCamera");
		cam.transform.LookAt(new Vector3(0, 1, 0));
		cam.AddComponent<Camera>();
		cam.AddComponent<GrayscaleEffect>().enabled = false;
		cam.AddComponent<AudioListener>();

		Introduction intro = Make.Thing("Introduction", Vector3.zero).AddComponent<Introduction>();
		intro.deadGuy = deadGuy;
		intro.storyFont = Make.Font("story");
		intro.smallStoryFont = Make.Font("story_small");
		intro.breathing = Make.Sound("breathing");
		intro.dying = Make.Sound("dying");
		intro.logo = new Texture2D(256, 128);
		intro.logo.name = "logo";
	}

	public static void BuildGame() {
		// These templates must exist before BuildMonsterSpawns, which takes spiderbeast, and
		// World.Build, which takes the other three; the spiderbeast shares the tag later given to
		// the spawn manager's monsterTag.
		meleeMonster = MakeMonster("Skeleton", MonsterAttackType.Melee);
		projectileMonster = MakeMonster("Skeleton Mage", MonsterAttackType.Projectile);
		explodingMonster = MakeMonster("Boomer", MonsterAttackType.Explode);
		spiderbeast = MakeMonster("Spiderbeast", MonsterAttackType.Melee, "MonsterInForest");

		// The hero comes first: BuildCamera points the follow camera at it, and the spinning bone
		// below is copied from its first loot profile.
		GameObject hero = BuildHero();
		GameObject fps = Make.Thing("FPS", new Vector3(0, 1, 0));
		fps.AddComponent<GUIText>();
		fps.AddComponent<HUDFPS>();
		BuildCamera(hero, fps);

		GameObject bgm = Make.Thing("Bgm", Vector3.zero);
		AudioSource music = bgm.AddComponent<AudioSource>();
		music.clip = Make.Sound("bgm_night");
		music.loop = true;
		music.Play();
		bgm.AddComponent<Bgm>();

		// Sparkles move to a hidden object near the hero; only the Sixth Sense power-ups give
		// them a chance.
		GameObject sparkler = Make.Thing("ItemSparkler", Vector3.zero);
		sparkler.AddComponent<ParticleEmitter>().emit = false;
		sparkler.AddComponent<ItemSparkler>().chanceOfSparkles = 0;
		// Both hidden spots lie at x = -12, off the west side of the path, and each yields a spoon
		// through its own verb, Dig or Search.
		Hidden("Loose Dirt", new Vector3(-12, 0, 15), "Dig");
		Hidden("Hollow Log", new Vector3(-12, 0, 45), "Search");

		// The pond, off to the west: 10 units across and 5 deep, its water line level with the ground.
		Physics.groundHeight = (x, z) => x > -35 && x < -25 && z > 15 && z < 25 ? -5 : 0;
		// Marks the pond's centre: the groundHeight bounds run x from -35 to -25 and z from 15 to
		// 25, whose midpoints are -30 and 20; the bounds are strict, so a point exactly on an edge
		// such as x = -35 still gets height 0.
		Make.Thing("Waterline", new Vector3(-30, 0, 20));

		BuildMonsterSpawns();

		// Hangs 0.75 above the Pious Grave that World places at (3, 0.75, 15); its deactivating
		// flag, Recv_HolyWater, is the same flag that disables the story wall.
		GameObject toggle = Make.Thing("Grave Sparkles", new Vector3(3, 1.5f, 15), null, "StateFlagHandler");
		toggle.AddComponent<ParticleEmitter>().emit = false;
		ParticleToggle pt = toggle.AddComponent<ParticleToggle>();
		pt.stateFlagToActivate = "Event_Phonecall_End";
		pt.stateFlagToDeactivate = "Recv_HolyWater";

		GameObject husband = Make.Thing("Dead Husband", new Vector3(-15, 0, 40));
		husband.AddComponent<CharacterController>();
		Make.Clips(husband, "die", "idle")["idle"].wrapMode = WrapMode.Loop;
		husband.AddComponent<Tweak_DeadHusband>();
		husband.AddComponent<Tweak_DeadHusbandAnims>();
		// Make.Thing sets the world position after parenting, so the light ends 3 units straight
		// above the husband at (-15, 0, 40).
		GameObject glow = Make.Thing("Husband Light", new Vector3(-15, 3, 40), husband.transform);
		glow.AddComponent<Light>();
		glow.AddComponent<Tweak_DeadHusbandLight>();

		// Entry 0 of lootProfiles is the bone profile, so this places a bone at (-11, 1, 3); its
		// appealing rotation is switched off and Tweak_LootOscillate added instead.
		GameObject bone = (GameObject)Object.Instantiate(hero.GetComponent<Hero>().lootProfiles[0].template, new Vector3(-11, 1, 3), Quaternion.identity);
		bone.name = "Spinning Bone";
		bone.GetComponent<Loot>().rotateAppealingly = false;
		bone.AddComponent<Tweak_LootOscillate>();

		// Writes its picture once, on the first frame, to the program's folder.
		GameObject faceCam = Make.Thing("FaceCam", new Vector3(-12, 1.6f, -4));
		faceCam.AddComponent<Camera>().enabled = false;
		faceCam.AddComponent<Light>().enabled = false;
		FaceCam fc = faceCam.AddComponent<FaceCam>();
		fc.resWidth = 160;
		fc.resHeight = 128;
		fc.trackObject = hero;
		fc.autoTrackObject = true;
		fc.takeShot = true;

		// World.Build runs last because it reads the three monster templates set at the top of
		// this method.
		World.Build(hero.transform);
	}

	static GameObject BuildHero() {
		Transform respawn = Make.Thing("Respawn Spot", Vector3.zero).transform;

		// Layer 8: clicks (MyGUI's raycast) pass through the hero to what lies beyond.
		GameObject hero = Make.Thing("Hero", Vector3.zero, null, "Hero");
		hero.layer = 8;
		hero.AddComponent<CharacterController>();
		Animation anim = Make.Clips(hero, "idle", "walk", "walkback", "run", "sidestep", "jump", "swim",
			"attack", "ouch", "die", "duck_start", "duck_loop", "duck_stop");
		// Six movement clips loop; attack, ouch, die, jump and the three duck clips keep their
		// default wrap mode.
		foreach (string loop in new string[] { "idle", "walk", "walkback", "run", "sidestep", "swim" }) anim[loop].wrapMode = WrapMode.Loop;
		hero.AddComponent<AudioSource>();
		Sounds(hero.AddComponent<SoundPlayer>());
		hero.AddComponent<InputDrive>();
		hero.AddComponent<PowerupGUI>().skin = Skin("powerup");
		hero.AddComponent<PreferencesConfigurator>();
		// Make.Thing sets world positions, so these child offsets equal local ones only because
		// the hero is still at the origin; moving the hero first would change the offsets they end
		// up with.
		Make.Thing("blob shadow projector", Vector3.zero, hero.transform);
		Make.Thing("ProjectileSpawnSpot", new Vector3(0, 0.3f, 0.5f), hero.transform);

		Hero h = hero.AddComponent<Hero>();
		h.respawnSpot = respawn;
		h.hasWeapon3 = true;
		h.sfxUgh = Make.Sound("ugh");
		h.sfxPickupLoot = Make.Sound("pickup_loot");
		h.fireballType = MakeProjectile("Fireball", 1000);

		GameObject splash = Make.Thing("Holy Water Splash", Vector3.zero);
		splash.AddComponent<ParticleEmitter>();
		splash.AddComponent<Grenade>();
		h.splashParticleType = Make.Template(splash);

		// The order is relied on: BuildGame takes lootProfiles[0] as the bone. The two holy water
		// profiles pass 2 and 4 to fillholywater, and the broodwich passes 25 to heal.
		h.lootProfiles = new LootProfile[] {
			LootProfile("bone", "Bone", "A bone. Fuel for fireballs, if you have the knack.", LootAutoPickupReq.MagneticBone, Make.Verb("Pick up", "lootbone")),
			LootProfile("holywater", "Holy Water", "A few drops of holy water.", LootAutoPickupReq.Always, Make.Verb("Take", "fillholywater", "2")),
			LootProfile("holywater2", "Holy Water", "A good splash of holy water.", LootAutoPickupReq.Always, Make.Verb("Take", "fillholywater", "4")),
			LootProfile("broodwich", "Broodwich", "A sandwich from hell. Still warm.", LootAutoPickupReq.Always, Make.Verb("Eat", "heal", "25")),
		};
		return hero;
	}

	static void BuildCamera(GameObject hero, GameObject fps) {
		// The follow camera starts 3 units behind and 2 above the hero's start; FrontierCamera,
		// added at the end of this method, is given the hero as its target.
		GameObject cam = Make.Thing("Main Camera", new Vector3(0, 2, -3), null, "MainCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.AddComponent<AudioSource>();

		EHtml_Config html = cam.AddComponent<EHtml_Config>();
		html.imageLookup = new EHtml_ImageLookup();
		html.imageLookup.images = new EHtml_ImageLookupInfo[0];
		html.fontLookup = new EHtml_FontLookup();
		html.fontLookup.fonts = new EHtml_FontLookupInfo[] { FontInfo("default"), FontInfo("itemdesc") };

		MyGUI gui = cam.AddComponent<MyGUI>();
		gui.skin = Skin("hud");
		// Each Style call copies a stock style of the hud skin under a custom name, so the copies
		// can later differ from box, label or button.
		Style(gui.skin, gui.skin.box, "selected_distant_title");
		Style(gui.skin, gui.skin.label, "selected_distant_body");
		Style(gui.skin, gui.skin.box, "niceBox");
		Style(gui.skin, gui.skin.button, "niceButton");
		Style(gui.skin, gui.skin.button, "downbtn");
		Style(gui.skin, gui.skin.button, "upbtn");
		gui.healthMeter = new Texture2D(8, 8);
		gui.healthMeter.name = "meter_health";
		gui.staminaMeter = new Texture2D(8, 8);
		gui.staminaMeter.name = "meter_stamina";
		// Each name becomes a blank 32 by 32 icon; names such as Item_Phone match the iconName of
		// the item templates below, and boyfriend is the image the locket description embeds.
		string[] icons = { "hero", "boyfriend", "skeletonmage", "corpse", "Weapon_Holywater", "Weapon_Fireball", "GUI_Powerup",
			"Item_Phone", "Item_PhoneRinging", "Item_Bone", "Item_BottleEmpty", "Item_BottleFull", "Item_Staff",
			"Item_FlowerRed", "Item_FlowerPink", "Item_FlowerPurple", "Item_Spoon", "Item_Candle", "Item_Locket",
			"Item_PrayerCard" };
		gui.icons = new IconList[icons.Length];
		for (int i = 0; i < icons.Length; i++) {
			gui.icons[i] = new IconList();
			gui.icons[i].iconName = icons[i];
			gui.icons[i].icon = Make.Image(icons[i]);
		}

		Inventory inv = cam.AddComponent<Inventory>();
		// Its own skin keeps the item rows 33 px and the page arrows within their 16 px strip.
		inv.skin = Skin("inventory");
		inv.skin.button.padding = new RectOffset(2, 2, 0, 1);
		// In this skin the page-arrow styles are copied from an empty GUIStyle, not from button as
		// in the hud skin; the hud skin's custom styles stay reachable through extraStyles.
		Style(inv.skin, new GUIStyle(), "downbtn");
		Style(inv.skin, new GUIStyle(), "upbtn");
		inv.extraStyles = gui.skin;
		inv.downArrow = new Texture("arrow_down", 16, 16);
		inv.upArrow = new Texture("arrow_up", 16, 16);
		// Both Answer verbs have an empty usage name and act only through setFlag; their different
		// flags tell the first ringing, phone2, from the second, phone6.
		UsageInfo answer = Make.Verb("Answer", ""), answer6 = Make.Verb("Answer", "");
		answer.setFlag = "AnsweredPhone";
		answer6.setFlag = "AnswerPhone6";
		// Item ids here are what take verbs and requireItemID checks elsewhere name, such as
		// spoon, bone and magicstaff0; bone, the three flowers and spoon stack to 99, every other
		// item to 1.
		inv.itemTemplates = new ItemTemplate[] {
			Item("phone1", "Cell Phone", "My cell phone. No bars out here, of course.", "Item_Phone", null),
			Item("phone2", "Cell Phone", "It's <color=ff0000>ringing</color>! But there's no reception here...", "Item_PhoneRinging", answer),
			Item("phone3", "Cell Phone", "On a call.", "Item_Phone", null),
			Item("phone4", "Cell Phone", "The call dropped. Still no bars.", "Item_Phone", null),
			Item("phone5", "Cell Phone", "No bars. Yet it keeps ringing.", "Item_Phone", null),
			Item("phone6", "Cell Phone", "It's <color=ff0000>ringing</color> again!", "Item_PhoneRinging", answer6),
			Item("phone7", "Cell Phone", "On a call.", "Item_Phone", null),
			Item("bone", "Bone", "Bones feed the fireballs. Without them, it's my own health.", "Item_Bone", null, 99),
			Item("bottle_empty", "Empty Bottle", "An empty bottle. It could hold something.", "Item_BottleEmpty", null),
			Item("bottle_full", "Holy Water", "Holy water: %CUR_POTIONS% of %MAX_POTIONS% doses.", "Item_BottleFull", Make.Verb("Ready", "setweapon", "1")),
			Item("magicstaff0", "Old Staff", "A gnarled staff. It hums faintly.", "Item_Staff", Make.Verb("Wave", "grantweapon2")),
			Item("magicstaff", "Magic Staff", "It shoots fireballs.", "Item_Staff", Make.Verb("Ready", "setweapon", "2")),
			Item("flower_red", "Red Flower", "A red flower.", "Item_FlowerRed", null, 99),
			Item("flower_pink", "Pink Flower", "A pink flower.", "Item_FlowerPink", null, 99),
			Item("flower_purple", "Purple Flower", "A purple flower.", "Item_FlowerPurple", null, 99),
			Item("spoon", "Spoon", "A <u>spoon</u>. Who buries a spoon?", "Item_Spoon", null, 99),
			Item("candle", "Candle Stub", "A church candle, <s>good for hours</s> good for minutes.", "Item_Candle", null),
			Item("locket", "Locket", "A silver locket. Inside, a tiny portrait <img=boyfriend> of a smiling man.", "Item_Locket", null),
			Item("prayercard", "Prayer Card", "A prayer card, its words worn away but the last.\n<align=right>Amen.", "Item_PrayerCard", null),
		};

		cam.AddComponent<CameraEffect>();
		cam.AddComponent<ColorCorrectionCurves>().enabled = false;
		cam.AddComponent<GrayscaleEffect>().enabled = false;
		PauseMenu pause = cam.AddComponent<PauseMenu>();
		pause.skin = Skin("pause");
		pause.FPS = fps;
		cam.AddComponent<FrontierCamera>().target = hero.transform;
	}

	// Spots by the west side of the path (the first off to the west, before the walls begin), so
	// the monsters come over to it; the manager waits for the quests to start (or for a full inventory).
	static void BuildMonsterSpawns() {
		GameObject manager = Make.Thing("MonsterSpawnManager", new Vector3(-20, 0, 0), null, "StateFlagHandler");
		MonsterSpawnManager msm = manager.AddComponent<MonsterSpawnManager>();
		// The forest's own monsters, which Try Again clears; the events' keep the tag "Monster".
		msm.monsterTag = "MonsterInForest";
		// A skeleton of its own, not meleeMonster, because it needs the forest tag rather than the
		// default Monster tag.
		msm.monsterTemplate = MakeMonster("Skeleton", MonsterAttackType.Melee, msm.monsterTag);
		msm.advancedMonsterTemplate = spiderbeast;
		msm.waitForFlagBeforeSpawning = "QuestsActive";
		for (int i = 0; i < 4; i++) {
			// Spot 1 stands farther west at (-20, 0, 15); spots 2 to 4 stand at x = -6 with z 35,
			// 55 and 75, 20 units apart, all turned 90 degrees about y to face +x, toward the
			// path.
			GameObject spot = Make.Thing("MonsterSpawnSpot" + (i + 1), new Vector3(i == 0 ? -20 : -6, 0, 15 + 20 * i), null, "MonsterSpawnSpot");
			spot.transform.rotation = Quaternion.Euler(0, 90, 0);
		}
	}

	static GameObject MakeMonster(string name, MonsterAttackType attackType, string tag = "Monster") {
		GameObject go = Make.Thing(name, Vector3.zero, null, tag);
		go.AddComponent<CharacterController>();
		Animation anim = Make.Clips(go, "crawl", "crawl_standup", "idle", "walk", "attack", "attack2", "enraged",
			"die", "die2", "dead_standup");
		foreach (string loop in new string[] { "crawl", "idle", "walk" }) anim[loop].wrapMode = WrapMode.Loop;
		go.AddComponent<AudioSource>();
		Sounds(go.AddComponent<SoundPlayer>());
		Make.Thing("Avatar", Vector3.zero, go.transform);
		Selectable sel = go.AddComponent<Selectable>();
		sel.entityName = name;
		sel.entityDesc = "It wants to hurt me.";

		Monster m = go.AddComponent<Monster>();
		m.attackType = attackType;
		m.waypoints = new GameObject[0];
		m.lootOverrides = new LootOverride[0];
		// Only projectile monsters get a range, a 750-speed bolt and a spawn point whose offset is
		// local only because the monster is built at the origin; exploding ones get an explode
		// clip, 20 damage and an explosion template.
		if (attackType == MonsterAttackType.Projectile) {
			m.attackRange = 15;
			m.projectilePrefab = MakeProjectile("Mage Bolt", 750);
			Make.Thing("ProjectileSpawnSpot", new Vector3(0, 0.5f, 0.5f), go.transform);
		} else if (attackType == MonsterAttackType.Explode) {
			anim.AddClip(new AnimationClip("explode", 1), "explode");
			m.attackDamage = 20;
			GameObject blast = Make.Thing("Explosion", Vector3.zero);
			blast.AddComponent<ParticleEmitter>();
			m.explosionPrefab = Make.Template(blast);
		}
		// Chosen by name, so only the call passing Spiderbeast gets the looping run clip, a 3
		// second initial run and its tweak.
		if (name == "Spiderbeast") {
			anim.AddClip(new AnimationClip("run", 1), "run");
			anim["run"].wrapMode = WrapMode.Loop;
			m.initialRunDuration = 3;
			go.AddComponent<Tweak_Spiderbeast>();
		}
		return Make.Template(go);
	}

	// Layer 12: projectiles pass through each other (Projectile.HitThem).
	static GameObject MakeProjectile(string name, float speed) {
		GameObject go = Make.Thing(name, Vector3.zero);
		go.layer = 12;
		go.AddComponent<SphereCollider>().radius = 0.3f;
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<Projectile>().ProjectileSpeed = speed;
		GameObject flame = Make.Thing("Flame", Vector3.zero, go.transform);
		flame.AddComponent<ParticleEmitter>();
		Make.Thing("Lightsource", Vector3.zero, flame.transform).AddComponent<Light>();
		return Make.Template(go);
	}

	static LootProfile LootProfile(string name, string title, string desc, LootAutoPickupReq auto, UsageInfo verb) {
		GameObject go = Make.Thing(title, Vector3.zero);
		Loot loot = go.AddComponent<Loot>();
		SphereCollider pickup = go.AddComponent<SphereCollider>();
		// The trigger radius is read from Loot just after it is added, so it takes Loot's initial
		// pickupRadius; a later change to that field does not resize the sphere.
		pickup.radius = loot.pickupRadius;
		pickup.isTrigger = true;
		loot.entityName = title;
		loot.entityDesc = desc;
		loot.autoPickupReq = auto;
		loot.rotateAppealingly = true;
		// The verb passed in is changed in place: it plays the pickup sound and destroys the loot
		// after use.
		verb.doSfx = UsageSfx.PickupLoot;
		verb.destroyObjectAfterUse = true;
		loot.usageInfo = new UsageInfo[] { verb };
		LootProfile p = new LootProfile();
		p.name = name;
		p.template = Make.Template(go);
		return p;
	}

	// A thing the item sparkler can point out; looking into it finds a spoon.
	static void Hidden(string name, Vector3 where, string verb) {
		GameObject go = Make.Thing(name, where, null, "HiddenObject");
		// A 1 by 0.5 by 1 box centred 0.25 up, so it spans height 0 to 0.5 and sits on the ground.
		Make.Box(go, new Vector3(1, 0.5f, 1)).center = new Vector3(0, 0.25f, 0);
		Selectable sel = go.AddComponent<Selectable>();
		sel.entityName = name;
		sel.entityDesc = "Something glints in there.";
		// The take verb gives the spoon item, whose template in BuildCamera stacks to 99, then
		// destroys the hidden object.
		UsageInfo take = Make.Verb(verb, "take", "spoon");
		take.messageAfterUsage = "A spoon? Who buries a spoon?";
		take.destroyObjectAfterUse = true;
		sel.usageInfo = new UsageInfo[] { take };
	}

	static ItemTemplate Item(string id, string name, string desc, string icon, UsageInfo verb, int maxStack = 1) {
		ItemTemplate item = new ItemTemplate();
		item.id = id;
		item.name = name;
		item.desc = desc;
		item.iconName = icon;
		// A null verb is replaced by an empty one, so usageInfo is never null.
		item.usageInfo = verb ?? Make.Verb("", "");
		item.maxStackSize = maxStack;
		return item;
	}

	static EHtml_FontLookupInfo FontInfo(string name) {
		EHtml_FontLookupInfo f = new EHtml_FontLookupInfo();
		f.name = name;
		f.font = Make.Font(name);
		return f;
	}

	static void Sounds(SoundPlayer sp) {
		sp.appear = Make.Sound("appear");
		sp.attack1 = Make.Sound("attack1");
		sp.attack2 = Make.Sound("attack2");
		sp.die = Make.Sound("die");
		sp.impact = Make.Sound("impact");
		sp.levelUp = Make.Sound("level_up");
		sp.outOfAmmo = Make.Sound("out_of_ammo");
		sp.splashGrenade = Make.Sound("splash");
		sp.waterMove = Make.Sound("water_move");
		sp.wounded = Make.Sound("wounded");
	}

	static GUISkin Skin(string name) {
		GUISkin skin = new GUISkin();
		skin.name = name;
		return skin;
	}

	// A named style of a skin (MyGUI and Inventory look them up), copied from a plain one.
	static void Style(GUISkin skin, GUIStyle like, string name) {
		GUIStyle s = new GUIStyle(like);
		s.name = name;
		skin.customStyles.Add(s);
	}
}
