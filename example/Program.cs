/*
 * Drives the engine from standard input: Main registers the levels, loads level 0 and runs one
 * frame, then hands each line to Command until input ends or quit arrives. Malformed numbers, keys
 * or buttons throw FormatException, which Command catches and reports, so a bad line is skipped
 * and reading goes on.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the host's part: registers the levels, loads the intro and runs the player loop on
/// commands typed one a line.
/// </summary>
public static class Program {
	public static void Main() {
		Levels.Register();
		Engine.LoadLevel(0);
		Engine.Frame();
		string line;
		while ((line = Console.ReadLine()) != null && Command(line)) { }
	}

	/// <summary>Runs one command; false when it asks to quit.</summary>
	public static bool Command(string line) {
		// Spaces and tabs split words and empty entries drop, so "  wait   2 " becomes wait and 2.
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		try {
			switch (words[0]) {
			case "quit":
				return false;
			case "wait":
				Engine.Run(Number(words, 1));
				break;
			case "frame":
				float seconds = words.Length > 1 ? Number(words, 1) : Engine.standardFrameTime;
				if (seconds <= 0) throw new FormatException("a frame takes more than 0 seconds");
				Engine.frameTime = seconds;
				break;
			case "axis":
				if (words.Length < 3) throw new FormatException("axis NAME VALUE");
				// All words between the first and the last form the axis name, so "axis Mouse X
				// 0.5" sets Mouse X to 0.5.
				Input.SetAxis(string.Join(" ", words, 1, words.Length - 2), Number(words, words.Length - 1));
				break;
			case "key":
				KeyCode key;
				if (words.Length < 2 || !Enum.TryParse(words[1], true, out key)) throw new FormatException("unknown key");
				Input.PressKey(key);
				Engine.Frame();
				break;
			case "point":
				Point(Number(words, 1), Number(words, 2));
				break;
			case "click":
				// A click runs three frames: one after moving the pointer, one after the press and
				// one after the release.
				int button = words.Length > 3 ? (int)Number(words, 3) : 0;
				Point(Number(words, 1), Number(words, 2));
				Engine.Frame();
				Press(button, true);
				Press(button, false);
				break;
			case "hold":
				Press((int)Number(words, 1), true);
				break;
			case "release":
				Press((int)Number(words, 1), false);
				break;
			case "screen":
				foreach (GUIRecord r in GUI.lastScreen) Console.WriteLine(r);
				foreach (string seen in Camera.VisibleObjects()) Console.WriteLine(seen);
				foreach (string heard in AudioSource.Playing()) Console.WriteLine(heard);
				break;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				break;
			}
		} catch (FormatException e) {
			Console.WriteLine("Skipped '" + line.Trim() + "': " + e.Message);
		}
		return true;
	}

	static float Number(string[] words, int at) {
		float v;
		if (at >= words.Length || !float.TryParse(words[at], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
			throw new FormatException("a number is missing or bad");
		}
		return v;
	}

	static void Point(float x, float y) {
		// Commands count y from the top, while mousePosition counts from the bottom: with a height
		// of 600, y = 100 becomes 500.
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
	}

	static void Press(int button, bool pressed) {
		if (button < 0 || button > 7) throw new FormatException("no mouse button " + button);
		Input.SetMouseButton(button, pressed);
		Engine.Frame();
	}
}
