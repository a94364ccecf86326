/*
 * Shows one minion entry in an upgrade menu. Awake finds its title, level label and icon among its
 * children by name. SetDetails fills them from minion details and caches those details, and
 * GetDetails returns the cached copy.
 */
using UnityEngine;

public class UpgradeMenuItem : UpgradeTree {
	
	UILabel 	_title;
	UILabel 	_state;
	
	UISprite 	_icon;
	UISprite 	_background;
	
	UIButton 	_button;
	
	PortState.MinionTypeDetails cachedDetails;
	
	void Awake()
	{
		_button = GetComponent<UIButton>();
		
		foreach(UILabel label in GetComponentsInChildren<UILabel>())
		{
			if(label.name == "Title")
			{
				_title = label;
			}
			else if (label.name == "State")
			{
				_state = label;
			}
		}
		
		foreach(UISprite sprite in GetComponentsInChildren<UISprite>())
		{
			if(sprite.name == "Icon")
			{
				_icon = sprite;
			}
		}
		
		_background = GetComponent<UISprite>();
	}
	
	public void SetDetails(PortState.MinionTypeDetails details) {
		cachedDetails = details;
		_title.text = details.title;
		// A negative state shows no level and a blue title, while state 2 shows "Lvl 2" with a
		// green title.
		_state.text = details.state >= 0 ? "Lvl " + details.state : string.Empty;
		_icon.spriteName = Singleton<ResourceManager>.Instance.GetQualityString() + "-minion-" + details.title.ToLower();
		_title.color = cachedDetails.state >= 0 ? Color.green : Color.blue;
	}
	
	/// <summary>
	/// Overloads rather than overrides the base SetHighlight, and tints both the button's default
	/// colour and the background.
	/// </summary>
	public void SetHighlight(Color c) {
		_button.defaultColor = c;
		_background.color = c;
	}
	
	public PortState.MinionTypeDetails GetDetails()
	{
		return cachedDetails;
	}
}
