// Stand-in for the Unity engine: Physics (the fixed-step simulation of rigidbodies, a ground plane, raycasts,
// trigger messages), RaycastHit and LayerMask. Written for this project from how the game's scripts call it.
// Solid colliders only meet the ground plane; they pass through each other (no script needs OnCollision*).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		const float DefaultGroundFriction = 0.05f;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// Host setting: height of the ground plane (y) that bodies rest on and raycasts hit.
		public static float GroundHeight { get; set; }

		/// Host setting: the collider a raycast hit on the ground reports (null if none). It stands for the
		/// plane only: its own shape takes no part in raycasts, triggers or contacts.
		public static Collider GroundCollider { get; set; }

		/// Host setting: the layer raycasts see the ground on, for their layer masks ("Terrain" by default).
		public static int GroundLayer { get; set; } = LayerMask.NameToLayer("Terrain");

		/// Host setting: friction coefficient of the ground (low: the airplane rolls on its wheels).
		public static float GroundFriction { get; set; } = DefaultGroundFriction;

		/// Fixed steps simulated so far.
		internal static int stepCount;

		static List<ColliderPair> _pairs = new List<ColliderPair>();

		/// Back to the start settings, forgetting the trigger contacts.
		public static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			GroundHeight = 0;
			GroundCollider = null;
			GroundLayer = LayerMask.NameToLayer("Terrain");
			GroundFriction = DefaultGroundFriction;
			_pairs.Clear();
		}

		// ---- Raycasts ----

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
		}

		/// Nearest hit along the ray among the live solid colliders and the ground. A ray that starts inside
		/// a collider does not hit it.
		static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Vector3 u = direction.normalized;
			if (u.sqrMagnitude == 0 || !(maxDistance >= 0)) return false;
			float best = maxDistance;
			bool found = false;

			if (InMask(GroundLayer, layerMask) && u.y < 0 && origin.y > GroundHeight)
			{
				float t = (origin.y - GroundHeight) / -u.y;
				if (t <= best)
				{
					best = t;
					found = true;
					Collider ground = GroundCollider;
					Vector3 point = origin + u * t;
					point.y = GroundHeight;
					hitInfo = new RaycastHit(point, Vector3.up, t, ground ? ground : null);
				}
			}

			foreach (Collider c in LiveColliders())
			{
				if (c.isTrigger || !InMask(c.gameObject.layer, layerMask)) continue;
				float t;
				Vector3 normal;
				if (!Geometry.RayShape(c.Shape(), origin, u, out t, out normal) || t > best) continue;
				best = t;
				found = true;
				hitInfo = new RaycastHit(origin + u * t, normal, t, c);
			}
			return found;
		}

		static bool InMask(int layer, int mask) { return layer >= 0 && layer < 32 && (mask & (1 << layer)) != 0; }

		/// The colliders that take part now: enabled, alive, active in the hierarchy (not the ground's).
		internal static List<Collider> LiveColliders()
		{
			var list = new List<Collider>();
			Collider ground = GroundCollider;
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component comp in go.components)
					if (comp is Collider c && c.Live && !ReferenceEquals(c, ground)) list.Add(c);
			}
			return list;
		}

		// ---- The fixed step ----

		/// One fixed step: moves the bodies, keeps them above the ground, then sends the trigger messages.
		internal static void Simulate(float dt)
		{
			stepCount++;
			if (dt <= 0) return;
			var bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component comp in go.components)
					if (comp is Rigidbody rb && !rb.destroyed) bodies.Add(rb);
			}
			foreach (Rigidbody rb in bodies)
			{
				if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
				rb.Step(dt, gravity);
				rb.GroundContact(GroundHeight, GroundFriction);
			}
			UpdateTriggers();
		}

		struct Entry
		{
			public Collider collider;
			public Rigidbody body;
			public WorldShape shape;
			public Bounds bounds;
		}

		/// Two colliders in touch, the one with the lower instance id first.
		struct ColliderPair : IEquatable<ColliderPair>
		{
			public readonly Collider a, b;

			public ColliderPair(Collider x, Collider y)
			{
				if (x.GetInstanceID() <= y.GetInstanceID()) { a = x; b = y; }
				else { a = y; b = x; }
			}

			public bool Equals(ColliderPair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override bool Equals(object o) { return o is ColliderPair p && Equals(p); }
			public override int GetHashCode() { return a.GetInstanceID() * 397 ^ b.GetInstanceID(); }
		}

		static void UpdateTriggers()
		{
			var entries = new List<Entry>();
			foreach (Collider c in LiveColliders())
			{
				WorldShape s = c.Shape();
				entries.Add(new Entry { collider = c, body = c.attachedRigidbody, shape = s, bounds = s.bounds });
			}

			// Pairs with a trigger in them and a rigidbody on at least one side.
			var now = new List<ColliderPair>();
			for (int i = 0; i < entries.Count; i++)
			{
				Entry p = entries[i];
				if (p.body == null) continue;
				for (int j = 0; j < entries.Count; j++)
				{
					if (j == i) continue;
					Entry q = entries[j];
					if (q.body != null && j < i) continue;   // that pair was seen from q's side
					if (!p.collider.isTrigger && !q.collider.isTrigger) continue;
					if (ReferenceEquals(p.body, q.body) || ReferenceEquals(p.collider.gameObject, q.collider.gameObject)) continue;
					if (!p.bounds.Intersects(q.bounds) || !Geometry.Overlap(p.shape, q.shape)) continue;
					now.Add(new ColliderPair(p.collider, q.collider));
				}
			}

			var before = new HashSet<ColliderPair>(_pairs);
			var current = new HashSet<ColliderPair>(now);
			List<ColliderPair> previous = _pairs;
			_pairs = now;

			foreach (ColliderPair pair in previous)
				if (!current.Contains(pair))
				{
					// Ended: tell each side that is still there.
					if (pair.a.Live) Tell(pair.a, "OnTriggerExit", pair.b);
					if (pair.b.Live) Tell(pair.b, "OnTriggerExit", pair.a);
				}
			foreach (ColliderPair pair in now)
				if (!before.Contains(pair))
				{
					Tell(pair.a, "OnTriggerEnter", pair.b);
					Tell(pair.b, "OnTriggerEnter", pair.a);
				}
			foreach (ColliderPair pair in now)
				if (before.Contains(pair))
				{
					Tell(pair.a, "OnTriggerStay", pair.b);
					Tell(pair.b, "OnTriggerStay", pair.a);
				}
		}

		/// Sends the message to the scripts on the collider's object and, when the rigidbody is on a parent,
		/// on the rigidbody's object too. Disabled scripts get it as well, as in Unity.
		static void Tell(Collider self, string message, Collider other)
		{
			GameObject go = self.gameObject;
			Rigidbody rb = self.destroyed ? null : self.attachedRigidbody;
			SendTo(go, message, other);
			if (rb != null && !ReferenceEquals(rb.gameObject, go)) SendTo(rb.gameObject, message, other);
		}

		static void SendTo(GameObject go, string message, Collider other)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList())
				if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Engine.SendArgument(c, message, other);
		}
	}

	public struct RaycastHit
	{
		Vector3 _point;
		Vector3 _normal;
		float _distance;
		Collider _collider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			_point = point;
			_normal = normal;
			_distance = distance;
			_collider = collider;
		}

		public Vector3 point { get { return _point; } set { _point = value; } }
		public Collider collider { get { return _collider; } }
	}

	/// A set of layers as bits. Layer names: Unity's built-in ones plus "Terrain" on 9 (8 is left free: the
	/// mission areas' raycast mask leaves 8 out, so the ground must not be there).
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] _names = NewNames();

		static string[] NewNames()
		{
			var names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[9] = "Terrain";
			return names;
		}

		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			return Array.IndexOf(_names, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	/// Shape geometry for the physics stand-in: ray hits, overlaps and closest points.
	internal static class Geometry
	{
		const float Eps = 1e-9f;

		/// First point where the ray (unit direction u) enters the shape; false when it misses or starts inside.
		public static bool RayShape(WorldShape s, Vector3 o, Vector3 u, out float t, out Vector3 normal)
		{
			return s.isBox ? RayBox(s, o, u, out t, out normal) : RayCapsule(s.a, s.b, s.radius, o, u, out t, out normal);
		}

		static bool RayBox(WorldShape s, Vector3 o, Vector3 u, out float t, out Vector3 normal)
		{
			t = 0;
			normal = Vector3.zero;
			Vector3 d = o - s.center;
			Vector3[] axes = { s.ax, s.ay, s.az };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				float h = s.half[i];
				float po = Vector3.Dot(d, axes[i]);
				float pu = Vector3.Dot(u, axes[i]);
				if (Math.Abs(po) > h) inside = false;
				if (Math.Abs(pu) < Eps)
				{
					if (Math.Abs(po) > h) return false;
					continue;
				}
				float t1 = (-h - po) / pu, t2 = (h - po) / pu;
				float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
				if (enter > tmin)
				{
					tmin = enter;
					enterAxis = i;
					enterSign = pu > 0 ? -1f : 1f;
				}
				tmax = Math.Min(tmax, exit);
			}
			if (inside || enterAxis < 0 || tmin > tmax || tmax < 0 || tmin < 0) return false;
			t = tmin;
			normal = axes[enterAxis] * enterSign;
			return true;
		}

		static bool RayCapsule(Vector3 a, Vector3 b, float r, Vector3 o, Vector3 u, out float t, out Vector3 normal)
		{
			t = float.PositiveInfinity;
			normal = Vector3.zero;
			if ((o - ClosestOnSegment(o, a, b)).sqrMagnitude <= r * r) return false;
			bool hit = false;
			Vector3 axis = b - a;
			float len = axis.magnitude;
			if (len > 1e-6f)
			{
				Vector3 d = axis / len;
				Vector3 m = o - a;
				Vector3 up = u - d * Vector3.Dot(u, d);
				Vector3 mp = m - d * Vector3.Dot(m, d);
				float A = Vector3.Dot(up, up), B = 2f * Vector3.Dot(mp, up), C = Vector3.Dot(mp, mp) - r * r;
				float disc = B * B - 4f * A * C;
				if (A > Eps && disc >= 0)
				{
					float tc = (-B - (float)Math.Sqrt(disc)) / (2f * A);
					float along = Vector3.Dot(m + u * tc, d);
					if (tc >= 0 && along >= 0 && along <= len)
					{
						t = tc;
						normal = (o + u * tc - (a + d * along)).normalized;
						hit = true;
					}
				}
			}
			float ts;
			if (RaySphere(a, r, o, u, out ts) && ts < t) { t = ts; normal = (o + u * ts - a).normalized; hit = true; }
			if (RaySphere(b, r, o, u, out ts) && ts < t) { t = ts; normal = (o + u * ts - b).normalized; hit = true; }
			return hit;
		}

		static bool RaySphere(Vector3 c, float r, Vector3 o, Vector3 u, out float t)
		{
			t = 0;
			Vector3 m = o - c;
			float B = Vector3.Dot(m, u), C = Vector3.Dot(m, m) - r * r;
			if (C > 0 && B > 0) return false;
			float disc = B * B - C;
			if (disc < 0) return false;
			t = -B - (float)Math.Sqrt(disc);
			return t >= 0;
		}

		/// True when the two shapes touch or overlap.
		public static bool Overlap(WorldShape p, WorldShape q)
		{
			if (!p.isBox && !q.isBox)
			{
				Vector3 c1, c2;
				SegmentSegment(p.a, p.b, q.a, q.b, out c1, out c2);
				float r = p.radius + q.radius;
				return (c1 - c2).sqrMagnitude <= r * r;
			}
			if (p.isBox && q.isBox) return BoxBox(p, q);
			WorldShape box = p.isBox ? p : q, round = p.isBox ? q : p;
			return SegmentBoxDistance(round.a, round.b, box) <= round.radius;
		}

		public static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l2 = ab.sqrMagnitude;
			if (l2 < Eps) return a;
			float s = Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
			return a + ab * s;
		}

		/// Closest points of segments p1-q1 and p2-q2.
		static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= Eps && e <= Eps) { c1 = p1; c2 = p2; return; }
			if (a <= Eps)
			{
				s = 0;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= Eps)
				{
					t = 0;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > Eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0) { t = 0; s = Mathf.Clamp01(-c / a); }
					else if (t > 1) { t = 1; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		static Vector3 ClosestOnBox(Vector3 p, WorldShape box)
		{
			Vector3 d = p - box.center;
			return box.center
				+ box.ax * Mathf.Clamp(Vector3.Dot(d, box.ax), -box.half.x, box.half.x)
				+ box.ay * Mathf.Clamp(Vector3.Dot(d, box.ay), -box.half.y, box.half.y)
				+ box.az * Mathf.Clamp(Vector3.Dot(d, box.az), -box.half.z, box.half.z);
		}

		/// Distance from segment a-b to the box (0 when they meet).
		static float SegmentBoxDistance(Vector3 a, Vector3 b, WorldShape box)
		{
			if (SegmentCrossesBox(a, b, box)) return 0f;
			// Alternate between the two convex sets; it settles on their nearest points.
			Vector3 s = (a + b) * 0.5f, p = ClosestOnBox(s, box);
			for (int i = 0; i < 24; i++)
			{
				s = ClosestOnSegment(p, a, b);
				Vector3 next = ClosestOnBox(s, box);
				if ((next - p).sqrMagnitude < 1e-12f) { p = next; break; }
				p = next;
			}
			return (p - s).magnitude;
		}

		static bool SegmentCrossesBox(Vector3 a, Vector3 b, WorldShape box)
		{
			Vector3 d = a - box.center, u = b - a;
			Vector3[] axes = { box.ax, box.ay, box.az };
			float t0 = 0, t1 = 1;
			for (int i = 0; i < 3; i++)
			{
				float h = box.half[i], po = Vector3.Dot(d, axes[i]), pu = Vector3.Dot(u, axes[i]);
				if (Math.Abs(pu) < Eps)
				{
					if (Math.Abs(po) > h) return false;
					continue;
				}
				float e1 = (-h - po) / pu, e2 = (h - po) / pu;
				t0 = Math.Max(t0, Math.Min(e1, e2));
				t1 = Math.Min(t1, Math.Max(e1, e2));
				if (t0 > t1) return false;
			}
			return true;
		}

		/// Separating-axis test of two oriented boxes.
		static bool BoxBox(WorldShape p, WorldShape q)
		{
			Vector3[] pa = { p.ax, p.ay, p.az }, qa = { q.ax, q.ay, q.az };
			Vector3 between = q.center - p.center;
			var axes = new List<Vector3>(15);
			axes.AddRange(pa);
			axes.AddRange(qa);
			foreach (Vector3 x in pa)
				foreach (Vector3 y in qa)
				{
					Vector3 c = Vector3.Cross(x, y);
					if (c.sqrMagnitude > 1e-8f) axes.Add(c);
				}
			foreach (Vector3 l in axes)
			{
				float rp = p.half.x * Math.Abs(Vector3.Dot(l, p.ax)) + p.half.y * Math.Abs(Vector3.Dot(l, p.ay)) + p.half.z * Math.Abs(Vector3.Dot(l, p.az));
				float rq = q.half.x * Math.Abs(Vector3.Dot(l, q.ax)) + q.half.y * Math.Abs(Vector3.Dot(l, q.ay)) + q.half.z * Math.Abs(Vector3.Dot(l, q.az));
				if (Math.Abs(Vector3.Dot(l, between)) > rp + rq) return false;
			}
			return true;
		}
	}
}
