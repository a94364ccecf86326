using UnityEngine;

/// <summary>
/// Builds layer masks from layer numbers (LayerMask.NameToLayer) and tests objects against them.
/// </summary>
public static class LayerMaskHelper {

	/// <summary>
	/// A mask holding only the given layers.
	/// </summary>
	public static int OnlyIncluding(params int[] layers) {
		int mask = 0;
		foreach (int layer in layers) {
			mask |= 1 << layer;
		}
		return mask;
	}

	public static int MakeMask(params int[] layers) {
		return OnlyIncluding(layers);
	}

	public static bool IsInLayerMask(GameObject obj, int mask) {
		return (mask & (1 << obj.layer)) != 0;
	}
}
