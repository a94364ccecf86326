/*
 * Tints this object's UIWidget with one of three inspector colors, chosen by mapping an encounter
 * type to a quality type.
 */
using UnityEngine;

public class UIColorSwitcher : MonoBehaviour {
	
	public Color nesColor;
	public Color msColor;
	public Color snesColor;

	// Use this for initialization
	void Awake () 
	{
		string encounter = Singleton<MissionDetails>.Instance.encounterType;
		Debug.Log("Init Color Switcher with Encounter Type: " + encounter);
		// A null or empty encounter type leaves the widget's color as it is.
		if(encounter != null && encounter.Length > 0)
		{
			SwitchColor(ResourceManager.QualityMapping[encounter]);
		}
	}

	public void SwitchColor(string qualityType)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if(widget == null)
		{
			return;
		}
		
		widget.color = ColorForType(qualityType);
	}

	public Color ColorForBattleType(string battleType)
	{
		if(ResourceManager.QualityMapping.ContainsKey(battleType))
		{
			return ColorForType(ResourceManager.QualityMapping[battleType]);
		}

		// Battle types with no mapping fall back to the nes color.
		return ColorForType("nes");
	}

	public Color ColorForType(string qualityType)
	{
		if("nes".Equals(qualityType))
		{
			return nesColor;
		}
		else if("ms".Equals(qualityType))
		{
			return msColor;
		}
		else if("snes".Equals(qualityType))
		{
			return snesColor;
		}
		
		// Any other quality type, null included, gives red.
		return Color.red;
	}
}
