using UnityEngine;

public static class RandomUtilities {

	/// <summary>
	/// The four corners of the object's collider bounds, seen through worldCamera and placed in
	/// uiCamera's world at start's depth. Index bit 1 is the x side and bit 2 the y side: 0 bottom
	/// left, 1 bottom right, 2 top left, 3 top right.
	/// </summary>
	public static Vector3[] GetColliderVertexPositions(GameObject obj, Camera worldCamera, Camera uiCamera, Vector3 start) {
		Bounds bounds = obj.GetComponent<Collider>().bounds;
		Vector3[] corners = new Vector3[4];
		for (int i = 0; i < 4; i++) {
			Vector3 corner = new Vector3((i & 1) == 0 ? bounds.min.x : bounds.max.x, (i & 2) == 0 ? bounds.min.y : bounds.max.y, bounds.center.z);
			Vector3 point = uiCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(corner));
			point.z = start.z;
			corners[i] = point;
		}
		return corners;
	}
}
