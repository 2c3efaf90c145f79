using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: GameState's conditions and handlers, the EHtml parser and layout,
/// PauseMenu's text speeds, Hero's power-up arithmetic and loot bands.
/// </summary>
public class RulesTests {
	/// <summary>Records what GameState tells it, and what the flag reads at that moment.</summary>
	class Recorder : StateFlagHandler {
		public string heard = "";

		public override void OnStateFlagChanged(string stateFlag, int val) {
			heard += stateFlag + "=" + val + " reads " + GameState.instance.GetStateFlag(stateFlag) + ";";
		}
	}

	[Fact]
	public void IsStateReadsEachKindOfCondition() {
		GameState gs = new GameState();
		Assert.True(gs.IsState(null));
		Assert.True(gs.IsState(" "));
		Assert.False(gs.IsState("a"));
		Assert.True(gs.IsState("!a"));
		Assert.True(gs.IsState("a=0"));
		gs.SetStateFlag("a", 2);
		gs.SetStateFlag("b", -1);
		Assert.True(gs.IsState("a"));
		Assert.False(gs.IsState("!a"));
		Assert.True(gs.IsState("a=2"));
		Assert.False(gs.IsState("a=1"));
		// A bare name needs a value above 0, and "!" needs exactly 0.
		Assert.False(gs.IsState("b"));
		Assert.False(gs.IsState("!b"));
		Assert.True(gs.IsState("b=-1"));
		// Every comma-joined term must hold.
		Assert.True(gs.IsState("a,a=2,!c,b=-1"));
		Assert.False(gs.IsState("a,!c,b"));
		Assert.False(gs.IsState("!c,a=3"));
	}

	[Fact]
	public void SetStateFlagTellsTaggedHandlersTheStoredValue() {
		Engine.LoadLevel(99);
		GameState.instance = new GameState();
		GameObject tagged = new GameObject("tagged");
		tagged.tag = "StateFlagHandler";
		Recorder told = tagged.AddComponent<Recorder>();
		Recorder untagged = new GameObject("untagged").AddComponent<Recorder>();
		new GameObject("no handler").tag = "StateFlagHandler";

		GameState.instance.SetStateFlag("door", 3);
		GameState.instance.SetStateFlag("door", 0);

		Assert.Equal("door=3 reads 3;door=0 reads 0;", told.heard);
		Assert.Equal("", untagged.heard);
	}

	/// <summary>The parser's tokens, one a "|": text as read, tags as kind:name=value,...</summary>
	static string Lex(string text, bool crIsSpace = false, bool escapes = false) {
		EHtml_Parser parser = new EHtml_Parser(text, crIsSpace, escapes);
		List<string> all = new List<string>();
		for (EHtml_Parser.Token t = parser.getToken(); t.valid; t = parser.getToken()) {
			if (t.tagType == EHtml_Parser.TagType.notATag) {
				all.Add(t.literal);
			} else {
				all.Add(t.tagType + ":" + string.Join(",", t.tags.Select((tag, i) => tag + "=" + t.values[i])));
			}
		}
		return string.Join("|", all);
	}

	[Fact]
	public void ParserSplitsWordsSpacesAndLineBreaks() {
		Assert.Equal("one| |two|beginTag:b=|three", Lex("one  \t two<b>three"));
		Assert.Equal(" |a|\n|\n|b", Lex(" a\n\nb"));
		Assert.Equal("a| |b", Lex("a\n\nb", true));
	}

	[Fact]
	public void ParserReadsTagKindsAndAttributes() {
		Assert.Equal("beginTag:b=|endTag:b=|containedTag:br=", Lex("<b></b><br/>"));
		Assert.Equal("endTag:b=|containedTag:br=", Lex("< / b ><br />"));
		Assert.Equal("beginTag:color=ff0000", Lex("<color=ff0000>"));
		Assert.Equal("beginTag:img=,src=my pic,width=64,align=left,h1=,v=5-a",
			Lex("<img src=\"my pic\" width = 64 align='left' h1 v=5-a>"));
	}

	[Fact]
	public void ParserDecodesEntitiesAndEscapes() {
		// An entity '<' is text, never the start of a tag; an unknown entity stays as written.
		Assert.Equal("<b>", Lex("&lt;b&gt;"));
		Assert.Equal("\"hi\" there| |&amp;| |&lt", Lex("&quot;hi&quot;&nbsp;there &amp; &lt"));
		Assert.Equal("\"q\"| |'x'| |a\\b| |\\t| |c|\n|d", Lex("\\\"q\\\" \\'x\\' a\\\\b \\t c\\nd", false, true));
		Assert.Equal("c\\nd", Lex("c\\nd"));
		// Inside quotes escapes are decoded even when turned off, and an escaped quote does not end
		// the value.
		Assert.Equal("beginTag:a=,t=\"q\" <\"", Lex("<a t=\"\\\"q\\\" &lt;&quot;\">"));
	}

	[Fact]
	public void ParserReadsRejectedTagsAsText() {
		Assert.Equal("<1>", Lex("<1>"));
		Assert.Equal("<a", Lex("<a"));
		Assert.Equal("<a| |x=", Lex("<a x="));
		Assert.Equal("<a| |x=-5>", Lex("<a x=-5>"));
		Assert.Equal("<a| |x=\"5>", Lex("<a x=\"5>"));
		Assert.Equal("<a| |x=1", Lex("<a x=1"));
		Assert.Equal("</a/>", Lex("</a/>"));
		Assert.Equal("<a| |/| |b>", Lex("<a / b>"));
		Assert.Equal("<a| |beginTag:b=", Lex("<a <b>"));
	}

	[Fact]
	public void ParserTakesAtMost64NamesInATag() {
		string names = string.Concat(Enumerable.Range(1, 63).Select(i => " p" + i));
		Assert.Equal(64, new EHtml_Parser("<a" + names + ">", false, false).getToken().tags.Length);
		Assert.StartsWith("<a|", Lex("<a" + names + " p64>"));
	}

	/// <summary>A renderer as the game builds one, that tells where its layout put each chunk.</summary>
	class Html : EHtml_Renderer {
		public Html(string text) {
			fontLookup = new EHtml_FontLookup { fonts = new EHtml_FontLookupInfo[] { new EHtml_FontLookupInfo { name = "default", font = new Font("default") } } };
			imageLookup = new EHtml_ImageLookup { images = new EHtml_ImageLookupInfo[] { new EHtml_ImageLookupInfo { name = "pic", image = new Texture("pic", 20, 40) } } };
			processHtml(text);
		}

		IEnumerable<Chunk> All() {
			foreach (Paragraph p in paragraphs) {
				foreach (Chunk c in p.chunks) yield return c;
				foreach (Chunk c in (p.leftAlignedImages ?? new List<Chunk>()).Concat(p.rightAlignedImages ?? new List<Chunk>())) yield return c;
			}
		}

		/// <summary>"x,y" of the chunk with that text, or "x,y wxh" of the n-th image.</summary>
		public string At(string text) {
			Rect r = All().First(c => c.text == text).cachedRect;
			return r.x + "," + r.y;
		}

		public string Image(int n) {
			Rect r = All().Where(c => c.text == null).ElementAt(n).cachedRect;
			return r.x + "," + r.y + " " + r.width + "x" + r.height;
		}

		public Color ColorOf(string text) {
			return ((FontInfo)fontInfoIDLookup[All().First(c => c.text == text).fontInfoID]).color;
		}
	}

	// Text measures 7 px a character and 16 px a line; a space is 7 px.
	[Fact]
	public void LayoutWrapsBetweenChunksAndReturnsTheHeight() {
		Html h = new Html("aaaa bbbb cccc");
		Assert.Equal(32, h.calculateLayout(70));
		Assert.Equal("35,0", h.At("bbbb"));
		Assert.Equal("0,16", h.At("cccc"));
		Assert.Equal(16, h.calculateLayout(200));
		Assert.Equal("70,0", h.At("cccc"));
		// A line break starts a paragraph, and an empty line still takes a line's height.
		h = new Html("aaaa\n\nbbbb");
		Assert.Equal(48, h.calculateLayout(200));
		Assert.Equal("0,32", h.At("bbbb"));
	}

	[Fact]
	public void LayoutAlignsEachParagraph() {
		Html h = new Html("<center>mn <align=right>op\nqr\n<center>ef\n<align=left>gh\n<align=bogus>kl");
		Assert.Equal(80, h.calculateLayout(100));
		// The last alignment in a paragraph wins for all of it, and carries on into the next.
		Assert.Equal("65,0", h.At("mn"));
		Assert.Equal("86,0", h.At("op"));
		Assert.Equal("86,16", h.At("qr"));
		Assert.Equal("43,32", h.At("ef"));
		Assert.Equal("0,48", h.At("gh"));
		Assert.Equal("0,64", h.At("kl"));
	}

	// The image "pic" is 20 x 40.
	[Fact]
	public void LayoutFlowsTextBesideImages() {
		Html h = new Html("<img src=pic align=left>aaaa bbbb cccc\ndd\nee");
		Assert.Equal(64, h.calculateLayout(90));
		Assert.Equal("0,0 20x40", h.Image(0));
		Assert.Equal("20,0", h.At("aaaa"));
		Assert.Equal("55,0", h.At("bbbb"));
		Assert.Equal("20,16", h.At("cccc"));
		Assert.Equal("20,32", h.At("dd"));
		Assert.Equal("0,48", h.At("ee"));

		// A float taller than the text adds to the height; right-aligned text stops at its edge.
		h = new Html("<align=right>ab<img src=pic align=right>");
		Assert.Equal(40, h.calculateLayout(100));
		Assert.Equal("80,0 20x40", h.Image(0));
		Assert.Equal("66,0", h.At("ab"));

		// Inline images take their size from the tag or the texture, and the line their height.
		h = new Html("a<img src=pic>b<img src=pic width=10 height=8>c");
		Assert.Equal(40, h.calculateLayout(100));
		Assert.Equal("7,0 20x40", h.Image(0));
		Assert.Equal("34,0 10x8", h.Image(1));
		Assert.Equal("44,0", h.At("c"));

		// A wrapped image takes the height of its own line only.
		h = new Html("aaaa <img src=pic>");
		Assert.Equal(56, h.calculateLayout(40));
		Assert.Equal("0,16 20x40", h.Image(0));

		// Floats on one side stand side by side.
		h = new Html("<img src=pic align=left><img src=pic align=left>ab<img src=pic align=right><img src=pic align=right>");
		h.calculateLayout(100);
		Assert.Equal(new string[] { "0,0 20x40", "20,0 20x40", "80,0 20x40", "60,0 20x40" }, Enumerable.Range(0, 4).Select(h.Image).ToArray());

		// Markup may end with a float.
		h = new Html("ab\n<img src=pic align=left>");
		Assert.Equal(56, h.calculateLayout(100));
		Assert.Equal("0,16 20x40", h.Image(0));
	}

	[Fact]
	public void LayoutStartsAFloatBelowTheFloatsStillHanging() {
		Html h = new Html("<img src=pic align=left>a\n<img src=pic align=left>b");
		Assert.Equal(80, h.calculateLayout(100));
		Assert.Equal("20,40", h.At("b"));
		Assert.Equal("0,40 20x40", h.Image(1));
	}

	class HtmlView : MonoBehaviour {
		public EHtml_Renderer html;

		void OnGUI() {
			html.render(new Rect(10, 20, 300, 100));
		}
	}

	[Fact]
	public void RenderDrawsColourUnderlineAndStrikeChunks() {
		Html h = new Html("<color=\"#ff8000\">hot</color> <color=ff000080>half <color=abc>bad");
		Assert.Equal(new Color(1, 128 / 255f, 0, 1), h.ColorOf("hot"));
		Assert.Equal(new Color(1, 0, 0, 128 / 255f), h.ColorOf("half"));
		Assert.Equal(Color.white, h.ColorOf("bad"));

		Engine.LoadLevel(99);
		new GameObject("view").AddComponent<HtmlView>().html = new Html("<u>under</u> plain <s>gone</s>");
		Engine.Frame();
		string[] drawn = GUI.lastScreen.Select(r => r.kind + " " + r.text + " " + r.rect.x + "," + r.rect.y + " " + r.rect.width + "x" + r.rect.height).ToArray();
		// The underline runs under the chunk and its space; the strike crosses the middle.
		Assert.Equal(new string[] {
			"Label under 10,20 42x16", "DrawTexture  10,35 42x1",
			"Label plain 52,20 42x16",
			"Label gone 94,20 28x16", "DrawTexture  94,29 28x1",
		}, drawn);
	}

	/// <summary>The text speed toggle shown as on in the pause menu, or "none".</summary>
	static string SpeedOn() {
		int at = GUI.lastScreen.FindIndex(r => r.text == "Text Speed:");
		GUIRecord on = GUI.lastScreen.Skip(at + 1).Take(3).FirstOrDefault(r => r.on);
		return on == null ? "none" : on.text;
	}

	static void ClickToggle(string text) {
		GUIRecord r = GUI.lastScreen.First(g => g.kind == "Toggle" && g.text == text);
		Play.ClickOn(r);
		Engine.Frame();
	}

	[Fact]
	public void PauseMenuRecognisesEachTextSpeedPair() {
		Play.Game();
		Play.Do("key Escape");
		Assert.Equal("Medium", SpeedOn());
		ClickToggle("Slow");
		Assert.Equal(new float[] { 5, 0.2f }, new float[] { MyGUI.instance.messageMinDuration, MyGUI.instance.messageDurationMod });
		Assert.Equal("Slow", SpeedOn());
		ClickToggle("Fast");
		Assert.Equal(new float[] { 2.5f, 0.07f }, new float[] { MyGUI.instance.messageMinDuration, MyGUI.instance.messageDurationMod });
		Assert.Equal("Fast", SpeedOn());
		ClickToggle("Medium");
		Assert.Equal("Medium", SpeedOn());
		// Slow's duration with Medium's modifier is neither.
		MyGUI.instance.messageMinDuration = 5;
		Engine.Frame();
		Assert.Equal("none", SpeedOn());
	}

	[Fact]
	public void PowerupsAddToTheCachedBaseStats() {
		Play.Game();
		Hero hero = Hero.instance;
		InputDrive drive = hero.GetComponent<InputDrive>();
		ItemSparkler sparkler = GameObject.Find("ItemSparkler").GetComponent<ItemSparkler>();
		int health = hero.maxHealth, potions = hero.maxPotions;
		float stamina = hero.maxStamina, regen = hero.rechargeStaminaMod, delay = hero.rechargeHealthDelay, bone = hero.chanceToConsumeBone;
		float speed = drive.speed, turbo = drive.turboSpeed, jump = drive.jumpSpeed;

		foreach (Powerup p in new Powerup[] { Powerup.MaxStamina1, Powerup.StaminaRegen1, Powerup.MaxHealth1, Powerup.Regeneration1,
			Powerup.Sprinter1, Powerup.WaterMiser1, Powerup.SixthSense1, Powerup.BoneSaver }) {
			hero.AddPowerup(p);
		}
		Assert.Equal(stamina * 1.5f, hero.maxStamina, 3);
		Assert.Equal(regen + 0.6f, hero.rechargeStaminaMod, 3);
		Assert.Equal(health + health / 2, hero.maxHealth);
		Assert.Equal(delay - 0.75f, hero.rechargeHealthDelay, 3);
		Assert.Equal(turbo + 2.5f, drive.turboSpeed, 3);
		Assert.Equal(speed, drive.speed, 3);
		Assert.Equal(potions + potions / 2, hero.maxPotions);
		Assert.Equal(0.1f, sparkler.chanceOfSparkles, 3);
		Assert.Equal(bone - 0.25f, hero.chanceToConsumeBone, 3);

		foreach (Powerup p in new Powerup[] { Powerup.MaxStamina2, Powerup.StaminaRegen2, Powerup.MaxHealth2, Powerup.Regeneration2,
			Powerup.Sprinter2, Powerup.WaterMiser2, Powerup.SixthSense2, Powerup.BoneSaver2, Powerup.JumpMasterSecret }) {
			hero.AddPowerup(p);
		}
		// Applying again starts from the cached base, so nothing compounds.
		hero.ApplyPowerups();
		hero.AddPowerup(Powerup.MaxStamina2);
		Assert.Equal(stamina * 2.25f, hero.maxStamina, 3);
		Assert.Equal(regen + 1.2f, hero.rechargeStaminaMod, 3);
		Assert.Equal(health + 2 * (health / 2), hero.maxHealth);
		Assert.Equal(delay - 1.5f, hero.rechargeHealthDelay, 3);
		Assert.Equal(turbo + 2.5f + 2 + 1, drive.turboSpeed, 3);
		Assert.Equal(speed + 1.5f + 1, drive.speed, 3);
		Assert.Equal(jump * 2.25f, drive.jumpSpeed, 3);
		Assert.Equal(potions + 2 * (potions / 2), hero.maxPotions);
		Assert.Equal(0.2f, sparkler.chanceOfSparkles, 3);
		Assert.Equal(bone - 0.5f, hero.chanceToConsumeBone, 3);
	}

	[Fact]
	public void MaxPowerupsRefillAndANewBaseIsKept() {
		Play.Game();
		Hero hero = Hero.instance;
		hero.curHealth = 10;
		hero.curStamina = 1;
		hero.AddPowerup(Powerup.BoneSaver);
		Assert.Equal(10, hero.curHealth);
		Assert.Equal(1, hero.curStamina);
		hero.AddPowerup(Powerup.MaxHealth1);
		hero.AddPowerup(Powerup.MaxStamina1);
		Assert.Equal(hero.maxHealth, hero.curHealth);
		Assert.Equal(hero.maxStamina, hero.curStamina);

		hero.maxHealth = 40;
		hero.CacheNonPoweredUpStats();
		hero.ApplyPowerups();
		Assert.Equal(60, hero.maxHealth);
	}

	/// <summary>What CreateLoot drops for each roll 0..99 of its Random.Range(0, 100), as bands.</summary>
	static string LootBands(Hero hero, params LootOverride[] overrides) {
		foreach (LootProfile p in hero.lootProfiles) p.template.name = p.name;
		string[] loot = new string[100];
		for (int seed = 0, found = 0; found < 100; seed++) {
			Random.seed = seed;
			int roll = Random.Range(0, 100);
			if (loot[roll] != null) continue;
			Random.seed = seed;
			GameObject drop = hero.CreateLoot(hero.transform, overrides);
			loot[roll] = drop == null ? "none" : drop.name.Replace("(Clone)", "");
			found++;
		}
		List<string> bands = new List<string>();
		for (int i = 0, start = 0; i < 100; i++) {
			if (i == 99 || loot[i + 1] != loot[i]) {
				bands.Add(loot[i] + " " + start + "-" + i);
				start = i + 1;
			}
		}
		return string.Join(", ", bands);
	}

	[Fact]
	public void SnackAndHolyWaterPowerupsWidenTheirLootBands() {
		Play.Game();
		Hero hero = Hero.instance;
		Assert.Equal("bone 0-75, none 76-99", LootBands(hero));
		hero.AddPowerup(Powerup.BroodwichLoot2);
		Assert.Equal("bone 0-75, broodwich 76-78, none 79-99", LootBands(hero));
		hero.AddPowerup(Powerup.BroodwichLoot1);
		Assert.Equal("bone 0-75, broodwich 76-81, none 82-99", LootBands(hero));
		hero.AddPowerup(Powerup.HolyWaterLoot1);
		Assert.Equal("bone 0-75, holywater 76-82, broodwich 83-88, none 89-99", LootBands(hero));
		hero.AddPowerup(Powerup.HolyWaterLoot2);
		Assert.Equal("bone 0-75, holywater2 76-87, broodwich 88-93, none 94-99", LootBands(hero));
	}

	[Fact]
	public void LootOverridesComeFirstByCumulativeWeight() {
		Play.Game();
		LootOverride first = new LootOverride { template = Engine.MakeAsset(new GameObject("first")), weight = 5 };
		LootOverride second = new LootOverride { template = Engine.MakeAsset(new GameObject("second")), weight = 5 };
		Assert.Equal("first 0-5, second 6-10, bone 11-75, none 76-99", LootBands(Hero.instance, first, second));
	}
}
