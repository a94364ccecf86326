// Stand-in for the Unity engine's API: Component, Behaviour, MonoBehaviour and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool _awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool _enableSent;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (gameObject != null) Engine.SyncComponent(this); }
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var r = Engine.Invoke(this, methodName, value, out bool found) as IEnumerator;
			if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return r == null ? null : StartCoroutine(r, methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (_destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + this.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { _routine = routine, _owner = this, _method = name };
			Engine._coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
		/// <summary>
		/// Only the string form exists in this stub, while Unity's StopCoroutine also takes the
		/// Coroutine or IEnumerator of a running routine.
		/// </summary>
		public void StopCoroutine(string methodName) { foreach (var c in Engine._coroutines) if (c._owner == this && c._method == methodName) c._done = true; }
		public void StopAllCoroutines() { foreach (var c in Engine._coroutines) if (c._owner == this) c._done = true; }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator _routine;
		internal MonoBehaviour _owner;
		internal string _method;
		internal bool _done;
		internal object _wait;
		internal double _until;
		internal int _frame;
		internal Coroutine _waiter;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}
}
