using UnityEngine;

/// <summary>
/// What a split minion's copies become: each steers straight at its target, or flies straight on
/// when it has none or the target is gone.
/// </summary>
public class SeekerMinion : MinionTypeBase {

	private Transform _target;

	public void SetTarget(Transform target) {
		_target = target;
	}

	void FixedUpdate() {
		if (_target == null) {
			return;
		}
		Vector3 toTarget = _target.position - transform.position;
		if (toTarget == Vector3.zero) {
			return;
		}
		transform.forward = toTarget.normalized;
		GetComponent<Rigidbody>().velocity = toTarget.normalized * _vehicle.maxSpeed;
	}
}
