// Stand-in for the Unity engine's API: Rigidbody, ConstantForce and the sphere and box colliders.
// Bodies move by their velocity each fixed step; there is no collision response, only messages.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool isKinematic;
		Vector3 _force, _torque;
		bool _moving;
		Vector3 _moveTo;

		// Applied at the next physics step.
		public void MovePosition(Vector3 position) { _moveTo = position; _moving = true; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: _force += force; break;
				case ForceMode.Acceleration: _force += force * mass; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// Torque and angular impulses are divided by mass here, while Unity divides them by the
		/// body's inertia tensor, so turn rates differ from Unity's.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: _torque += torque; break;
				case ForceMode.Acceleration: _torque += torque * mass; break;
				case ForceMode.Impulse: angularVelocity += torque / mass; break;
				default: angularVelocity += torque; break;
			}
		}

		internal void Step(float dt)
		{
			if (_moving) { transform.position = _moveTo; _moving = false; }
			var cf = GetComponent<ConstantForce>();
			if (cf != null && cf.enabled)
			{
				_force += cf.force + transform.rotation * cf.relativeForce;
				_torque += cf.torque;
			}
			// No gravity is ever added, unlike Unity, whose Rigidbody adds Physics.gravity each
			// step while useGravity is on, as it is by default.
			if (!isKinematic)
			{
				velocity = (velocity + _force * (dt / mass)) * (1f / (1f + drag * dt));
				angularVelocity = (angularVelocity + _torque * (dt / mass)) * (1f / (1f + angularDrag * dt));
				if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				transform.position += velocity * dt;
				float w = angularVelocity.magnitude;
				if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
			}
			_force = _torque = Vector3.zero;
		}
	}

	/// <summary>
	/// There is no relativeTorque here, which Unity's ConstantForce also applies about the body's
	/// own axes.
	/// </summary>
	public class ConstantForce : Behaviour
	{
		public Vector3 force, relativeForce, torque;
	}

	// A collider's shape in world space: a sphere (c, r) or an oriented box (c, axes a[0..2], half sizes h).
	internal struct Shape
	{
		public bool box;
		public Vector3 c, h;
		public Vector3[] a;
		public float r;

		public Vector3 Extents()
		{
			if (!box) return new Vector3(r, r, r);
			Vector3 e = Vector3.zero;
			for (int i = 0; i < 3; i++) e += Abs(a[i]) * H(i);
			return e;
		}
		public float H(int i) { return i == 0 ? h.x : i == 1 ? h.y : h.z; }
		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		public Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - c;
			if (!box) return d.magnitude <= r ? p : c + d.normalized * r;
			Vector3 q = c;
			for (int i = 0; i < 3; i++) q += a[i] * Mathf.Clamp(Vector3.Dot(d, a[i]), -H(i), H(i));
			return q;
		}

		public static bool Overlap(Shape s, Shape t)
		{
			if (!s.box && !t.box) return (s.c - t.c).magnitude <= s.r + t.r;
			if (!s.box || !t.box)
			{
				Shape sp = s.box ? t : s, bx = s.box ? s : t;
				return (bx.Closest(sp.c) - sp.c).magnitude <= sp.r;
			}
			// Separating axes: the 3 + 3 face normals and their 9 cross products.
			Vector3 d = t.c - s.c;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l = i < 3 ? s.a[i] : i < 6 ? t.a[i - 3] : Vector3.Cross(s.a[(i - 6) / 3], t.a[(i - 6) % 3]);
				if (l.sqrMagnitude < 1e-8f) continue;
				if (Mathf.Abs(Vector3.Dot(d, l)) > s.Project(l) + t.Project(l)) return false;
			}
			return true;
		}
		float Project(Vector3 l) { float p = 0f; for (int i = 0; i < 3; i++) p += Mathf.Abs(Vector3.Dot(a[i], l)) * H(i); return p; }

		// Distance along a unit ray to where it enters the shape; false if missed or if it starts inside.
		public bool Ray(Vector3 o, Vector3 dir, out float dist, out Vector3 normal)
		{
			dist = 0f; normal = Vector3.zero;
			Vector3 m = o - c;
			if (!box)
			{
				float b = Vector3.Dot(m, dir), k = Vector3.Dot(m, m) - r * r, disc = b * b - k;
				if (k <= 0f || b > 0f || disc < 0f) return false;
				dist = -b - Mathf.Sqrt(disc);
				normal = (m + dir * dist).normalized;
				return true;
			}
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float e = Vector3.Dot(m, a[i]), f = Vector3.Dot(dir, a[i]), hi = H(i);
				if (Mathf.Abs(f) < 1e-7f) { if (Mathf.Abs(e) > hi) return false; continue; }
				float t1 = (-hi - e) / f, t2 = (hi - e) / f;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tMin) { tMin = t1; normal = f > 0f ? -a[i] : a[i]; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (tMin < 0f) return false;
			dist = tMin;
			return true;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>
		/// Computed even for a disabled collider, where Unity's Collider.bounds gives an empty box.
		/// </summary>
		public Bounds bounds { get { var s = GetShape(); return new Bounds(s.c, s.Extents() * 2f); } }
		internal virtual Shape GetShape() { return new Shape { c = transform.position }; }
		internal Vector3 World(Vector3 local) { return transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Shape GetShape()
		{
			Vector3 s = transform.lossyScale;
			return new Shape { c = World(center), r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Shape GetShape()
		{
			Quaternion q = transform.rotation;
			Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			return new Shape
			{
				box = true, c = World(center), h = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)),
				a = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward }
			};
		}
	}
}
