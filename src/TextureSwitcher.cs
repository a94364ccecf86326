using UnityEngine;

/// <summary>
/// Switches its object's renderer to the texture of another quality.
/// </summary>
public class TextureSwitcher : MonoBehaviour {
	public Texture nesTexture;
	public Texture snesTexture;
	public Texture msTexture;

	public void OnTextureQualityChange(string quality) {
		Texture texture = "nes".Equals(quality) ? nesTexture : "snes".Equals(quality) ? snesTexture : msTexture;
		if (texture != null) {
			GetComponent<Renderer>().material.mainTexture = texture;
		}
	}
}
