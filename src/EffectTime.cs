using UnityEngine;

/// <summary>
/// Removes its effect object once it has played for playDuration seconds. playDuration may be set
/// right after the effect is made.
/// </summary>
public class EffectTime : MonoBehaviour {

	public float playDuration = 1.0f;

	private float _elapsed;

	void Update() {
		_elapsed += Time.deltaTime;
		if (_elapsed >= playDuration) {
			Destroy(gameObject);
		}
	}
}
