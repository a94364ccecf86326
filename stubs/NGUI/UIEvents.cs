// Stand-in for the NGUI UI add-on: input (UICamera, UIButton, EventDelegate, UIProgressBar, UISlider).
// Host hooks:
//   UICamera.Click(GameObject go)  - a tap on go: sets UICamera.currentTouch.current = go, runs the
//                                    onClick delegates of go's enabled UIButtons, then sends "OnClick"
//                                    to go's components. Returns false if go is missing, inactive or its own widget hidden.
//   slider.value = v               - a slide (UISlider/UIProgressBar on the object): a changed value
//                                    runs onChange with UIProgressBar.current set to that bar.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback _callback;

	public EventDelegate(Callback call) { _callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute()
	{
		if (_callback != null) { _callback(); return; }
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null) { m.Invoke(target, null); return; }
		}
		Debug.LogWarning("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null) d.Execute();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call) { return Add(list, new EventDelegate(call)); }

	public static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null && del != null && !list.Contains(del)) list.Add(del);
		return del;
	}
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject current;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>The camera of the first UICamera in the scene, else Camera.main.</summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera ui = FindObjectOfType<UICamera>();
			Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
			return cam != null ? cam : Camera.main;
		}
	}

	public static bool Click(GameObject go)
	{
		// As NGUI's raycast, a touch passes by an object whose own widget is hidden (disabled).
		UIWidget widget = go != null ? go.GetComponent<UIWidget>() : null;
		if (go == null || !go.activeInHierarchy || (widget != null && !widget.enabled)) return false;
		currentTouch.current = go;
		foreach (UIButton b in go.GetComponents<UIButton>())
			if (b.isEnabled) EventDelegate.Execute(b.onClick);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool _hasDefault;
	Color _defaultColor;

	/// <summary>Colour the button returns to; starts as its widget's colour.</summary>
	public Color defaultColor
	{
		get
		{
			if (!_hasDefault)
			{
				UIWidget w = GetComponent<UIWidget>();
				return w != null ? w.color : Color.white;
			}
			return _defaultColor;
		}
		set { _defaultColor = value; _hasDefault = true; }
	}

	/// <summary>Enabled component and, if it has one, enabled collider.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value; else enabled = value;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float _value = 1f;

	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UISlider : UIProgressBar
{
}
