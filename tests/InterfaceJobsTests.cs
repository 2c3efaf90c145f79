/*
 * Drives level 1 of the game as a player would, through the Play helpers, and checks the interface
 * by reading GUI.lastScreen, the records drawn on the last frame. Each test begins with Play.Game,
 * which resets the global state and the input and reloads the level. The private helpers find a
 * record by its image or label text, click the record's centre, and then step the engine one frame
 * so the result is drawn. WaitFor steps frames until a condition holds or a time budget runs out.
 * The tests then compare record kinds, rects and texts, engine settings and the hero's state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The interface jobs played in the example's level 1: HTML boxes, selecting things, the inventory,
/// power-ups, the pause menu, the FPS counter, the site lock, FaceCam and the scene touches.
/// </summary>
public class InterfaceJobsTests {
	/// <summary>
	/// DrawTexture records are skipped, so this finds the clickable control that shows the image
	/// rather than a plain drawn texture such as the floating icon below; it returns null when
	/// nothing matches.
	/// </summary>
	static GUIRecord Image(string image) {
		return GUI.lastScreen.FirstOrDefault(r => r.image == image && r.kind != "DrawTexture");
	}

	static void ClickImage(string image) {
		GUIRecord r = Image(image);
		// Asserting first names the missing image in the failure, instead of failing on a null
		// record inside ClickOn.
		Assert.True(r != null, "nothing on the screen shows " + image);
		Play.ClickOn(r);
		Engine.Frame();
	}

	static GUIRecord Word(string text) {
		// First throws when no label matches; the trim lets a chunk drawn with surrounding
		// whitespace still match its bare word.
		return GUI.lastScreen.First(r => r.kind == "Label" && r.text.Trim() == text);
	}

	/// <summary>Walks up to a thing, clicks it and clicks one of its verbs.</summary>
	static void UseVerb(string thing, string verb) {
		GameObject go = GameObject.Find(thing);
		Play.GoTo(go);
		Play.ClickOnObject(go);
		Play.ClickOn(verb);
	}

	static void WaitFor(System.Func<bool> done, float seconds) {
		// The frame budget is seconds divided by the frame time; at a 0.02 s frame, 20 seconds
		// allows up to 1000 frames, and the loop ends early once done() holds.
		for (int i = 0; i < seconds / Engine.frameTime && !done(); i++) Engine.Frame();
		// Fails here if the budget ran out before the condition held.
		Assert.True(done());
		// What came of it shows on the next frame.
		Engine.Frame();
	}

	[Fact]
	public void BoxesDrawTheirHtml() {
		Play.Game();
		GameObject thing = GameObject.Find("Spoon");
		Play.GoTo(thing);
		Play.ClickOnObject(thing);
		// "A silver spoon, half buried." is centred in its box, line by line.
		GUIRecord box = Play.Drawn("Spoon"), last = Word("buried.");
		// The box's horizontal centre and the last line's centre must match to zero decimal
		// places, which shows the last line is centred and not only the first.
		Assert.Equal(box.rect.x + box.rect.width / 2, last.rect.x + last.rect.width / 2, 0);
		Play.ClickOn("Take");

		// "A <u>spoon</u>. Who buries a spoon?" beside its floating icon, wrapped, "spoon" underlined.
		Play.Click(700, 200);
		Play.Do("key I");
		Play.Wait(0.3f);
		ClickImage("Item_Spoon");
		// The icon is a DrawTexture record, which Image deliberately skips.
		GUIRecord icon = GUI.lastScreen.First(r => r.kind == "DrawTexture" && r.image == "Item_Spoon");
		GUIRecord a = Word("A"), spoon = Word("spoon"), end = Word("spoon?");
		// The first word starts to the right of the icon and no lower than the icon's top.
		Assert.True(a.rect.x >= icon.rect.x + icon.rect.width && a.rect.y <= icon.rect.y);
		Assert.Equal(a.rect.x, end.rect.x);
		Assert.True(end.rect.y > a.rect.y && end.rect.y < icon.rect.y + icon.rect.height, "the second line still flows beside the icon");
		// The underline is a 1 px DrawTexture whose top sits on the word's bottom row; a label at
		// y 20 and 16 high would get its line at y 35.
		Assert.Contains(GUI.lastScreen, r => r.kind == "DrawTexture" && r.rect.height == 1 && r.rect.x == spoon.rect.x && r.rect.y == spoon.rect.y + spoon.rect.height - 1);
		Assert.False(Play.Shows("<u>"));
	}

	[Fact]
	public void SelectingAThingShowsItByDistanceAndRunsItsVerb() {
		Play.Game();
		GameObject pump = GameObject.Find("Water Pump"), grave = GameObject.Find("Sister Magdeline's grave");
		Material pumpLook = pump.GetComponent<Renderer>().material, graveLook = grave.GetComponent<Renderer>().material;
		Color plain = pumpLook.color, glow = new Color(1, 1, 0.6f);
		// Points at the pump and then at the grave; afterwards only the grave, pointed at last,
		// keeps the glow colour.
		foreach (GameObject go in new GameObject[] { pump, grave }) {
			Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
			// WorldToScreenPoint measures y from the bottom of the screen, while point and click
			// measure it from the top, so y is flipped.
			Play.Do("point " + (int)p.x + " " + (int)(Screen.height - p.y));
			Engine.Frame();
		}
		Assert.Equal(plain, pumpLook.color);
		Assert.Equal(glow, graveLook.color);

		// Distance decides what the description shows: at 20 only the view note, at 10 the text
		// with the hint to get closer, and the verb only at 2, GoTo's default.
		Play.GoTo(pump, 20);
		Play.ClickOnObject(pump);
		Assert.True(Play.Shows("view.)"));
		Assert.False(Play.Shows("mossy"));
		Play.GoTo(pump, 10);
		Assert.True(Play.Shows("mossy") && Play.Shows("(Get Closer To Use.)"));
		Assert.False(Play.Shows("Take a sip"));
		Play.GoTo(pump, 2);
		Play.ClickOn("Take a sip");
		Play.Wait(0.1f);
		Assert.Equal(1, GameState.instance.GetStateFlag("sip_count"));
		Assert.True(Play.Shows("cleaned"));
	}

	[Fact]
	public void InventoryPagesStacksDescribesAndUsesItems() {
		Play.Game();
		Inventory inv = Inventory.instance;
		inv.AddItem("bone", 3);
		inv.AddItem("bottle_empty", 8);
		inv.AddItem("magicstaff0");
		Play.Do("key KeypadPlus");
		Play.Wait(0.3f);
		Assert.Equal("x3", Image("Item_Bone").text);
		// Ten grid cells make one page; the staff, added last, is not among them until the page is
		// turned.
		Assert.Equal(10, GUI.lastScreen.Count(r => r.kind == "SelectionGrid"));
		Assert.Null(Image("Item_Staff"));
		// The page arrows hang below the tenth cell; the lower part of the down arrow is clear of it.
		GUIRecord down = Image("arrow_down");
		Play.Click(down.rect.x + down.rect.width / 2, down.rect.y + down.rect.height - 10);
		Engine.Frame();
		ClickImage("Item_Staff");
		Assert.True(Play.Shows("Old Staff") && Play.Shows("gnarled"));
		Play.ClickOn("Wave");
		Play.Wait(0.1f);
		Assert.True(Hero.instance.hasWeapon2);
		Assert.Equal(1, inv.GetNumItems("magicstaff"));
		// 64 stacks are all it holds: then a new one is refused.
		while (inv.AddItem("candle")) { }
		Assert.False(inv.AddItem("locket"));
		Assert.Equal(0, inv.GetNumItems("locket"));
		Play.Do("key I");
		Engine.Frame();
		Assert.Null(Image("Item_Bone"));
		Assert.Equal("arrow_down", Play.Drawn("Items").image);
	}

	[Fact]
	public void GraveGiftsBuyPowerupsByPrerequisiteAppliedOnClosing() {
		Play.Game();
		Hero hero = Hero.instance;
		float stamina = hero.maxStamina;
		UseVerb("Sister Magdeline's grave", "Pay respects");
		// The first point may take up to 20 seconds to arrive; the second gets only one second.
		WaitFor(() => hero.unspentHeroPoints == 1, 20);
		UseVerb("Zeus's grave", "Pay homage");
		WaitFor(() => hero.unspentHeroPoints == 2, 1);
		Assert.Equal(2, hero.totalHeroPoints);

		ClickImage("GUI_Powerup");
		// Opening the window stops game time until Done is clicked.
		Assert.Equal(0, Time.timeScale);
		Assert.True(Play.Shows("Breathing Mastery"));
		Assert.False(Play.Shows("Breathing Mastery 2"));
		Play.ClickOn("Breathing Mastery");
		Engine.Frame();
		Assert.True(Play.Shows("Breathing Mastery 2"));
		// Buying a tier changes no stat yet; the stamina rises only after Done.
		Assert.Equal(stamina, hero.maxStamina);
		// The last root that fits, the 7th with 2 points, lists its second tier too.
		Play.ClickOn("Quick Recovery");
		Engine.Frame();
		Assert.True(Play.Shows("Quick Recovery 2"));
		Play.ClickOn("Done");
		Engine.Frame();
		Assert.Equal(1, Time.timeScale);
		Assert.True(hero.HasPowerup(Powerup.MaxStamina1));
		Assert.True(hero.maxStamina > stamina);
		Assert.Equal(0, hero.unspentHeroPoints);
	}

	[Fact]
	public void PowerupWindowClosesByItselfAfterTheLastPoint() {
		Play.Game();
		Hero hero = Hero.instance;
		UseVerb("Zeus's grave", "Pay homage");
		WaitFor(() => hero.unspentHeroPoints == 1, 20);
		ClickImage("GUI_Powerup");
		Play.ClickOn("Regeneration");
		Assert.True(Play.Shows("Power Ups"));
		// With no points left, the window closes by itself within a second and restores time.
		Play.Wait(1);
		Assert.False(Play.Shows("Power Ups"));
		Assert.False(hero.GetComponent<PowerupGUI>().showWindow);
		Assert.Equal(1, Time.timeScale);
		Assert.True(hero.HasPowerup(Powerup.Regeneration1));
	}

	[Fact]
	public void EscapePausesThePagesShowAndResumeGoesOn() {
		Play.Game();
		Transform hero = Hero.instance.transform;
		// Forward is held before pausing, so the unchanged position proves the pause stops
		// movement and not only the input.
		Play.Do("axis Vertical 1");
		Play.Do("key Escape");
		Vector3 at = hero.position;
		float time = Time.time;
		Play.Wait(1);
		Assert.Equal(at, hero.position);
		Assert.Equal(time, Time.time);
		Assert.True(AudioListener.pause && Camera.main.GetComponent<GrayscaleEffect>().enabled);

		Play.ClickOn("Mute Audio");
		Assert.Equal(0, AudioListener.volume);
		Play.ClickOn("Mute Audio");
		Assert.Equal(1, AudioListener.volume);
		Play.ClickOn("Credits");
		Engine.Frame();
		Assert.True(Play.Shows("Example Studio is:"));
		Play.ClickOn("Help");
		Play.ClickOn("Show Hardware Information");
		Engine.Frame();
		Assert.True(Play.Shows("Graphics: none"));

		Play.ClickOn("Resume Game");
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Play.Wait(0.5f);
		Assert.False(Play.Shows("Resume Game"));
		// Forward is still held, so after resuming the hero must cover more than 0.5 units in half
		// a second.
		Assert.True(hero.position.z > at.z + 0.5f);
	}

	[Fact]
	public void FpsCounterShowsTheRateAndLowersQualityWhenSlow() {
		Play.Game();
		QualitySettings.currentLevel = QualityLevel.Good;
		Play.Wait(0.6f);
		// At the standard frame time the counter reads 50 FPS in green.
		Assert.Equal(Color.green, Play.Drawn("50.00 FPS").color);

		// At 0.05 s per frame the counter reads 20 FPS in yellow; quality is still unchanged after
		// 5 seconds and is lowered to Simple only after the sixth.
		Play.Do("frame 0.05");
		Play.Wait(5);
		Assert.Equal(Color.yellow, Play.Drawn("20.00 FPS").color);
		Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);
		Play.Wait(1);
		Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
		// The quality level and the frame time are put back so that later tests start from
		// defaults.
		QualitySettings.currentLevel = QualityLevel.Good;
		Play.Do("frame");
	}

	[Fact]
	public void SiteLockCoversTheGameWhateverIsDone() {
		Play.Game();
		Transform hero = Hero.instance.transform;
		Play.Do("axis Vertical 1");
		foreach (string command in new string[] { "wait 0.5", "key Escape", "key Escape", "key I", "click 512 384", "wait 0.5" }) {
			Play.Do(command);
			// The cover is a DrawTexture the size of the whole screen, and its message is the
			// record drawn right after it.
			int cover = GUI.lastScreen.FindIndex(r => r.kind == "DrawTexture" && r.rect.width == Screen.width && r.rect.height == Screen.height);
			Assert.True(cover >= 0, command);
			Assert.StartsWith("ONLY PLAYABLE ON KONGREGATE.COM", GUI.lastScreen[cover + 1].text);
			// Over everything but the pause menu, which PauseMenu draws after it.
			Assert.True(PauseMenu.instance.IsGamePaused || cover == GUI.lastScreen.Count - 2, command);
		}
		// The site check fails here, yet the game under the cover goes on running.
		Assert.False(PauseMenu.instance.IsLegal());
		// The game runs beneath it.
		Assert.True(hero.position.z > 1);
		Assert.True(Play.Shows("Items"));
	}

	[Fact]
	public void FaceCamWritesAPngOfItsCamera() {
		string path = System.IO.Path.Combine(Application.dataPath, "screenshot.png");
		// The old file is removed first, so the read below can only see a file written by this
		// run.
		System.IO.File.Delete(path);
		Play.Game();
		byte[] png = System.IO.File.ReadAllBytes(path);
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8).ToArray());
		Assert.Equal(new byte[] { 0, 0, 0, 160, 0, 0, 0, 128 }, png.Skip(16).Take(8).ToArray());
		// Once only.
		System.IO.File.Delete(path);
		// Once the first file is deleted, no second file appears a moment later.
		Play.Wait(0.1f);
		Assert.False(System.IO.File.Exists(path));
	}

	[Fact]
	public void SceneTouchesDoTheirPart() {
		Play.Game();
		Hero hero = Hero.instance;
		GameObject husband = GameObject.Find("Dead Husband"), bone = GameObject.Find("Spinning Bone");
		Light glow = GameObject.Find("Husband Light").GetComponent<Light>();
		AudioSource music = GameObject.Find("Bgm").GetComponent<AudioSource>();
		Quaternion spin = bone.transform.rotation;

		// The dead husband rises, then idles, under a pulsing red light, and looks up at the hero nearby.
		Assert.True(husband.GetComponent<Animation>().IsPlaying("resurrect"));
		Play.Wait(0.5f);
		Assert.True(husband.GetComponent<Animation>().IsPlaying("idle"));
		// The light has no green or blue and full alpha; only its red channel changes over time.
		Assert.Equal(new Color(glow.color.r, 0, 0, 1), glow.color);
		float red = glow.color.r;
		Play.Wait(0.3f);
		Assert.NotEqual(red, glow.color.r);
		Play.GoTo(husband, 10);
		Assert.True((husband.transform.rotation * Vector3.forward).y > 0.99f);

		// Comparing the up axis before and after shows the bone has turned by a clear margin.
		Assert.True(Vector3.Distance(spin * Vector3.up, bone.transform.rotation * Vector3.up) > 0.3f);
		Assert.False(hero.transform.Find("blob shadow projector").gameObject.active);
		GameObject spider = (GameObject)Object.Instantiate(Levels.spiderbeast, new Vector3(60, 0, 0), Quaternion.identity);
		Engine.Frame();
		// A spider spawned after the level loads plays its run animation at twice normal speed.
		Assert.Equal(2, spider.GetComponent<Animation>()["run"].speed);

		Assert.True(music.isPlaying);
		Assert.Equal("bgm_night", music.clip.name);
		// Entering the quest region switches the background clip and sets the volume to 0.6 while
		// it keeps playing.
		Play.GoTo(GameObject.Find("EventRegion_GraveyardQuests"), 0);
		Assert.Equal("graveyard_quests", music.clip.name);
		Assert.True(music.isPlaying && music.volume == 0.6f);

		ColorCorrectionCurves tint = MyGUI.instance.GetComponent<ColorCorrectionCurves>();
		// A hit of 10 turns the tint on for less than 0.3 seconds, while a hit of 1000 leaves it
		// on after a full second.
		hero.onDamaged(10);
		Assert.True(tint.enabled);
		Play.Wait(0.3f);
		Assert.False(tint.enabled);
		hero.onDamaged(1000);
		Play.Wait(1);
		Assert.True(tint.enabled);
	}
}
