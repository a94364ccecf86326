using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the minions. On its own (the splash minions) it flies through its path's points at
/// maxSpeed, ignoring their timestamps, and blows up at the last one. MinionPhysicsVehicle
/// replaces that flight with physics.
/// </summary>
public class MinionBaseVehicle : Vehicle {

	public float maxSpeed = 100.0f;
	public bool FollowPath = false;
	public bool useSmoothPath = false;
	public int portIndex;
	public Port parentPort;
	public GameObject explosionPrefab;
	public AudioClip _launchEffect;
	public AudioClip _flyEffect;

	// Never null, so a minion that was not launched from a path reads an empty one.
	protected Path2 path = new Path2();
	protected MinionTypeBase _baseType;

	public virtual void SetPath(Path2 p) {
		path = p;
		FollowPath = true;
		StartCoroutine(FlyPath());
	}

	IEnumerator FlyPath() {
		TimestampPoint point = path.Begin();
		transform.position = point.point;
		while ((point = path.Next()) != null) {
			while (transform.position != point.point) {
				if (!FollowPath) {
					yield break;
				}
				Vector3 toPoint = point.point - transform.position;
				float step = maxSpeed * Time.deltaTime;
				transform.position = toPoint.magnitude <= step ? point.point : transform.position + toPoint.normalized * step;
				yield return null;
			}
		}

		if (explosionPrefab != null) {
			Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		}
		Destroy(gameObject);
	}

	public virtual void StopFollowPath(bool keepMoving) {
		FollowPath = false;
	}

	public virtual void OnBecameInvisible() { }

	public virtual void OnPortChange(bool enabled) { }

	public virtual void SetLaseredState(bool isLasered) { }

	/// <summary>
	/// Swaps the minion's type component for a new T, which becomes the one the vehicle reports
	/// path events to.
	/// </summary>
	public MinionTypeBase UpdateMinionType<T>() where T : MinionTypeBase {
		if (_baseType != null) {
			Destroy(_baseType);
		}
		_baseType = gameObject.AddComponent<T>();
		return _baseType;
	}
}
