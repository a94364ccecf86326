using UnityEngine;

/// <summary>
/// The ship's core sprite. UpdateState picks the frame for a health state, 0 (worst) to 3 (full),
/// named "<quality>-core-<state>" in the sprite's atlas. It also holds the outline drawn around
/// the ship in the upgrader.
/// </summary>
public class CoreStatus : MonoBehaviour {

	public ColliderOutline2D _outline;

	private exSprite _sprite;
	private int _state = -1;

	void Awake() {
		_sprite = GetComponent<exSprite>();
		if (_outline == null) {
			_outline = GetComponentInChildren<ColliderOutline2D>();
		}
	}

	/// <summary>
	/// Only a change of state switches the frame.
	/// </summary>
	public void UpdateState(int state) {
		if (state == _state || _sprite == null || _sprite.atlas == null) {
			return;
		}
		_state = state;
		int index = _sprite.atlas.GetIndexByName(ResourceManager.Instance.GetQualityString() + "-core-" + state);
		if (index >= 0) {
			_sprite.SetSprite(_sprite.atlas, index, false);
		}
	}
}
