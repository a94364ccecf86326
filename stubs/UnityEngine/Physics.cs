// Stand-in for the Unity engine's API: Physics (step, contact messages, queries), layers and hits.
// 3D math; the game lives in the x/y plane.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Physics
	{
		// Every layer but Ignore Raycast (2).
		public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;

		static readonly int[] _layerHits = NewLayerTable();
		static readonly HashSet<Pair> _ignored = new HashSet<Pair>();
		static Dictionary<Pair, bool> _touching = new Dictionary<Pair, bool>();

		static int[] NewLayerTable() { var t = new int[32]; for (int i = 0; i < 32; i++) t[i] = ~0; return t; }

		// Clears ignored pairs, contacts and the layer table.
		internal static void Clear()
		{
			_ignored.Clear();
			_touching.Clear();
			for (int i = 0; i < 32; i++) _layerHits[i] = ~0;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { _layerHits[layer1] &= ~(1 << layer2); _layerHits[layer2] &= ~(1 << layer1); }
			else { _layerHits[layer1] |= 1 << layer2; _layerHits[layer2] |= 1 << layer1; }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (_layerHits[layer1] & (1 << layer2)) == 0; }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) _ignored.Add(new Pair(collider1, collider2)); else _ignored.Remove(new Pair(collider1, collider2));
		}

		struct Body
		{
			public Collider col;
			public Rigidbody rb;
			public Shape s;
			public Vector3 min, max;
		}

		static List<Body> Bodies(int mask)
		{
			var l = new List<Body>();
			foreach (var c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (mask & (1 << c.gameObject.layer)) == 0) continue;
				var s = c.GetShape();
				var e = s.Extents();
				l.Add(new Body { col = c, rb = c.attachedRigidbody, s = s, min = s.c - e, max = s.c + e });
			}
			return l;
		}

		// Called by the frame loop after FixedUpdate: moves the bodies, then sends the contact messages.
		internal static void Simulate(float step)
		{
			foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(step);
			var bodies = Bodies(AllLayers);
			var now = new Dictionary<Pair, bool>();
			for (int i = 0; i < bodies.Count; i++)
				for (int j = i + 1; j < bodies.Count; j++)
				{
					Body a = bodies[i], b = bodies[j];
					if (a.rb == null && b.rb == null || a.rb == b.rb || a.col.gameObject == b.col.gameObject) continue;
					if (GetIgnoreLayerCollision(a.col.gameObject.layer, b.col.gameObject.layer)) continue;
					bool trigger = a.col.isTrigger || b.col.isTrigger;
					// A collision needs a body that is not kinematic.
					if (!trigger && (a.rb == null || a.rb.isKinematic) && (b.rb == null || b.rb.isKinematic)) continue;
					if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
					var p = new Pair(a.col, b.col);
					if (_ignored.Contains(p) || !Shape.Overlap(a.s, b.s)) continue;
					now[p] = trigger;
				}
			var before = _touching;
			_touching = now;
			foreach (var kv in now)
			{
				Collider a = kv.Key.a, b = kv.Key.b;
				bool was = before.ContainsKey(kv.Key);
				if (kv.Value)
				{
					string msg = was ? "OnTriggerStay" : "OnTriggerEnter";
					Send(a, msg, b);
					Send(b, msg, a);
				}
				else if (!was)
				{
					Send(a, "OnCollisionEnter", new Collision(a, b));
					Send(b, "OnCollisionEnter", new Collision(b, a));
				}
			}
			foreach (var kv in before)
				if (kv.Value && !now.ContainsKey(kv.Key) && kv.Key.a && kv.Key.b)
				{
					Send(kv.Key.a, "OnTriggerExit", kv.Key.b);
					Send(kv.Key.b, "OnTriggerExit", kv.Key.a);
				}
		}

		static void Send(Collider to, string msg, object arg)
		{
			if (to && to.gameObject.activeInHierarchy) to.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}

		// ---- Queries (triggers included) ----
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var sphere = new Shape { c = position, r = radius };
			var l = new List<Collider>();
			foreach (var b in Bodies(layerMask)) if (Shape.Overlap(sphere, b.s)) l.Add(b.col);
			return l.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var l = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			foreach (var b in Bodies(layerMask))
				if (b.s.Ray(origin, dir, out float d, out Vector3 n) && d <= maxDistance)
					l.Add(new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = b.col });
			return l.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool hit = false;
			foreach (var h in RaycastAll(origin, direction, maxDistance, layerMask))
				if (!hit || h.distance < hitInfo.distance) { hitInfo = h; hit = true; }
			return hit;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
		}

		// An unordered pair of colliders, compared by reference (destroyed objects equal null).
		struct Pair : IEquatable<Pair>
		{
			public readonly Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o)
			{
				return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
			}
			public override bool Equals(object o) { return o is Pair p && Equals(p); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}
	}

	public struct LayerMask
	{
		// The 32 layers' names, as a project's settings give them; none until the host names them.
		static readonly string[] _names = new string[32];

		int _mask;
		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }

		// Host hook: names a layer (0-31).
		public static void SetLayerName(int layer, string layerName) { _names[layer] = layerName; }

		/// <summary>
		/// No layer has a name until SetLayerName is called, so NameToLayer("Default") gives -1
		/// here, while Unity has built-in layer names such as Default and Ignore Raycast.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	// What a collider's object gets in OnCollisionEnter: the other collider, and one contact whose
	// normal points from the other collider toward this one.
	public class Collision
	{
		public readonly Collider collider;
		public readonly ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }

		internal Collision(Collider self, Collider other)
		{
			collider = other;
			Shape s = self.GetShape(), o = other.GetShape();
			Vector3 p = o.Closest(s.c), n = (s.c - p).normalized;
			if (n == Vector3.zero) n = (s.c - o.c).normalized;
			contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = self, otherCollider = other } };
		}
	}
}
