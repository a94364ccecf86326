using UnityEngine;

/// <summary>
/// Shakes a transform around where it stood, by an amount that fades out over the duration. A
/// stronger shake during a shake takes over. The base of CameraShake and GUIShake.
/// </summary>
public class Shake<T> : Singleton<T> where T : MonoBehaviour {
	public float duration = 0.4f;

	private Transform _target;
	private Vector3 _restPosition;
	private float _magnitude;
	private float _remaining;

	/// <summary>
	/// What shakes, and how far one unit of amount moves it.
	/// </summary>
	protected virtual Transform Target() {
		return transform;
	}

	protected virtual float UnitsPerAmount() {
		return 1f;
	}

	public void DoShake(float amount) {
		if (_remaining <= 0f) {
			_target = Target();
			if (_target == null) {
				return;
			}
			_restPosition = _target.localPosition;
			_magnitude = 0f;
		}
		_magnitude = Mathf.Max(_magnitude, amount * UnitsPerAmount());
		_remaining = duration;
	}

	void LateUpdate() {
		if (_remaining <= 0f) {
			return;
		}
		if (_target == null) {
			_remaining = 0f;
			return;
		}
		_remaining -= Time.deltaTime;
		Vector2 offset = _remaining > 0f ? Random.insideUnitCircle * _magnitude * (_remaining / duration) : Vector2.zero;
		_target.localPosition = _restPosition + new Vector3(offset.x, offset.y, 0f);
	}
}
