using UnityEngine;

/// <summary>
/// Shakes the UI object it sits on, a thousandth of a UI unit per unit of amount.
/// </summary>
public class GUIShake : Shake<GUIShake> {
	protected override float UnitsPerAmount() {
		return 0.001f;
	}
}
