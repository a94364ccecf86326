using UnityEngine;

/// <summary>
/// Shakes the main camera around where it stood, by an amount that fades out over the duration.
/// A stronger shake during a shake takes over.
/// </summary>
public class CameraShake : Singleton<CameraShake> {
	public float unitsPerAmount = 0.2f;
	public float duration = 0.4f;

	private Transform _target;
	private Vector3 _restPosition;
	private float _magnitude;
	private float _remaining;

	public void DoShake(float amount) {
		if (_remaining <= 0f) {
			if (Camera.main == null) {
				return;
			}
			_target = Camera.main.transform;
			_restPosition = _target.localPosition;
			_magnitude = 0f;
		}
		_magnitude = Mathf.Max(_magnitude, amount * unitsPerAmount);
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
