using UnityEngine;

/// <summary>
/// The grabbing end of an arm. Once the arm is extended, the first minion that enters its trigger
/// is caught: it stops, follows the magnet, and the arm is told through IKTest.SetCaptured. It is
/// held until ReleaseCurrent.
/// </summary>
public class Magnet : MonoBehaviour {

	public IKTest _ikTest;

	private Transform _current;
	private bool _extended;

	void OnTriggerEnter(Collider c) {
		MinionPhysicsVehicle minion = c.GetComponent<MinionPhysicsVehicle>();
		if (!_extended || _current != null || minion == null) {
			return;
		}

		_current = c.transform;
		minion.StopFollowPath(false);
		c.GetComponent<Rigidbody>().isKinematic = true;
		_ikTest.SetCaptured(c);
	}

	void FixedUpdate() {
		if (_current != null) {
			_current.position = transform.position;
		}
	}

	public void OnExtended() {
		_extended = true;
	}

	public void OnRetracted() {
		_extended = false;
	}

	public Transform GetCurrent() {
		return _current;
	}

	public bool HasObject() {
		return _current != null;
	}

	public void ReleaseCurrent() {
		if (_current != null) {
			_current.GetComponent<Rigidbody>().isKinematic = false;
		}
		_current = null;
	}
}
