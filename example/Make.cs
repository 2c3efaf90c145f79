using UnityEngine;

/// <summary>
/// What the scene files would hold: objects, their components and blank placeholder art.
/// </summary>
public static class Make {
	/// <summary>A new scene object at a world position, under a parent when one is given.</summary>
	public static GameObject Thing(string name, Vector3 position, Transform parent = null, string tag = null) {
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>A template the scripts instantiate: it stays out of the scene.</summary>
	public static GameObject Template(GameObject go) {
		return Engine.MakeAsset(go);
	}

	public static BoxCollider Box(GameObject go, Vector3 size, bool isTrigger = false) {
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = isTrigger;
		return c;
	}

	/// <summary>Blank placeholder art.</summary>
	public static Texture Image(string name) { return new Texture(name, 32, 32); }
	public static AudioClip Sound(string name) { return new AudioClip(name); }
	public static Font Font(string name) { return new Font(name); }

	/// <summary>An Animation holding placeholder clips of the given names, each one second long.</summary>
	public static Animation Clips(GameObject go, params string[] names) {
		Animation a = go.AddComponent<Animation>();
		foreach (string n in names) a.AddClip(new AnimationClip(n, 1), n);
		return a;
	}

	/// <summary>A verb, as a usage entry of the inspector.</summary>
	public static UsageInfo Verb(string displayVerb, string usageName, string usageParams = "") {
		UsageInfo u = new UsageInfo();
		u.displayVerb = displayVerb;
		u.usageName = usageName;
		u.usageParams = usageParams;
		u.messageAfterUsage = "";
		u.setFlag = "";
		u.requireFlag = "";
		u.requireItemID = "";
		return u;
	}
}
