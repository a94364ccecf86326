// Stand-in for the Unity engine's player loop: the host drives it through Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> _destroys = new List<KeyValuePair<Object, double>>();
		static double _fixedAcc;
		static bool _inFrame;
		static string _pendingLevel;

		// Builds the named level; called by Application.LoadLevel after the old level is gone.
		public static Action<string> LevelLoader;
		// When true, exceptions from game code propagate instead of being logged.
		public static bool ThrowExceptions;

		public static void Frame(float dt)
		{
			_inFrame = true;
			try
			{
				Time.frameCount++;
				Time._unscaledDelta = dt;
				Time._unscaled += dt;
				// The frame delta is not capped here, unlike Unity, which clamps Time.deltaTime to
				// Time.maximumDeltaTime and so also limits how many FixedUpdate steps one long
				// frame can run.
				Time._delta = dt * Time.timeScale;
				Time._time += Time._delta;
				RunStarts();
				_fixedAcc += Time._delta;
				while (Time.fixedDeltaTime > 0 && _fixedAcc >= Time.fixedDeltaTime - 1e-7)
				{
					_fixedAcc -= Time.fixedDeltaTime;
					Time._inFixed = true;
					try
					{
						Broadcast("FixedUpdate");
						Physics.Simulate(Time.fixedDeltaTime);
					}
					finally { Time._inFixed = false; }
				}
				RunStarts();
				Broadcast("Update");
				RunCoroutines();
				Broadcast("LateUpdate");
				for (int i = 0; i < _destroys.Count; i++)
					if (_destroys[i].Value <= Time._time + 1e-9) { var o = _destroys[i].Key; _destroys.RemoveAt(i--); DestroyNow(o); }
				_coroutines.RemoveAll(c => c._done);
			}
			finally { _inFrame = false; }
			if (_pendingLevel != null) { var level = _pendingLevel; _pendingLevel = null; LoadLevel(level); }
		}

		// Makes a root object a prefab: out of the scene (never woken, found or updated, kept across
		// levels); Object.Instantiate makes live copies of it. Resources.Register does this too.
		public static GameObject MakePrefab(GameObject root)
		{
			root._asset = true;
			Sync(root);
			return root;
		}

		// Clears every object, coroutine, registered resource and the clock (tests).
		public static void Reset()
		{
			foreach (var go in _objects) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
			_objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _destroys.Clear();
			Resources._registry.Clear();
			_fixedAcc = 0; _pendingLevel = null; _inFrame = false;
			Time._time = Time._unscaled = Time._levelStart = 0; Time._delta = Time._unscaledDelta = 0;
			Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
			Application.loadedLevelName = "";
			PlayerPrefs._data = null;
			Physics.Clear();
			Random.seed = 0;
		}

		internal static void LoadLevel(string name)
		{
			if (_inFrame) { _pendingLevel = name; return; }
			foreach (var go in _objects.ToArray())
				if (!go._destroyed && go.transform._parent == null && !go._keep && !go._asset) DestroyNow(go);
			_destroys.RemoveAll(d => d.Key._destroyed);
			Application.loadedLevelName = name;
			Time._levelStart = Time._time;
			if (LevelLoader != null) LevelLoader(name);
			// OnLevelWasLoaded always receives 0 in this stub, whereas Unity passes the build
			// index of the level just loaded.
			foreach (var m in _behaviours.ToArray())
				if (!m._destroyed) Send(m, "OnLevelWasLoaded", 0);
		}

		// Host hook: the player quits; every behaviour gets OnApplicationQuit and the prefs are saved.
		public static void Quit()
		{
			foreach (var m in _behaviours.ToArray())
				if (!m._destroyed) Send(m, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void RunStarts()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (var m in _behaviours.ToArray())
					if (!m._started && !m._destroyed && m._awoken && m.isActiveAndEnabled)
					{
						m._started = true; again = true;
						Send(m, "Start", null);
					}
			}
		}

		static void Broadcast(string message)
		{
			foreach (var m in _behaviours.ToArray())
				if (m._started && !m._destroyed && m.isActiveAndEnabled) Send(m, message, null);
		}

		// ---- activation: Awake/OnEnable/OnDisable as objects and behaviours turn on and off ----
		internal static void Sync(GameObject go)
		{
			if (go._destroyed) return;
			foreach (var c in go._components.ToArray()) SyncComponent(c);
			foreach (var ch in go.transform._children.ToArray()) Sync(ch.gameObject);
		}

		internal static void SyncComponent(Component c)
		{
			if (c._destroyed) return;
			if (c.gameObject.activeInHierarchy)
			{
				if (!c._awoken) { c._awoken = true; Send(c, "Awake", null); }
				var b = c as Behaviour;
				if (b != null && b._enabled && !b._enableSent && !b._destroyed && c.gameObject.activeInHierarchy) { b._enableSent = true; Send(b, "OnEnable", null); }
				else if (b != null && !b._enabled && b._enableSent) { b._enableSent = false; Send(b, "OnDisable", null); }
			}
			else
			{
				if (c is Behaviour b && b._enableSent) { b._enableSent = false; Send(b, "OnDisable", null); }
				if (c is MonoBehaviour m) m.StopAllCoroutines();
			}
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object o, double at)
		{
			foreach (var d in _destroys) if (d.Key == (object)o && d.Value <= at) return;
			_destroys.Add(new KeyValuePair<Object, double>(o, at));
		}

		internal static void DestroyNow(Object o)
		{
			if (o._destroyed) return;
			if (o is GameObject go)
			{
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
				go.transform._parent = null;
				Disable(go);
				Kill(go);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is Behaviour b && b._enableSent) { b._enableSent = false; Send(b, "OnDisable", null); }
				if (c is MonoBehaviour m) m.StopAllCoroutines();
				if (c._awoken) Send(c, "OnDestroy", null);
				c._destroyed = true;
				c.gameObject._components.Remove(c);
				if (c is MonoBehaviour mb) _behaviours.Remove(mb);
			}
			else o._destroyed = true;
		}

		static void Disable(GameObject go)
		{
			foreach (var c in go._components.ToArray())
			{
				if (c is Behaviour b && b._enableSent) { b._enableSent = false; Send(b, "OnDisable", null); }
				if (c is MonoBehaviour m) m.StopAllCoroutines();
			}
			foreach (var ch in go.transform._children.ToArray()) Disable(ch.gameObject);
		}

		static void Kill(GameObject go)
		{
			foreach (var c in go._components.ToArray())
			{
				if (c._awoken && !c._destroyed) Send(c, "OnDestroy", null);
				c._destroyed = true;
				if (c is MonoBehaviour m) _behaviours.Remove(m);
			}
			go._destroyed = true;
			_objects.Remove(go);
			foreach (var ch in go.transform._children.ToArray()) Kill(ch.gameObject);
		}

		// ---- messages: methods found by name on the component's class and its bases ----
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			if (_methods.TryGetValue(key, out var mi)) return mi;
			for (var t = type; t != null && mi == null && t != typeof(Component); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						if (mi == null || m.GetParameters().Length > mi.GetParameters().Length) mi = m;
			return _methods[key] = mi;
		}

		// Calls the named message; a message that returns an IEnumerator is run as a coroutine.
		internal static bool Send(Component c, string name, object arg)
		{
			var r = Invoke(c, name, arg, out bool found);
			// Any message that returns an IEnumerator becomes a coroutine here, Update included,
			// while Unity rejects a coroutine Update with a script error.
			if (r is IEnumerator ie && c is MonoBehaviour mb) mb.StartCoroutine(ie);
			return found;
		}

		internal static object Invoke(Component c, string name, object arg, out bool found)
		{
			var mi = FindMethod(c.GetType(), name);
			found = mi != null;
			if (mi == null) return null;
			try { return mi.Invoke(c, mi.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return null;
		}

		internal static void Report(Exception e)
		{
			if (ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
			Debug.LogException(e);
		}

		// ---- coroutines ----
		internal static void Step(Coroutine c)
		{
			if (c._done) return;
			c._frame = Time.frameCount;
			bool more = false;
			try { more = c._routine.MoveNext(); }
			catch (Exception e) { c._done = true; Report(e); }
			if (!more)
			{
				c._done = true;
				var w = c._waiter; c._waiter = null;
				if (w != null && !w._done && w._owner && w._owner.gameObject.activeInHierarchy) Step(w);
				return;
			}
			var yielded = c._routine.Current;
			c._wait = yielded;
			if (yielded is WaitForSeconds ws) c._until = Time._time + ws._seconds;
			else if (yielded is IEnumerator ie && !(yielded is Coroutine)) yielded = c._wait = c._owner.StartCoroutine(ie);
			if (yielded is Coroutine child) { if (child._done) c._wait = null; else child._waiter = c; }
		}

		// After Update: resumes coroutines that yielded null (or anything else) in an earlier frame,
		// or a WaitForSeconds that is over; one that waits on another coroutine resumes when that ends.
		static void RunCoroutines()
		{
			foreach (var c in _coroutines.ToArray())
			{
				if (c._done) continue;
				if (!c._owner || !c._owner.gameObject.activeInHierarchy) { c._done = true; continue; }
				if (c._frame < Time.frameCount && !(c._wait is Coroutine) && (!(c._wait is WaitForSeconds) || Time._time >= c._until - 1e-6)) Step(c);
			}
		}
	}
}
