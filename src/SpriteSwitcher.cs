using UnityEngine;

/// <summary>
/// Switches its object's ex2D sprite to another quality: the atlas element named
/// "&lt;quality&gt;-&lt;spriteName&gt;". A quality the atlas lacks keeps the sprite. It starts in the
/// chosen encounter's quality, as UIColorSwitcher does.
/// </summary>
public class SpriteSwitcher : MonoBehaviour {
	public string spriteName;

	private exSprite _sprite;

	void Awake() {
		string encounter = Singleton<MissionDetails>.Instance.encounterType;
		if (encounter != null && encounter.Length > 0) {
			SetUp();
			OnSpriteQualityChange(ResourceManager.QualityMapping[encounter]);
		}
	}

	public void SetUp() {
		_sprite = GetComponent<exSprite>();
	}

	public void OnSpriteQualityChange(string quality) {
		int index = _sprite.atlas.GetIndexByName(quality + "-" + spriteName);
		if (index >= 0) {
			_sprite.SetSprite(_sprite.atlas, index, false);
		}
	}
}
