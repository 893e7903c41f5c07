// Stand-in for the Unity engine: colliders (Collider, SphereCollider, BoxCollider, CapsuleCollider) as simple
// world-space shapes for raycasts, trigger overlaps and ground contact, and the 2D Collider2D / BoxCollider2D
// that the UI scripts read bounds from. Written for this project from how the game's scripts call it.
using System;

namespace UnityEngine
{
	/// A collider's shape in world space: a segment a-b swollen by a radius (a sphere when a == b, a capsule
	/// otherwise), or an oriented box.
	internal struct WorldShape
	{
		public bool isBox;
		public Vector3 a, b;
		public float radius;
		public Vector3 center;
		public Vector3 ax, ay, az;   // the box's unit axes
		public Vector3 half;         // the box's half extents along them

		public static WorldShape Capsule(Vector3 a, Vector3 b, float radius)
		{
			return new WorldShape { a = a, b = b, radius = radius, center = (a + b) * 0.5f };
		}

		public static WorldShape Box(Vector3 center, Quaternion rotation, Vector3 half)
		{
			return new WorldShape
			{
				isBox = true, center = center, half = half,
				ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward,
			};
		}

		public Bounds bounds
		{
			get
			{
				if (!isBox)
				{
					var r = new Vector3(radius, radius, radius);
					var bb = new Bounds(a, Vector3.zero);
					bb.SetMinMax(Min(a, b) - r, Max(a, b) + r);
					return bb;
				}
				var e = new Vector3(
					Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
					Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
					Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
				return new Bounds(center, e * 2f);
			}
		}

		/// The shape's points nearest the ground, for the ground contact: the bottom of each end sphere, or
		/// the box's corners.
		public Vector3[] LowPoints()
		{
			if (!isBox)
			{
				var down = new Vector3(0, radius, 0);
				return a == b ? new[] { a - down } : new[] { a - down, b - down };
			}
			var pts = new Vector3[8];
			int i = 0;
			for (int sx = -1; sx <= 1; sx += 2)
				for (int sy = -1; sy <= 1; sy += 2)
					for (int sz = -1; sz <= 1; sz += 2)
						pts[i++] = center + ax * (sx * half.x) + ay * (sy * half.y) + az * (sz * half.z);
			return pts;
		}

		/// Volume, for the automatic centre of mass.
		public float volume
		{
			get
			{
				if (isBox) return 8f * half.x * half.y * half.z;
				float r3 = radius * radius * radius;
				return 4f / 3f * Mathf.PI * r3 + Mathf.PI * radius * radius * (b - a).magnitude;
			}
		}

		static Vector3 Min(Vector3 p, Vector3 q) { return new Vector3(Math.Min(p.x, q.x), Math.Min(p.y, q.y), Math.Min(p.z, q.z)); }
		static Vector3 Max(Vector3 p, Vector3 q) { return new Vector3(Math.Max(p.x, q.x), Math.Max(p.y, q.y), Math.Max(p.z, q.z)); }
	}

	/// Base of the 3D colliders. The plain type has no extent (a point at the transform).
	public class Collider : Component
	{
		bool _enabled = true;
		bool _isTrigger;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }

		/// The rigidbody this collider moves with: on its own object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// World-space axis-aligned box around the collider.
		public Bounds bounds { get { return Shape().bounds; } }

		/// True when the collider takes part in physics now: enabled, alive and active in the hierarchy.
		internal bool Live { get { return _enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

		internal virtual WorldShape Shape() { return WorldShape.Capsule(transform.position, transform.position, 0f); }

		internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class SphereCollider : Collider
	{
		Vector3 _center;
		float _radius = 0.5f;

		public float radius { get { return _radius; } set { _radius = value; } }

		internal override WorldShape Shape()
		{
			Vector3 c = transform.TransformPoint(_center);
			return WorldShape.Capsule(c, c, Math.Abs(_radius) * MaxAbs(transform.lossyScale));
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _center;
		Vector3 _size = Vector3.one;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _size; } set { _size = value; } }

		internal override WorldShape Shape()
		{
			return WorldShape.Box(transform.TransformPoint(_center), transform.rotation,
				Vector3.Scale(Abs(_size), Abs(transform.lossyScale)) * 0.5f);
		}
	}

	public class CapsuleCollider : Collider
	{
		Vector3 _center;
		float _radius = 0.5f;
		float _height = 2f;
		int _direction = 1;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public float radius { get { return _radius; } set { _radius = value; } }
		public float height { get { return _height; } set { _height = value; } }

		/// The axis the capsule lies along, in local space: 0 = X, 1 = Y, 2 = Z.
		public int direction { get { return _direction; } set { _direction = value; } }

		internal override WorldShape Shape()
		{
			int d = Math.Max(0, Math.Min(2, _direction));
			Vector3 scale = Abs(transform.lossyScale);
			float along = scale[d];
			float across = Math.Max(scale[(d + 1) % 3], scale[(d + 2) % 3]);
			float r = Math.Abs(_radius) * across;
			float halfLength = Math.Max(0f, Math.Abs(_height) * along * 0.5f - r);
			Vector3 axis = Vector3.zero;
			axis[d] = 1f;
			axis = transform.rotation * axis;
			Vector3 c = transform.TransformPoint(_center);
			return WorldShape.Capsule(c - axis * halfLength, c + axis * halfLength, r);
		}
	}

	/// Base of the 2D colliders; the UI scripts only read bounds and switch them on and off.
	public class Collider2D : Behaviour
	{
		/// World-space box around the collider (flat in z).
		public Bounds bounds { get { return Bounds2D(); } }

		internal virtual Bounds Bounds2D() { return new Bounds(transform.position, Vector3.zero); }
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 _offset;
		Vector2 _size = Vector2.one;

		public Vector2 size { get { return _size; } set { _size = value; } }

		internal override Bounds Bounds2D()
		{
			Vector2 h = _size * 0.5f;
			var b = new Bounds(transform.TransformPoint(new Vector3(_offset.x - h.x, _offset.y - h.y, 0)), Vector3.zero);
			b.Encapsulate(transform.TransformPoint(new Vector3(_offset.x + h.x, _offset.y - h.y, 0)));
			b.Encapsulate(transform.TransformPoint(new Vector3(_offset.x - h.x, _offset.y + h.y, 0)));
			b.Encapsulate(transform.TransformPoint(new Vector3(_offset.x + h.x, _offset.y + h.y, 0)));
			return b;
		}
	}
}
