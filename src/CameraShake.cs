using UnityEngine;

/// <summary>
/// Shakes the main camera, 0.2 world units per unit of amount.
/// </summary>
public class CameraShake : Shake<CameraShake> {
	protected override Transform Target() {
		return Camera.main != null ? Camera.main.transform : null;
	}

	protected override float UnitsPerAmount() {
		return 0.2f;
	}
}
