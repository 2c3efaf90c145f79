// Stand-in for the Unity engine: the player loop, engine messages, coroutines and levels.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal int stepFrame;
		internal float resumeAt;
	}

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate { }
	public sealed class WaitForEndOfFrame { }

	/// <summary>
	/// The engine's own state and the host's handle on it: register levels, load one, run frames.
	/// Input, Screen and Time take their values from here.
	/// </summary>
	public static class Engine {
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<int, System.Action> builders = new Dictionary<int, System.Action>();
		static Dictionary<string, int> levelNames = new Dictionary<string, int>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int levelToLoad = -1;

		/// <summary>The real time each frame takes; the host sets it, standardFrameTime unless it does.</summary>
		public const float standardFrameTime = 0.02f;
		public static float frameTime = standardFrameTime;
		internal static int frameCount;
		internal static double time, fixedTime;
		internal static float deltaTime;
		internal static bool inFixedStep;

		/// <summary>Registers the code that builds a level's scene, as the engine's scene file would.</summary>
		public static void RegisterLevel(int index, string name, System.Action builder) {
			builders[index] = builder;
			levelNames[name] = index;
		}

		internal static bool IsRegistered(int index) { return builders.ContainsKey(index); }

		internal static void RequestLoad(int index) { levelToLoad = index; }

		internal static void RequestLoad(string name) {
			int index;
			if (levelNames.TryGetValue(name, out index)) levelToLoad = index;
			else { Debug.LogError("Level '" + name + "' is not registered"); levelToLoad = int.MaxValue; }
		}

		/// <summary>Empties the scene and builds the level at once, as at the start of the player.</summary>
		public static void LoadLevel(int index) {
			foreach (GameObject go in scene.ToArray()) go.OnDestroyed();
			scene.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			System.Action build;
			if (builders.TryGetValue(index, out build)) build();
			else Debug.LogError("Level " + index + " is not registered; the scene is empty");
		}

		/// <summary>Marks a template (a prefab) as an asset: it and its children leave the scene.</summary>
		public static GameObject MakeAsset(GameObject template) {
			foreach (Transform t in template.GetComponentsInChildren<Transform>()) {
				t.go.asset = true;
				scene.Remove(t.go);
			}
			return template;
		}

		/// <summary>Runs frames for the given seconds of real time.</summary>
		public static void Run(float seconds) {
			for (int n = (int)System.Math.Round(seconds / frameTime); n > 0; n--) Frame();
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame() {
			frameCount++;
			deltaTime = frameTime * Time.timeScale;
			time += deltaTime;
			StartNew();

			inFixedStep = true;
			while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= time + 1e-6) {
				fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step();
				RunCoroutines(co => co.routine.Current is WaitForFixedUpdate);
			}
			inFixedStep = false;

			Broadcast("Update");
			RunCoroutines(co => co.routine.Current == null || co.routine.Current is WaitForSeconds
				? co.stepFrame < frameCount && time + 1e-6 >= co.resumeAt : false);
			foreach (Animation a in Components<Animation>()) a.Advance(deltaTime);
			foreach (AudioSource a in Components<AudioSource>()) a.Advance(deltaTime);
			Broadcast("LateUpdate");
			foreach (Camera cam in Components<Camera>()) {
				if (!cam.enabled) continue;
				// Both messages go out back to back with nothing rendered between them, unlike
				// Unity, which renders the camera between OnPreCull and OnPostRender.
				Send(cam.go, "OnPreCull");
				Send(cam.go, "OnPostRender");
			}
			GUI.BeginFrame();
			// Each behaviour's OnGUI runs once per frame here, and a click is answered in that one
			// call; Unity calls OnGUI several times a frame, once for each GUI event such as
			// layout, repaint and each input event.
			foreach (MonoBehaviour b in Behaviours()) {
				if (FindMethod(b.GetType(), "OnGUI", 0) == null) continue;
				GUI.BeginOnGUI();
				Call(b, "OnGUI");
			}
			GUI.EndFrame();
			RunCoroutines(co => co.routine.Current is WaitForEndOfFrame);

			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray()) {
				if (d.Value > time + 1e-6) continue;
				destroyQueue.Remove(d);
				if (d.Key.destroyed) continue;
				Component c = d.Key as Component;
				if (c != null) c.go.components.Remove(c);
				d.Key.OnDestroyed();
			}
			Input.EndFrame();

			if (levelToLoad >= 0) {
				int index = levelToLoad;
				levelToLoad = -1;
				LoadLevel(index);
			}
		}

		static void StartNew() {
			for (bool any = true; any; ) {
				any = false;
				foreach (MonoBehaviour b in Behaviours()) {
					if (b.started) continue;
					b.started = any = true;
					Call(b, "Start");
				}
			}
		}

		internal static List<T> Components<T>() where T : Component {
			List<T> all = new List<T>();
			foreach (GameObject go in scene.ToArray()) {
				if (!go.active || go.destroyed) continue;
				foreach (Component c in go.components.ToArray()) {
					if (c is T) all.Add((T)c);
				}
			}
			return all;
		}

		static List<MonoBehaviour> Behaviours() {
			return Components<MonoBehaviour>().FindAll(b => b.enabled);
		}

		static void Broadcast(string message) {
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.go.active && !b.destroyed && b.enabled) Call(b, message);
			}
		}

		/// <summary>Sends a message to every enabled behaviour of an active object.</summary>
		internal static void Send(GameObject go, string message, params object[] args) {
			if (!go || !go.active) return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.enabled && !b.destroyed) Call(b, message, args);
			}
		}

		static void Call(MonoBehaviour b, string message, params object[] args) {
			MethodInfo m = FindMethod(b.GetType(), message, args.Length);
			if (m == null) return;
			object result;
			try {
				result = m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
				return;
			}
			if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, null);
		}

		static void LogException(System.Exception e) {
			string[] stack = (e.StackTrace ?? "").Split('\n');
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + stack[0].Trim());
		}

		/// <summary>Finds a message or method by name on the most derived type, private or inherited.</summary>
		internal static MethodInfo FindMethod(System.Type type, string name, int argCount) {
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (System.Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
				}
			}
			return methods[key] = found;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
			Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.owner == owner && co.method == method) Finish(co);
			}
		}

		static void Step(Coroutine co) {
			if (co.done) return;
			if (!co.owner) { Finish(co); return; }
			co.stepFrame = frameCount;
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (System.Exception e) {
				LogException(e);
				more = false;
			}
			if (!more) { Finish(co); return; }
			WaitForSeconds w = co.routine.Current as WaitForSeconds;
			co.resumeAt = w != null ? (float)time + w.seconds : 0;
			Coroutine inner = co.routine.Current as Coroutine;
			if (inner != null && inner.done) Step(co);
		}

		static void Finish(Coroutine co) {
			if (co.done) return;
			co.done = true;
			coroutines.Remove(co);
			foreach (Coroutine waiting in coroutines.ToArray()) {
				if (waiting.routine.Current == co) Step(waiting);
			}
		}

		static void RunCoroutines(System.Predicate<Coroutine> ready) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (!co.owner) { Finish(co); continue; }
				// A coroutine of an inactive object is only paused and resumes once the object is
				// active again, unlike Unity, where deactivating the object stops its coroutines.
				if (co.owner.go.active && ready(co)) Step(co);
			}
		}
	}
}
