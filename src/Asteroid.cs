/*
 * Moves an asteroid left along x and spins it about z each frame, using speeds rolled in Reset.
 * TimestampPoint is a separate holder that pairs a point with a time value.
 */
using UnityEngine;

public class TimestampPoint {

	public Vector3 point;
	public float timestamp;

	public TimestampPoint(Vector3 pt, float t) {
		Build(pt, t);
	}

	public void Build(Vector3 pt, float t) {
		point = pt;
		timestamp = t;
	}
}

public class Asteroid : MonoBehaviour {

	private float spinSpeed = 10.0f;
	private float moveSpeed = 100.0f;

	public Vector2 speedRange = new Vector2(150.0f, 500.0f);

	void Awake () {
		Reset();
	}

	// Update is called once per frame
	void Update () {
		Vector3 position = transform.position;
		position.x -= moveSpeed * Time.deltaTime;
		transform.position = position;

		Quaternion rotation = transform.rotation;
		Vector3 euler = rotation.eulerAngles;
		euler.z += spinSpeed * Time.deltaTime;
		rotation.eulerAngles = euler;
		transform.rotation = rotation;
	}

	public void Reset () {
		// The integer overload of Random.Range excludes its upper bound, so the sign roll gives 0
		// or 1 and flips the spin half the time. For example, 30 becomes -30.
		spinSpeed = Random.Range(10.0f, 50.0f) * (Random.Range(0, 2) == 1 ? -1 : 1);
		moveSpeed = Random.Range(speedRange.x, speedRange.y);
	}
}
