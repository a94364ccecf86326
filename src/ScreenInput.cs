/*
 * Declares a Unity component with no fields or behaviour.
 */
using UnityEngine;

public class ScreenInput: MonoBehaviour {
	
}
