// Stand-in for the Unity engine: plain physics (flat ground, or the host's ponds, boxes and spheres, triggers) and perspective cameras.
using System.Collections.Generic;

namespace UnityEngine {
	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

	/// <summary>An axis-aligned box (or a sphere) at the object's world position plus center; rotation and scale are ignored.</summary>
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 center;

		internal Vector3 WorldCenter { get { return transform.position + center; } }
		internal virtual Vector3 Half { get { return Vector3.zero; } }
		internal virtual float Radius { get { return -1; } }
		internal bool Live { get { return this && go && go.active; } }
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
		internal override Vector3 Half { get { return new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)) * 0.5f; } }
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
		internal override Vector3 Half { get { return new Vector3(radius, radius, radius); } }
		internal override float Radius { get { return radius; } }
	}

	/// <summary>Collides as an upright box, radius*2 wide and height tall; the default center stands it on the ground at its position.</summary>
	public class CharacterController : Collider {
		public float radius = 0.5f;
		public float height = 2;

		public CharacterController() { center = new Vector3(0, 1, 0); }

		internal override Vector3 Half { get { return new Vector3(radius, height * 0.5f, radius); } }

		/// <summary>Moves along x, z, then y; each axis stops at the ground and at solid colliders of other objects.</summary>
		public CollisionFlags Move(Vector3 motion) {
			CollisionFlags flags = CollisionFlags.None;
			if (!Live) return flags;
			List<Collider> solids = new List<Collider>();
			foreach (Collider c in Physics.Colliders()) {
				// One it already overlaps does not hold it, so it can get out.
				if (!c.isTrigger && Physics.Others(this, c) && !Physics.Overlap(this, c)) solids.Add(c);
			}
			List<Collider> hits = new List<Collider>();
			float[] d = { motion.x, motion.y, motion.z };
			foreach (int axis in new[] { 0, 2, 1 }) {
				Vector3 c = WorldCenter, h = Half;
				float allowed = d[axis];
				Collider blocker = null;
				bool below = false;
				foreach (Collider s in solids) {
					Vector3 sc = s.WorldCenter, sh = s.Half;
					bool across = true;
					for (int k = 0; k < 3; k++) {
						if (k != axis && System.Math.Abs(Physics.Get(c, k) - Physics.Get(sc, k)) >= Physics.Get(h, k) + Physics.Get(sh, k) - Physics.eps) across = false;
					}
					if (!across) continue;
					if (d[axis] > 0) {
						float gap = Physics.Get(sc, axis) - Physics.Get(sh, axis) - Physics.Get(c, axis) - Physics.Get(h, axis);
						if (gap >= -Physics.eps && gap < allowed) { allowed = System.Math.Max(gap, 0); blocker = s; }
					} else if (d[axis] < 0) {
						float gap = Physics.Get(sc, axis) + Physics.Get(sh, axis) - Physics.Get(c, axis) + Physics.Get(h, axis);
						if (gap <= Physics.eps && gap > allowed) { allowed = System.Math.Min(gap, 0); blocker = s; }
					}
				}
				if (axis == 1) {
					float bottom = c.y - h.y - Physics.groundHeight(c.x, c.z);
					if (bottom + allowed < Physics.eps && (d[1] < 0 || bottom < 0)) {
						allowed = -bottom; blocker = null; below = d[1] <= 0;
					}
				}
				if (allowed != 0) transform.position = transform.position + Physics.Axis(axis, allowed);
				if (below) flags |= CollisionFlags.Below;
				if (blocker != null) {
					flags |= axis != 1 ? CollisionFlags.Sides : d[1] < 0 ? CollisionFlags.Below : CollisionFlags.Above;
					if (!hits.Contains(blocker)) hits.Add(blocker);
				}
			}
			foreach (Collider hit in hits) {
				if (hit.Live) Engine.Send(go, "OnControllerColliderHit", new ControllerColliderHit { gameObject = hit.go, collider = hit, controller = this });
			}
			if (Live) Physics.CheckTriggers(this);
			return flags;
		}
	}

	public class Rigidbody : Component {
		public float mass = 1;
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;

		/// <summary>A force along the body's own axes, applied for one fixed step.</summary>
		public void AddRelativeForce(Vector3 force) {
			velocity = velocity + transform.rotation * force * (Time.fixedDeltaTime / mass);
		}

		internal Collider[] Colliders() {
			return System.Array.FindAll(go.GetComponentsInChildren<Collider>(), c => c.Live);
		}

		internal void Step(float dt) {
			if (!isKinematic) {
				if (useGravity) velocity.y -= 9.81f * dt;
				Vector3 move = velocity * dt;
				// Short sub-steps, so a fast body does not jump over a thin collider.
				int n = System.Math.Min(50, System.Math.Max(1, (int)System.Math.Ceiling(move.Magnitude() / 0.1f)));
				for (int i = 0; i < n && go.active && !destroyed; i++) {
					transform.position = transform.position + move * (1f / n);
					Ground();
					Physics.CheckContacts(this);
				}
			} else Physics.CheckContacts(this);
		}

		void Ground() {
			float bottom = float.MaxValue;
			foreach (Collider c in Colliders()) bottom = System.Math.Min(bottom, c.WorldCenter.y - c.Half.y);
			if (bottom == float.MaxValue) bottom = transform.position.y;
			bottom -= Physics.groundHeight(transform.position.x, transform.position.z);
			if (bottom >= 0) return;
			transform.position = transform.position + new Vector3(0, -bottom, 0);
			if (velocity.y < 0) velocity.y = 0;
		}
	}

	public class Collision {
		public GameObject gameObject;
		public Collider collider;
	}

	public class ControllerColliderHit {
		public GameObject gameObject;
		public Collider collider;
		public CharacterController controller;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct Ray {
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.Normalized(); }
		public Vector3 origin { get { return o; } set { o = value; } }
		public Vector3 direction { get { return d; } set { d = value.Normalized(); } }
		public Vector3 GetPoint(float distance) { return o + d * distance; }
	}

	public static class Physics {
		internal const float eps = 1e-4f;

		/// <summary>The ground's height at a point: flat at 0 unless the host digs a pond.</summary>
		public static System.Func<float, float, float> groundHeight = (x, z) => 0;

		// The contacts and trigger overlaps that hold now; a and b get the messages through ga and gb.
		class Pair { public Collider a, b; public GameObject ga, gb; public bool trigger; }
		static List<Pair> pairs = new List<Pair>();

		/// <summary>The nearest collider (triggers too) of an active object on a layer in the mask along the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (Collider c in Colliders()) {
				if ((layerMask & (1 << c.go.layer)) == 0) continue;
				float t;
				if (!Hit(ray, c, out t) || t > best) continue;
				best = t; found = true;
				hitInfo.collider = c; hitInfo.distance = t; hitInfo.point = ray.GetPoint(t);
			}
			return found;
		}


		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) {
			return Raycast(new Ray(start, end - start), out hitInfo, (end - start).Magnitude(), layerMask);
		}

		internal static void Step() {
			Prune();
			foreach (Rigidbody rb in Engine.Components<Rigidbody>()) {
				if (rb && rb.go.active) rb.Step(Time.fixedDeltaTime);
			}
			// Triggers that moved (or were made) onto a controller.
			foreach (CharacterController cc in Engine.Components<CharacterController>()) {
				if (cc.Live) CheckTriggers(cc);
			}
		}

		internal static List<Collider> Colliders() { return Engine.Components<Collider>().FindAll(c => c.Live); }

		internal static void CheckTriggers(CharacterController mover) {
			Prune();
			foreach (Collider other in Colliders()) {
				if (other.isTrigger && Others(mover, other)) Update(mover, other, mover.go, true);
			}
			Leave(mover);
		}

		internal static void CheckContacts(Rigidbody rb) {
			Prune();
			Collider[] mine = rb.Colliders();
			foreach (Collider m in mine) {
				foreach (Collider other in Colliders()) {
					if (m.Live && Others(rb.go, other)) Update(m, other, rb.go, m.isTrigger || other.isTrigger);
				}
				Leave(m);
			}
		}

		// Starts a pair on first overlap, with OnTriggerEnter or OnCollisionEnter to both objects; ends one that no longer overlaps.
		static void Update(Collider m, Collider other, GameObject receiver, bool trigger) {
			if (!m.Live || !other.Live) return;
			Pair p = Find(m, other);
			bool over = Overlap(m, other);
			if (over && p == null) {
				pairs.Add(new Pair { a = m, b = other, ga = receiver, gb = other.go, trigger = trigger });
				if (trigger) {
					Engine.Send(other.go, "OnTriggerEnter", m);
					Engine.Send(receiver, "OnTriggerEnter", other);
				} else {
					Engine.Send(receiver, "OnCollisionEnter", new Collision { gameObject = other.go, collider = other });
					Engine.Send(other.go, "OnCollisionEnter", new Collision { gameObject = receiver, collider = m });
				}
			} else if (!over && p != null) End(p);
		}

		// Ends the pairs of a collider that no longer overlap.
		static void Leave(Collider m) {
			foreach (Pair p in pairs.ToArray()) {
				if ((p.a == m || p.b == m) && pairs.Contains(p) && !Overlap(p.a, p.b)) End(p);
			}
		}

		static void End(Pair p) {
			pairs.Remove(p);
			if (!p.trigger || !p.a.Live || !p.b.Live) return;
			Engine.Send(p.gb, "OnTriggerExit", p.a);
			Engine.Send(p.ga, "OnTriggerExit", p.b);
		}

		static Pair Find(Collider x, Collider y) {
			foreach (Pair p in pairs) {
				if (p.a == x && p.b == y || p.a == y && p.b == x) return p;
			}
			return null;
		}

		// Destroyed or inactive objects leave their pairs without a message.
		static void Prune() {
			pairs.RemoveAll(p => !p.a.Live || !p.b.Live || !p.ga || !p.ga.active || !p.gb || !p.gb.active);
		}

		// Another object's collider: not the mover itself nor one in the mover's hierarchy (its children).
		internal static bool Others(Collider mover, Collider other) { return other != mover && Others(mover.go, other); }

		internal static bool Others(GameObject mover, Collider other) { return Others(mover, other.transform); }

		internal static bool Others(GameObject mover, Transform other) {
			for (Transform t = other; t != null; t = t.parent) {
				if (t == mover.transform) return false;
			}
			return true;
		}

		internal static bool Overlap(Collider a, Collider b) {
			Vector3 ca = a.WorldCenter, cb = b.WorldCenter;
			float ra = a.Radius, rb = b.Radius;
			if (ra >= 0 && rb >= 0) return (ca - cb).Magnitude() < ra + rb - eps;
			if (ra >= 0 || rb >= 0) {
				Vector3 s = ra >= 0 ? ca : cb, bc = ra >= 0 ? cb : ca, bh = ra >= 0 ? b.Half : a.Half;
				float r = ra >= 0 ? ra : rb;
				Vector3 closest = new Vector3(Mathf.Clamp(s.x, bc.x - bh.x, bc.x + bh.x), Mathf.Clamp(s.y, bc.y - bh.y, bc.y + bh.y), Mathf.Clamp(s.z, bc.z - bh.z, bc.z + bh.z));
				return (s - closest).Magnitude() < r - eps;
			}
			Vector3 ha = a.Half, hb = b.Half;
			for (int k = 0; k < 3; k++) {
				if (System.Math.Abs(Get(ca, k) - Get(cb, k)) >= Get(ha, k) + Get(hb, k) - eps) return false;
			}
			return true;
		}

		// Where the ray enters the collider, at t >= 0; a ray that starts inside does not hit it.
		static bool Hit(Ray ray, Collider c, out float t) {
			Vector3 o = ray.origin, d = ray.direction, cc = c.WorldCenter;
			t = 0;
			if (c.Radius >= 0) {
				Vector3 oc = o - cc;
				float b = Vector3.Dot(oc, d), q = Vector3.Dot(oc, oc) - c.Radius * c.Radius;
				if (q <= 0) return false;
				float disc = b * b - q;
				if (disc < 0) return false;
				t = -b - System.MathF.Sqrt(disc);
				return t >= 0;
			}
			Vector3 h = c.Half;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int k = 0; k < 3; k++) {
				float ok = Get(o, k), dk = Get(d, k), lo = Get(cc, k) - Get(h, k), hi = Get(cc, k) + Get(h, k);
				if (System.Math.Abs(dk) < 1e-8f) {
					if (ok < lo || ok > hi) return false;
					continue;
				}
				float t1 = (lo - ok) / dk, t2 = (hi - ok) / dk;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tmin = System.Math.Max(tmin, t1);
				tmax = System.Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = tmin;
			return tmin > 0;
		}

		internal static float Get(Vector3 v, int k) { return k == 0 ? v.x : k == 1 ? v.y : v.z; }
		internal static Vector3 Axis(int k, float v) { return new Vector3(k == 0 ? v : 0, k == 1 ? v : 0, k == 2 ? v : 0); }
	}

	/// <summary>A perspective camera: vertical fieldOfView, aspect Screen.width / Screen.height. It renders nothing.</summary>
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];
		public RenderTexture targetTexture;
		public float pixelHeight { get { return Screen.height; } }

		public static Camera main {
			get {
				foreach (Camera c in Engine.Components<Camera>()) {
					if (c.enabled && c.go.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public void Render() { }

		float TanHalf { get { return System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The ray from the camera through a pixel (origin bottom-left).</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
			Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		/// <summary>Pixels from the bottom-left, and z the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = System.Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			float nx = local.x / (z * TanHalf * Aspect), ny = local.y / (z * TanHalf);
			return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, local.z);
		}

		/// <summary>For the host: each object with a collider, a renderer or an emitting particle emitter in view of an enabled screen camera,
		/// as "NAME at (X, Y)" in GUI coordinates (origin top-left), with its renderer's colour where it is not white and "emitting" where it emits.</summary>
		public static List<string> VisibleObjects() {
			List<string> seen = new List<string>();
			foreach (Camera cam in Engine.Components<Camera>()) {
				if (!cam.enabled || cam.targetTexture != null) continue;
				foreach (GameObject go in Engine.scene.ToArray()) {
					if (!go.active || go.destroyed || !Physics.Others(cam.go, go.transform)) continue;
					if ((cam.cullingMask & (1 << go.layer)) == 0) continue;
					Renderer r = go.GetComponent<Renderer>();
					ParticleEmitter e = go.GetComponent<ParticleEmitter>();
					bool emitting = e != null && e.emit;
					if (go.GetComponent<Collider>() == null && r == null && !emitting) continue;
					Vector3 p = cam.WorldToScreenPoint(go.transform.position);
					if (p.z <= 0 || p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) continue;
					string line = go.name + " at (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(Screen.height - p.y) + ")";
					if (r != null && r.material.color != Color.white) line += " color=" + r.material.color;
					if (emitting) line += " emitting";
					if (!seen.Contains(line)) seen.Add(line);
				}
			}
			return seen;
		}
	}
}
