// Stand-in for the Unity engine: Rigidbody (forces and torques gathered between fixed steps, integrated by
// Physics.Simulate with semi-implicit Euler, drag, a diagonal inertia and the ground contact).
// Written for this project from how the game's scripts call it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		float _mass = 1f;
		float _drag;
		float _angularDrag = 0.05f;
		float _maxAngularVelocity = 7f;
		bool _useGravity = true;
		bool _isKinematic;
		Vector3 _velocity;
		Vector3 _angularVelocity;
		bool _customCenterOfMass;
		Vector3 _centerOfMass;
		bool _customInertia;
		Vector3 _inertiaTensor;

		// Gathered since the last step, by force mode.
		Vector3 _force, _acceleration, _impulse, _velocityChange;
		Vector3 _torque, _angularAcceleration, _angularImpulse, _angularVelocityChange;

		public float mass { get { return _mass; } set { _mass = Math.Max(1e-7f, value); } }
		public float drag { get { return _drag; } set { _drag = Math.Max(0f, value); } }
		public float angularDrag { get { return _angularDrag; } set { _angularDrag = Math.Max(0f, value); } }
		public bool useGravity { get { return _useGravity; } set { _useGravity = value; } }
		public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }

		/// Metres per second, world space.
		public Vector3 velocity { get { return _velocity; } set { _velocity = value; } }

		/// Radians per second, world space.
		public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = ClampSpin(value); } }

		/// Radians per second; the angular velocity is kept at most this fast.
		public float maxAngularVelocity { get { return _maxAngularVelocity; } set { _maxAngularVelocity = Math.Max(0f, value); } }

		/// Relative to the transform's origin, in its rotated (unscaled) frame. Unless set, the volume-weighted
		/// centre of the body's solid colliders (the origin when it has none).
		public Vector3 centerOfMass
		{
			get { return _customCenterOfMass ? _centerOfMass : AutoCenterOfMass(); }
			set { _centerOfMass = value; _customCenterOfMass = true; }
		}

		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		/// Diagonal inertia in the body's axes. Unless set, that of a solid box the size of the body's
		/// colliders (a 1 m cube when it has none) with the body's mass.
		public Vector3 inertiaTensor
		{
			get { return _customInertia ? _inertiaTensor : AutoInertia(); }
			set { _inertiaTensor = value; _customInertia = true; }
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: _force += force; break;
				case ForceMode.Acceleration: _acceleration += force; break;
				case ForceMode.Impulse: _impulse += force; break;
				case ForceMode.VelocityChange: _velocityChange += force; break;
			}
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: _torque += torque; break;
				case ForceMode.Acceleration: _angularAcceleration += torque; break;
				case ForceMode.Impulse: _angularImpulse += torque; break;
				case ForceMode.VelocityChange: _angularVelocityChange += torque; break;
			}
		}

		/// The force at its point: the same push on the centre of mass plus the turn about it.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		Vector3 ClampSpin(Vector3 w)
		{
			float m = w.magnitude;
			return m > _maxAngularVelocity && m > 0 ? w * (_maxAngularVelocity / m) : w;
		}

		/// The body's solid colliders' shapes now.
		internal List<WorldShape> SolidShapes()
		{
			var list = new List<WorldShape>();
			foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
				if (c.Live && !c.isTrigger && c.attachedRigidbody == this) list.Add(c.Shape());
			return list;
		}

		// The automatic centre of mass and inertia (per unit mass), in the body's frame; worked out again
		// once per fixed step, as the colliders can change.
		int _autoStep = -1, _autoId;
		Vector3 _autoCom, _autoInertiaPerMass;

		Vector3 AutoCenterOfMass() { RefreshAuto(); return _autoCom; }

		Vector3 AutoInertia() { RefreshAuto(); return _autoInertiaPerMass * _mass; }

		void RefreshAuto()
		{
			// (The id check makes a copy made by Instantiate work its own out.)
			if (_autoStep == Physics.stepCount && _autoId == GetInstanceID()) return;
			_autoStep = Physics.stepCount;
			_autoId = GetInstanceID();
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 origin = transform.position;
			List<WorldShape> shapes = SolidShapes();

			float total = 0;
			Vector3 sum = Vector3.zero;
			foreach (WorldShape s in shapes)
			{
				float v = Math.Max(s.volume, 1e-9f);
				sum += s.center * v;
				total += v;
			}
			_autoCom = total > 0 ? inv * (sum / total - origin) : Vector3.zero;

			bool any = false;
			var box = new Bounds();
			foreach (WorldShape s in shapes)
			{
				// The shape's extent in the body's axes.
				Vector3 e;
				Vector3 c = inv * (s.center - origin);
				if (s.isBox)
				{
					Vector3 ax = inv * s.ax, ay = inv * s.ay, az = inv * s.az;
					e = Collider.Abs(ax) * s.half.x + Collider.Abs(ay) * s.half.y + Collider.Abs(az) * s.half.z;
				}
				else
				{
					Vector3 h = Collider.Abs(inv * (s.b - s.a)) * 0.5f;
					e = h + new Vector3(s.radius, s.radius, s.radius);
				}
				var b = new Bounds(c, e * 2f);
				if (!any) box = b; else box.Encapsulate(b);
				any = true;
			}
			Vector3 size = any ? box.size : Vector3.one;
			float x2 = size.x * size.x, y2 = size.y * size.y, z2 = size.z * size.z;
			const float floor = 1e-4f;
			_autoInertiaPerMass = new Vector3(Math.Max(y2 + z2, floor), Math.Max(x2 + z2, floor), Math.Max(x2 + y2, floor)) / 12f;
		}

		/// Applies a world-space angular quantity through the inverse inertia (diagonal in the body's axes).
		internal Vector3 InverseInertiaWorld(Vector3 w, Quaternion rot, Vector3 inertia)
		{
			Vector3 local = Quaternion.Inverse(rot) * w;
			local = new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
			return rot * local;
		}

		void ClearAccumulators()
		{
			_force = _acceleration = _impulse = _velocityChange = Vector3.zero;
			_torque = _angularAcceleration = _angularImpulse = _angularVelocityChange = Vector3.zero;
		}

		/// One fixed step of this body: velocities from the gathered forces, gravity and drag, then the pose.
		internal void Step(float dt, Vector3 gravity)
		{
			if (_isKinematic)
			{
				ClearAccumulators();
				return;
			}
			Quaternion rot = transform.rotation;
			Vector3 com = centerOfMass;
			Vector3 inertia = Positive(inertiaTensor);

			_velocity += (_force / _mass + _acceleration + (_useGravity ? gravity : Vector3.zero)) * dt
				+ _impulse / _mass + _velocityChange;
			_velocity *= 1f / (1f + _drag * dt);

			_angularVelocity += InverseInertiaWorld(_torque * dt + _angularImpulse, rot, inertia)
				+ _angularAcceleration * dt + _angularVelocityChange;
			_angularVelocity *= 1f / (1f + _angularDrag * dt);
			_angularVelocity = ClampSpin(_angularVelocity);
			ClearAccumulators();

			if (!IsFinite(_velocity)) _velocity = Vector3.zero;
			if (!IsFinite(_angularVelocity)) _angularVelocity = Vector3.zero;

			// Move the centre of mass and turn about it.
			Vector3 worldCom = transform.position + rot * com;
			worldCom += _velocity * dt;
			float angle = _angularVelocity.magnitude * dt;
			if (angle > 0) rot = Normalize(Quaternion.AngleAxis(angle * Mathf.Rad2Deg, _angularVelocity) * rot);
			transform.rotation = rot;
			transform.position = worldCom - rot * com;
		}

		/// Keeps the body out of the ground plane: lifts it out, then takes away the velocity into the ground
		/// at each touching point (the lowest points of its solid colliders) with impulses that only push,
		/// worked out a few rounds over the points, with Coulomb friction at each.
		internal void GroundContact(float groundHeight, float friction)
		{
			if (_isKinematic) return;
			List<WorldShape> shapes = SolidShapes();
			if (shapes.Count == 0) return;
			const float slop = 0.005f;
			var points = new List<Vector3>();
			float lowest = float.PositiveInfinity;
			foreach (WorldShape s in shapes)
				foreach (Vector3 p in s.LowPoints())
				{
					points.Add(p);
					lowest = Math.Min(lowest, p.y);
				}
			if (!(lowest < groundHeight)) return;

			float depth = groundHeight - lowest;
			transform.position += new Vector3(0, depth, 0);
			var contacts = new List<Vector3>();
			foreach (Vector3 p in points)
				if (p.y + depth < groundHeight + slop) contacts.Add(new Vector3(p.x, groundHeight, p.z));

			Quaternion rot = transform.rotation;
			Vector3 inertia = Positive(inertiaTensor);
			Vector3 com = worldCenterOfMass;
			Vector3 n = Vector3.up;
			int count = contacts.Count;
			var arms = new Vector3[count];
			var normalMass = new float[count];
			var pushed = new float[count];
			var rubbed = new Vector3[count];
			for (int i = 0; i < count; i++)
			{
				arms[i] = contacts[i] - com;
				normalMass[i] = 1f / EffectiveInverseMass(arms[i], n, rot, inertia);
			}
			for (int round = 0; round < 12; round++)
				for (int i = 0; i < count; i++)
				{
					Vector3 r = arms[i];
					Vector3 vp = _velocity + Vector3.Cross(_angularVelocity, r);
					float total = Math.Max(0f, pushed[i] - Vector3.Dot(vp, n) * normalMass[i]);
					float dj = total - pushed[i];
					pushed[i] = total;
					if (dj != 0) ApplyImpulse(n * dj, r, rot, inertia);

					if (friction <= 0) continue;
					vp = _velocity + Vector3.Cross(_angularVelocity, r);
					Vector3 vt = vp - n * Vector3.Dot(vp, n);
					float speed = vt.magnitude;
					if (speed < 1e-7f) continue;
					Vector3 t = vt / speed;
					Vector3 want = rubbed[i] - t * (speed / EffectiveInverseMass(r, t, rot, inertia));
					float limit = friction * pushed[i];
					if (want.magnitude > limit) want = want.normalized * limit;
					Vector3 frictionDelta = want - rubbed[i];
					rubbed[i] = want;
					ApplyImpulse(frictionDelta, r, rot, inertia);
				}
			_angularVelocity = ClampSpin(_angularVelocity);
		}

		float EffectiveInverseMass(Vector3 r, Vector3 dir, Quaternion rot, Vector3 inertia)
		{
			Vector3 k = Vector3.Cross(InverseInertiaWorld(Vector3.Cross(r, dir), rot, inertia), r);
			return 1f / _mass + Vector3.Dot(dir, k);
		}

		void ApplyImpulse(Vector3 impulse, Vector3 r, Quaternion rot, Vector3 inertia)
		{
			_velocity += impulse / _mass;
			_angularVelocity += InverseInertiaWorld(Vector3.Cross(r, impulse), rot, inertia);
		}

		static Vector3 Positive(Vector3 v)
		{
			const float min = 1e-7f;
			return new Vector3(Math.Max(min, v.x), Math.Max(min, v.y), Math.Max(min, v.z));
		}

		static bool IsFinite(Vector3 v) { return float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z); }

		static Quaternion Normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return n > 0 ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : Quaternion.identity;
		}
	}
}
