/*
 * Keeps one combined delegate per event name in a single static table shared by the whole program.
 * Every AddListener and RemoveListener overload goes through Add and Remove. Every Broadcast
 * overload goes through Listeners, which casts the stored delegate to the Callback type it asks
 * for. The table keeps its listeners until they are removed or Cleanup clears it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static event bus: listeners are kept by event name, each with one of the Callback signatures.
/// A broadcast with no listener does nothing; one whose signature differs from its listeners' throws.
/// </summary>
public static class Messenger {
	private static Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
	public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }

	public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
	public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }

	public static void Broadcast(string eventType) {
		Callback callback = Listeners<Callback>(eventType);
		if (callback != null) {
			callback();
		}
	}

	public static void Broadcast<T>(string eventType, T arg1) {
		Callback<T> callback = Listeners<Callback<T>>(eventType);
		if (callback != null) {
			callback(arg1);
		}
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2) {
		Callback<T, U> callback = Listeners<Callback<T, U>>(eventType);
		if (callback != null) {
			callback(arg1, arg2);
		}
	}

	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) {
		Callback<T, U, V> callback = Listeners<Callback<T, U, V>>(eventType);
		if (callback != null) {
			callback(arg1, arg2, arg3);
		}
	}

	/// <summary>
	/// Drops every listener of every event.
	/// </summary>
	public static void Cleanup() {
		_eventTable.Clear();
	}

	private static void Add(string eventType, Delegate handler) {
		Delegate listeners;
		_eventTable.TryGetValue(eventType, out listeners);
		// Combine with a null first argument gives the handler alone. A handler whose Callback
		// type differs from the stored one throws ArgumentException here, and a handler added
		// twice runs twice.
		_eventTable[eventType] = Delegate.Combine(listeners, handler);
	}

	private static void Remove(string eventType, Delegate handler) {
		Delegate listeners;
		if (_eventTable.TryGetValue(eventType, out listeners)) {
			listeners = Delegate.Remove(listeners, handler);
			// Remove gives null once the last handler is gone. Dropping the key keeps a later
			// broadcast on the no-listener path; a null entry left in the table would fail the
			// cast below and throw.
			if (listeners == null) {
				_eventTable.Remove(eventType);
			} else {
				_eventTable[eventType] = listeners;
			}
		}
	}

	private static T Listeners<T>(string eventType) where T : class {
		Delegate listeners;
		if (!_eventTable.TryGetValue(eventType, out listeners)) {
			return null;
		}
		// A mismatch, such as listeners added as Callback<string, int> and broadcast as
		// Callback<int>, gives null here.
		T callback = listeners as T;
		if (callback == null) {
			throw new InvalidOperationException("Broadcast of " + eventType + " as " + typeof(T) + " but its listeners are " + listeners.GetType());
		}
		return callback;
	}
}
