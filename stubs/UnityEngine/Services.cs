// Stand-in for the Unity engine: time, input, screen, application, preferences, quality, system info and the log.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Unlike Unity, this stub's Time.timeScale does not scale deltaTime, which is either the fixed
	/// step or Engine.deltaTime.
	/// </summary>
	public enum KeyCode { None, Space, Escape, I, KeypadPlus }
	public enum RuntimePlatform { OSXWebPlayer, WindowsWebPlayer }
	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class Time {
		public static float time { get { return (float)(Engine.inFixedStep ? Engine.fixedTime : Engine.time); } }
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : Engine.deltaTime; } }
		/// <summary>
		/// This stub always returns 0.02. That is Unity's default, but in Unity fixedDeltaTime can
		/// also be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float fixedTime { get { return (float)Engine.fixedTime; } }
		public static float timeScale = 1;
	}

	/// <summary>The input the host holds for the next frame; presses last one frame.</summary>
	public static class Input {
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool[] held = new bool[8], down = new bool[8], up = new bool[8];

		public static Vector3 mousePosition;

		public static float GetAxis(string axisName) {
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0;
		}
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static void SetMouseButton(int button, bool pressed) {
			if (held[button] == pressed) return;
			held[button] = pressed;
			if (pressed) down[button] = true; else up[button] = true;
		}

		internal static void EndFrame() {
			keysDown.Clear();
			System.Array.Clear(down, 0, down.Length);
			System.Array.Clear(up, 0, up.Length);
		}
	}

	public static class Screen {
		public static int width = 1024;
		public static int height = 768;
		public static bool lockCursor;
		public static bool showCursor = true;
	}

	public static class Application {
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsWebPlayer; } }
		public static string absoluteURL { get { return ""; } }
		public static string srcValue { get { return ""; } }
		public static string unityVersion { get { return "3.5 stand-in"; } }
		public static string dataPath { get { return System.AppContext.BaseDirectory.TrimEnd('/'); } }

		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static float GetStreamProgressForLevel(int levelIndex) { return Engine.IsRegistered(levelIndex) ? 1 : 0; }
		public static bool CanStreamedLevelBeLoaded(int levelIndex) { return Engine.IsRegistered(levelIndex); }
		/// <summary>
		/// This stub has an empty body, so the script is never run. Unity's web player evaluates it
		/// in the hosting page.
		/// </summary>
		public static void ExternalEval(string script) { }
	}

	/// <summary>Kept between plays in PlayerPrefs.txt beside the program, one "key value" a line: read at the start, written on each SetInt.</summary>
	public static class PlayerPrefs {
		static readonly string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> ints = Load();

		static Dictionary<string, int> Load() {
			Dictionary<string, int> kept = new Dictionary<string, int>();
			if (!System.IO.File.Exists(file)) return kept;
			foreach (string line in System.IO.File.ReadAllLines(file)) {
				int at = line.LastIndexOf(' '), v;
				if (at > 0 && int.TryParse(line.Substring(at + 1), out v)) kept[line.Substring(0, at)] = v;
			}
			return kept;
		}

		public static void SetInt(string key, int value) {
			ints[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in ints) lines.Add(kv.Key + " " + kv.Value);
			System.IO.File.WriteAllLines(file, lines);
		}

		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
	}

	public static class QualitySettings {
		public static QualityLevel currentLevel = QualityLevel.Good;
		public static void DecreaseLevel() { if (currentLevel > QualityLevel.Fastest) currentLevel--; }
	}

	/// <summary>There is no graphics device behind the stand-in.</summary>
	public static class SystemInfo {
		public static string graphicsDeviceName { get { return "none"; } }
		public static string graphicsDeviceVendor { get { return "none"; } }
		public static string graphicsDeviceVersion { get { return "none"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsShadows { get { return false; } }
	}

	public static class Debug {
		public static void Log(object message) { System.Console.WriteLine(message); }
		public static void LogWarning(object message) { System.Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }
	}
}
