using UnityEngine;

/// <summary>
/// Small extension methods: a Vector3 with another y, and a component cast.
/// </summary>
public static class ExtensionMethods {

	public static Vector3 SetPositionY(this Vector3 vector, float y) {
		return new Vector3(vector.x, y, vector.z);
	}

	public static float GetPositionY(this Vector3 vector) {
		return vector.y;
	}

	/// <summary>
	/// The component as T, or null when it is not one.
	/// </summary>
	public static T As<T>(this Component component) where T : Component {
		return component as T;
	}
}
