using UnityEngine;
using System.Collections;

/// <summary>
/// A hero shield: it slides from the hero to its mid node, holding that node's lock, and blocks
/// minions there. It is gone once its Damagable, if it has one, runs out of health.
/// </summary>
public class Shield : Deployable {

	private Damagable _damagable;

	void Awake() {
		_damagable = GetComponent<Damagable>();
	}

	void Update() {
		if (_damagable != null && _damagable.Health <= 0.0f) {
			Destroy(gameObject);
		}
	}

	public void AnimateShield(SpatialNode start, SpatialNode end) {
		StartCoroutine(MoveShield(start, end));
	}

	/// <summary>
	/// Takes the end node's lock first, then slides there over 2 seconds.
	/// </summary>
	protected virtual IEnumerator MoveShield(SpatialNode start, SpatialNode end) {
		float duration = 2.0f;
		float elapsed = 0.0f;

		_aiManager.AcquireNodeLock(end, this);

		while (elapsed < duration) {
			GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(start.transform.position, end.transform.position, elapsed / duration));
			elapsed += Time.deltaTime;
			yield return null;
		}

		GetComponent<Rigidbody>().MovePosition(end.transform.position);
		OnFullyDeployed();
	}
}
