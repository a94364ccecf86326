// Stand-in for the NGUI UI add-on: atlases (UIAtlas holds UISpriteData by name), UIFont, NGUIMath.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList)
			if (s.name == name) return s;
		return null;
	}

	// Sprites read the atlas each time, so there is nothing cached to refresh.
	public void MarkAsChanged() { }
}

public class UIFont : MonoBehaviour
{
}

public static class NGUIMath
{
	/// <summary>UV rect (origin bottom-left, 0..1) to a pixel rect (origin top-left).</summary>
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		float xMin = rect.xMin * width, xMax = rect.xMax * width;
		float yMin = (1f - rect.yMax) * height, yMax = (1f - rect.yMin) * height;
		if (round)
		{
			xMin = Mathf.Round(xMin); xMax = Mathf.Round(xMax);
			yMin = Mathf.Round(yMin); yMax = Mathf.Round(yMax);
		}
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}
}
