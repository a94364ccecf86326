using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The art quality of each encounter type (nes, snes or ms), the UI atlas and font of each quality
/// (Resources "Atlases/&lt;quality&gt;" and "Fonts/&lt;quality&gt;"), and the font of every label
/// announced through InitUiLabel.
/// </summary>
public class ResourceManager : Singleton<ResourceManager> {
	public static Dictionary<string, string> QualityMapping = new Dictionary<string, string> {
		{ "BASIC", "nes" },
		{ "SCIENTIST", "snes" },
		{ "JUGGERNAUT", "ms" },
		{ "MIXED", "ms" }
	};

	private static readonly string[] Qualities = { "nes", "snes", "ms" };

	private Dictionary<string, UIAtlas> _atlases;
	private Dictionary<string, UIFont> _fonts;

	/// <summary>
	/// The quality of the chosen encounter's type; nes when the type has none.
	/// </summary>
	public string GetQualityString() {
		string type = Singleton<MissionDetails>.Instance.encounterType;
		if (type != null && QualityMapping.ContainsKey(type)) {
			return QualityMapping[type];
		}
		return "nes";
	}

	public void LoadAtlases() {
		if (_atlases != null) {
			return;
		}
		_atlases = new Dictionary<string, UIAtlas>();
		_fonts = new Dictionary<string, UIFont>();
		foreach (string quality in Qualities) {
			GameObject atlas = (GameObject)Resources.Load("Atlases/" + quality, typeof(GameObject));
			if (atlas != null) {
				_atlases[quality] = atlas.GetComponent<UIAtlas>();
			}
			GameObject font = (GameObject)Resources.Load("Fonts/" + quality, typeof(GameObject));
			if (font != null) {
				_fonts[quality] = font.GetComponent<UIFont>();
			}
		}
	}

	public UIAtlas AtlasForQuality(string quality) {
		LoadAtlases();
		UIAtlas atlas;
		_atlases.TryGetValue(quality, out atlas);
		return atlas;
	}

	private void OnInitUiLabel(UILabel label) {
		LoadAtlases();
		UIFont font;
		if (label != null && _fonts.TryGetValue(GetQualityString(), out font)) {
			label.bitmapFont = font;
		}
	}

	private void OnEnable() {
		Messenger.AddListener<UILabel>("InitUiLabel", OnInitUiLabel);
	}

	private void OnDisable() {
		Messenger.RemoveListener<UILabel>("InitUiLabel", OnInitUiLabel);
	}

	// Kept across levels, so it listens again after a level's Messenger.Cleanup.
	private void OnLevelWasLoaded(int level) {
		OnDisable();
		OnEnable();
	}
}
