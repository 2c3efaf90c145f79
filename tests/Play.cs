using System.Linq;
using UnityEngine;
using Xunit;

// The engine and the scripts keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's levels and drives the player loop as a player would.
/// </summary>
static class Play {
	static readonly string[] axes = { "Horizontal", "Vertical", "Run", "Strafe", "Fire1", "Weapon1", "Weapon2", "Weapon3", "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

	/// <summary>Starts level 1 afresh, with the game's global state new and the input let go.</summary>
	public static void Game() {
		Levels.Register();
		GameState.instance = new GameState();
		Statistics.instance = new Statistics();
		Usage.isUsing = false;
		Time.timeScale = 1;
		Engine.frameTime = Engine.standardFrameTime;
		AudioListener.pause = false;
		Random.seed = 1;
		foreach (string axis in axes) Input.SetAxis(axis, 0);
		Engine.LoadLevel(1);
		Engine.Frame();
	}

	public static void Wait(float seconds) { Engine.Run(seconds); }

	/// <summary>A typed command, as the example takes it.</summary>
	public static void Do(string command) { Program.Command(command); }

	/// <summary>The first thing drawn on the last frame whose text holds the given text.</summary>
	public static GUIRecord Drawn(string text) {
		return GUI.lastScreen.FirstOrDefault(r => r.text != null && r.text.Contains(text));
	}

	public static bool Shows(string text) { return Drawn(text) != null; }

	/// <summary>Clicks the middle of the control that shows the given text.</summary>
	public static void ClickOn(string text) {
		GUIRecord r = Drawn(text);
		Assert.True(r != null, "nothing on the screen shows \"" + text + "\"");
		ClickOn(r);
	}

	/// <summary>Clicks the middle of a control drawn on the last frame.</summary>
	public static void ClickOn(GUIRecord r) { Click(r.rect.x + r.rect.width / 2, r.rect.y + r.rect.height / 2); }

	/// <summary>A copy of a template, in the scene at a point, turned by a yaw.</summary>
	public static GameObject Spawn(GameObject template, Vector3 at, float yaw = 0) {
		return (GameObject)Object.Instantiate(template, at, Quaternion.Euler(0, yaw, 0));
	}

	public static void Click(float x, float y) { Do("click " + (int)x + " " + (int)y); }

	/// <summary>Clicks a world object where the main camera shows it.</summary>
	public static void ClickOnObject(GameObject go) {
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
		Click(p.x, Screen.height - p.y);
	}

	/// <summary>Puts the hero next to a thing, facing it.</summary>
	public static void GoTo(GameObject go, float distance = 2) {
		Transform hero = Hero.instance.transform;
		Vector3 at = go.transform.position;
		hero.position = new Vector3(at.x, 0, at.z - distance);
		hero.LookAt(new Vector3(at.x, 0, at.z));
		Wait(0.1f);
	}
}
