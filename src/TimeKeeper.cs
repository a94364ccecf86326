/*
 * Measures unscaled wall-clock time between frames: Instance finds or creates the GameObject named
 * TimeKeeper holding this component, Update records the gap in realtimeSinceStartup, and
 * AnimationTime returns the latest gap.
 */
using UnityEngine;

public class TimeKeeper : MonoBehaviour
{

	private static TimeKeeper _instance = null;

	private float deltaTime;
	private float lastTime;
	
	public static TimeKeeper Instance()
	{
		if (_instance == null) {
			var consistentObject = GameObject.Find ("TimeKeeper");
			if (consistentObject == null)
			{
				consistentObject = new GameObject ("TimeKeeper");
				_instance = consistentObject.AddComponent<TimeKeeper>();
				GameObject.Instantiate(consistentObject);
			}	
			else
			{
				_instance = consistentObject.GetComponent<TimeKeeper>();
			}
		}
		return _instance;
	}
	
	void Update ()
	{
		deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
	}

	public float AnimationTime() {
		return deltaTime;
	}
    
}
