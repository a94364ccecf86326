using UnityEngine;

/// <summary>
/// Switches its object's UI sprite to the atlas of another quality, keeping the sprite name. It
/// starts in the chosen encounter's quality, as UIColorSwitcher does.
/// </summary>
public class UISwitcher : MonoBehaviour {
	void Awake() {
		string encounter = Singleton<MissionDetails>.Instance.encounterType;
		if (encounter != null && encounter.Length > 0) {
			SetUp(ResourceManager.QualityMapping[encounter]);
		}
	}

	public void SetUp(string quality) {
		UIAtlas atlas = Singleton<ResourceManager>.Instance.AtlasForQuality(quality);
		if (atlas != null) {
			GetComponent<UISprite>().atlas = atlas;
		}
	}
}
