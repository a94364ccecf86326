using UnityEngine;

/// <summary>
/// Shakes the UI object it sits on around where it stood, by an amount (in thousandths of a UI
/// unit) that fades out over the duration. A stronger shake during a shake takes over.
/// </summary>
public class GUIShake : Singleton<GUIShake> {
	public float unitsPerAmount = 0.001f;
	public float duration = 0.4f;

	private Vector3 _restPosition;
	private float _magnitude;
	private float _remaining;

	public void DoShake(float amount) {
		if (_remaining <= 0f) {
			_restPosition = transform.localPosition;
			_magnitude = 0f;
		}
		_magnitude = Mathf.Max(_magnitude, amount * unitsPerAmount);
		_remaining = duration;
	}

	void LateUpdate() {
		if (_remaining <= 0f) {
			return;
		}
		_remaining -= Time.deltaTime;
		Vector2 offset = _remaining > 0f ? Random.insideUnitCircle * _magnitude * (_remaining / duration) : Vector2.zero;
		transform.localPosition = _restPosition + new Vector3(offset.x, offset.y, 0f);
	}
}
