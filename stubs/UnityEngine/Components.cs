// Stand-in for the Unity engine: animation, audio (nothing sounds), renderers, lights, particles and GUI text.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode { Default, Once, Loop }

	/// <summary>A placeholder clip: a name and a length, no curves.</summary>
	public class AnimationClip : Object {
		internal float length;
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState {
		internal bool playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed = 1;
		public float time;
		public int layer;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

		public static implicit operator bool(AnimationState exists) { return (object)exists != null; }
		public static bool operator ==(AnimationState x, AnimationState y) { return ReferenceEquals(x, y); }
		public static bool operator !=(AnimationState x, AnimationState y) { return !ReferenceEquals(x, y); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Animation : Component, IEnumerable {
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName) {
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName });
		}

		public AnimationClip GetClip(string name) {
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		/// <summary>Plays a clip and stops the others of its layer; a clip already playing goes on.</summary>
		public bool Play(string animation) {
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState other in states) {
				if (other != s && other.layer == s.layer) Stop(other);
			}
			s.playing = true;
			return true;
		}

		/// <summary>
		/// Unlike Unity, where Blend fades the state's weight toward full over a short fade, this
		/// stub keeps no weights and only marks the state as playing.
		/// </summary>
		public void Blend(string animation) {
			AnimationState s = this[animation];
			if (s != null) s.playing = true;
		}

		public void Stop() { states.ForEach(Stop); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
		static void Stop(AnimationState s) { s.playing = false; s.time = 0; }

		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		internal void Advance(float dt) {
			foreach (AnimationState s in states) {
				if (!s.playing) continue;
				s.time += dt * s.speed;
				if (s.wrapMode == WrapMode.Loop) {
					if (s.length > 0) s.time = ((s.time % s.length) + s.length) % s.length;
				} else if (s.time > s.length || s.time < 0) {
					Stop(s);
				}
			}
		}

		internal override void OnCloned() {
			List<AnimationState> copies = new List<AnimationState>();
			foreach (AnimationState s in states) copies.Add(s.Copy());
			states = copies;
		}
	}

	/// <summary>A placeholder sound: a name and a length of one second, nothing to hear.</summary>
	public class AudioClip : Object {
		internal float length = 1;
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>Keeps what it is told to play, until a clip that does not loop has run its length; nothing sounds.</summary>
	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		AudioClip sounding;
		float time;
		public bool isPlaying { get { return sounding; } }

		public void Play() { Begin(clip); }
		public void Stop() { sounding = null; }
		/// <summary>
		/// Unlike Unity, where a one-shot plays over the source's clip without stopping it and
		/// never loops, here it replaces whatever is sounding, and with loop set it keeps sounding.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { Begin(clip); }
		void Begin(AudioClip c) { sounding = c; time = 0; }

		internal void Advance(float dt) {
			if (!sounding || AudioListener.pause) return;
			time += dt;
			if (!loop && time >= sounding.length) sounding = null;
		}

		/// <summary>For the host: whether the listener is paused or muted, then each sound playing, as "Sound CLIP on OBJECT".</summary>
		public static List<string> Playing() {
			List<string> heard = new List<string>();
			if (AudioListener.pause) heard.Add("Audio paused");
			if (AudioListener.volume == 0) heard.Add("Audio muted");
			foreach (AudioSource a in Engine.Components<AudioSource>()) {
				if (a.isPlaying) heard.Add("Sound " + a.sounding.name + " on " + a.go.name);
			}
			return heard;
		}
	}

	public class AudioListener : Behaviour {
		public static bool pause;
		public static float volume = 1;
	}

	public class Material {
		public Color color = Color.white;
	}

	public class Renderer : Component {
		public Material material = new Material();
		internal override void OnCloned() { material = new Material { color = material.color }; }
	}

	public class Light : Behaviour {
		public Color color = Color.white;
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
	}

	public class GUIText : Behaviour {
		public string text = "";
		public Material material = new Material();
	}
}
