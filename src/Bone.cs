using UnityEngine;

/// <summary>
/// One bone of a grabber arm. It starts collapsed (no length along its y axis) and grows to its
/// full scale when inflated, or shrinks back when collapsed, over inflateTime seconds.
/// </summary>
public class Bone : MonoBehaviour {

	public float inflateTime = 0.25f;

	private Vector3 _fullScale;
	// 0 collapsed, 1 inflated.
	private float _amount;
	private float _goal;

	void Awake() {
		_fullScale = transform.localScale;
		SetAmount(0.0f);
	}

	void Update() {
		if (!IsFinished()) {
			SetAmount(Mathf.MoveTowards(_amount, _goal, Time.deltaTime / inflateTime));
		}
	}

	private void SetAmount(float amount) {
		_amount = amount;
		transform.localScale = new Vector3(_fullScale.x, _fullScale.y * amount, _fullScale.z);
	}

	public void InflateBone() {
		_goal = 1.0f;
	}

	public void CollapseBone() {
		_goal = 0.0f;
	}

	public bool IsFinished() {
		return _amount == _goal;
	}

	public bool IsCollapsed() {
		return _amount == 0.0f;
	}
}
