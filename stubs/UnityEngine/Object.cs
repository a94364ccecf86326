// Stand-in for the Unity engine's API: the Object base class (life, copy, destroy, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal bool _destroyed;
		internal bool _keep;
		readonly int _id = ++_nextId;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return _id; }
		/// <summary>
		/// Uses the short type name, so a camera prints as "Main Camera (Camera)", where Unity
		/// prints the full type name, "Main Camera (UnityEngine.Camera)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && _destroyed); }
		public override int GetHashCode() { return _id; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		// ---- Instantiate: deep copy of a GameObject tree (or of a component's object) ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original) { return Clone(original, null); }

		static Object Clone(Object original, Action<Transform> place)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// MemberwiseClone also copies the readonly _id, so the copy shares the original's
				// GetInstanceID and hash code, and its reference fields stay shared with the
				// original; Unity gives every copy a new instance ID.
				var copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject dst = CopyTree(srcGo, map);
			dst.name = srcGo.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
			if (place != null) place(dst.transform);
			dst._asset = false;
			if (dst.activeInHierarchy) GameObject.Activate(dst);
			return original is GameObject ? dst : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true);
			map[src] = go;
			go._activeSelf = src._activeSelf; go.layer = src.layer; go.tag = src.tag;
			foreach (var c in src._components)
			{
				Component nc = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				if (!(c is Transform)) { go._components.Add(nc); if (nc is MonoBehaviour m) Engine._behaviours.Add(m); }
				map[c] = nc;
			}
			var t = src.transform;
			go.transform._localPosition = t._localPosition; go.transform._localRotation = t._localRotation; go.transform._localScale = t._localScale;
			foreach (var ch in t._children)
			{
				var cg = CopyTree(ch.gameObject, map);
				cg.transform._parent = go.transform;
				go.transform._children.Add(cg.transform);
			}
			return go;
		}

		// Copied fields: for the stand-ins' own components all instance fields; for game classes the
		// ones the engine would keep (public or [SerializeField], of a kept type); the rest keep
		// what the constructor gave them.
		static readonly Dictionary<Type, List<FieldInfo>> _fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static List<FieldInfo> Fields(Type t)
		{
			if (_fieldCache.TryGetValue(t, out var list)) return list;
			list = new List<FieldInfo>();
			for (var b = t; b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object) && b != null; b = b.BaseType)
				foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// The backing field of any auto-property is copied here, while Unity keeps
					// such a field only when it is marked [field: SerializeField].
					if (b.Assembly == typeof(Object).Assembly || (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.Name.EndsWith("k__BackingField")) && Kept(f.FieldType)))
						list.Add(f);
				}
			return _fieldCache[t] = list;
		}

		static bool Kept(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Kept(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Kept(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Transform) return;
			if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
			foreach (var f in Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		// References into the copied tree are re-pointed; arrays, lists and [Serializable] objects are copied.
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			if (depth > 10) return v;
			if (v is Array a)
			{
				var et = a.GetType().GetElementType();
				if (et.IsPrimitive || et.IsEnum || et == typeof(string)) return a.Clone();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsClass && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
			{
				// Every field of a [Serializable] object is copied, private ones included, and its
				// constructor does not run; Unity copies only the fields it serializes.
				var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				for (var b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.QueueDestroy(obj, Time._time + t);
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			// For a child object this stub marks its root as kept, while Unity warns and keeps
			// nothing for an object that is not a root.
			if (go != null) go.transform.root.gameObject._keep = true; else if (obj != null) obj._keep = true;
		}

		// ---- Find: components and game objects of active objects ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			var all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var res = new List<Object>();
			foreach (var go in Engine._objects.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) res.Add(go);
				foreach (var c in go._components)
					if (!c._destroyed && type.IsInstanceOfType(c)) res.Add(c);
			}
			var typed = (Object[])Array.CreateInstance(type, res.Count);
			res.CopyTo(typed);
			return typed;
		}
	}
}
