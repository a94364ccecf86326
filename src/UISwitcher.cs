using UnityEngine;

/// <summary>
/// Switches its object's UI sprite to the atlas of another quality, keeping the sprite name.
/// </summary>
public class UISwitcher : MonoBehaviour {
	public void SetUp(string quality) {
		UIAtlas atlas = Singleton<ResourceManager>.Instance.AtlasForQuality(quality);
		if (atlas != null) {
			GetComponent<UISprite>().atlas = atlas;
		}
	}
}
