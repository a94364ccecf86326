using UnityEngine;

/// <summary>
/// Switches its object's renderer to the texture of another quality. It starts in the chosen
/// encounter's quality, as UIColorSwitcher does.
/// </summary>
public class TextureSwitcher : MonoBehaviour {
	public Texture nesTexture;
	public Texture snesTexture;
	public Texture msTexture;

	void Awake() {
		string encounter = Singleton<MissionDetails>.Instance.encounterType;
		if (encounter != null && encounter.Length > 0) {
			OnTextureQualityChange(ResourceManager.QualityMapping[encounter]);
		}
	}

	public void OnTextureQualityChange(string quality) {
		Texture texture = "nes".Equals(quality) ? nesTexture : "snes".Equals(quality) ? snesTexture : msTexture;
		if (texture != null) {
			GetComponent<Renderer>().material.mainTexture = texture;
		}
	}
}
