// Stand-in for the Unity engine: the object model (objects, components, behaviours, game objects, transforms).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum Space { World, Self }

	public class Object {
		string objName = "";
		internal bool destroyed;

		public string name {
			get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objName; }
			// Setting the name of a component stores it on the component, but the getter shows the
			// game object's name, so the set value is never read back. In Unity, setting a
			// component's name renames its game object.
			set { objName = value; }
		}

		public static bool operator ==(Object x, Object y) {
			bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return (object)exists != null && !exists.destroyed; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if ((object)obj != null) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject src = original as GameObject ?? ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, null, map);
			foreach (Object o in map.Values) {
				if (o is Component && !(o is Transform)) Remap(o, map);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
			go.tag = src.tag; go.layer = src.layer; go.isStatic = src.isStatic; go.active = src.active;
			map[src] = go; map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			if (parent != null) { go.transform.par = parent; parent.children.Add(go.transform); }
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)c.MemberwiseClone();
				n.go = go;
				n.OnCloned();
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.go, go.transform, map);
			return go;
		}

		// Points a clone's references to objects of the cloned hierarchy at their copies, as the engine does.
		static void Remap(Object o, Dictionary<Object, Object> map) {
			for (System.Type t = o.GetType(); t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(o);
					Object found;
					if (v is Object && map.TryGetValue((Object)v, out found)) {
						f.SetValue(o, found);
					} else if (v is Object[]) {
						Object[] arr = (Object[])((Object[])v).Clone();
						bool changed = false;
						for (int i = 0; i < arr.Length; i++) {
							if ((object)arr[i] != null && map.TryGetValue(arr[i], out found)) { arr[i] = found; changed = true; }
						}
						if (changed) f.SetValue(o, arr);
					}
				}
			}
		}

		internal virtual void OnDestroyed() { destroyed = true; }
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Animation animation { get { return go.animation; } }
		public AudioSource audio { get { return go.audio; } }
		public Camera camera { get { return go.camera; } }
		public Light light { get { return GetComponent<Light>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public Component GetComponent(System.Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		// Lets a component give its clone fresh copies of the state it must not share.
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		internal override void OnCloned() { started = false; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool asset;
		Transform tr;

		public string tag = "Untagged";
		public int layer;
		public bool isStatic;
		public bool active = true;

		public GameObject(string name) {
			this.name = name;
			tr = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.scene) {
				// Matches the whole name only, so a path with slashes finds nothing, unlike Unity,
				// which also accepts a hierarchy path.
				if (go.active && !go.destroyed && go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// A tag that no object carries gives an empty array here, and FindGameObjectWithTag
			// gives null. Unity throws for a tag that is not defined in the project.
			return Engine.scene.FindAll(go => go.active && !go.destroyed && go.tag == tag).ToArray();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.go = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(System.Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found) {
			// Gathers components from inactive objects too, unlike Unity's GetComponentsInChildren
			// without arguments, which skips inactive ones.
			foreach (Component c in go.components) {
				if (c is T) found.Add((T)(object)c);
			}
			foreach (Transform child in go.tr.children) Collect(child.go, found);
		}

		public void SetActiveRecursively(bool state) {
			active = state;
			foreach (Transform child in tr.children) child.go.SetActiveRecursively(state);
		}

		internal override void OnDestroyed() {
			base.OnDestroyed();
			foreach (Component c in components) c.OnDestroyed();
			foreach (Transform child in tr.children.ToArray()) child.go.OnDestroyed();
			if (tr.par != null) tr.par.children.Remove(tr);
			Engine.scene.Remove(this);
		}
	}

	public class Transform : Component, IEnumerable {
		internal Transform par;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return par; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (par != null) par.children.Remove(this);
				par = value;
				if (par != null) par.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return par == null ? localPosition : par.position + par.rotation * localPosition; }
			set { localPosition = par == null ? value : Quaternion.Inverse(par.rotation) * (value - par.position); }
		}

		public Quaternion rotation {
			get { return par == null ? localRotation : Quaternion.Mul(par.rotation, localRotation); }
			set { localRotation = par == null ? value : Quaternion.Mul(Quaternion.Inverse(par.rotation), value); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public Transform Find(string name) {
			foreach (Transform child in children) {
				// Compares only the names of direct children, with no path search, unlike Unity,
				// which also accepts a path with slashes.
				if (child.name == name) return child;
			}
			return null;
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 worldPosition) {
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
			rotation = relativeTo == Space.Self ? Quaternion.Mul(rotation, q) : Quaternion.Mul(q, rotation);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }

		public void Translate(Vector3 translation, Space relativeTo) {
			position = position + (relativeTo == Space.Self ? rotation * translation : translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
