// Stand-in for the Unity engine's API: GameObject (components, activation, find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _asset;
		readonly Transform _transform;

		/// <summary>
		/// Any int is accepted here, unlike Unity, which only takes layers 0 to 31 and logs an
		/// error for other values.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is stored here, unlike Unity, which throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool _)
		{
			this.name = name;
			_transform = new Transform { gameObject = this };
			_components.Add(_transform);
			Engine._objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { var p = _transform._parent; return _activeSelf && !_destroyed && (p == null ? !_asset : p.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed) return;
			_activeSelf = value;
			Engine.Sync(this);
		}
		internal static void Activate(GameObject go) { Engine.Sync(go); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour m) Engine._behaviours.Add(m);
			Engine.SyncComponent(c);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in _components) if (c is T t && !c._destroyed) return t; return default(T); }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in _components) if (c is T t && !c._destroyed) l.Add(t); return l.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive, true), c => (T)(object)c); }
		Component[] GetComponentsInChildren(Type type, bool includeInactive, bool deep)
		{
			var l = new List<Component>();
			Collect(this, type, includeInactive, deep, l);
			return l.ToArray();
		}
		static void Collect(GameObject go, Type type, bool inactive, bool deep, List<Component> l)
		{
			if (!inactive && deep && !go.activeInHierarchy) return;
			foreach (var c in go._components) if (type.IsInstanceOfType(c) && !c._destroyed) l.Add(c);
			if (deep) foreach (var ch in go._transform._children) Collect(ch.gameObject, type, inactive, true, l);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t._parent)
				if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (var c in _components.ToArray())
				if (c is MonoBehaviour && !c._destroyed) found |= Engine.Send(c, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Finds an active object by name, or by a path "a/b/c" from a root.
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in Engine._objects)
					if (go.name == parts[0] && go._transform._parent == null && go.activeInHierarchy)
					{
						var t = go._transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (var go in Engine._objects) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
