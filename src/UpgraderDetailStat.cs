/*
 * Shows one stat row that compares an old and a new value. Awake finds the Type, From and To
 * labels and the GoodBad sprite by name, and SetDetails or SetDetailsMax fill them.
 */
using UnityEngine;

public class UpgraderDetailStat : MonoBehaviour {
	
	UILabel 	_type;
	UILabel 	_from;
	UILabel 	_to;
	UISprite 	_direction;
	UISprite	_arrow;
	
	void Awake()
	{
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		
		for(int i = 0 ; i < labels.Length; i++)
		{
			UILabel label = labels[i];
			
			if( label.name == "To" ) {
				_to = label;
			} else if( label.name == "From" ) {
				_from = label;
			}else if( label.name == "Type" ) {
				_type = label;
			}
		}
		
		for(int i = 0 ; i < sprites.Length; i++)
		{
			UISprite sprite = sprites[i];
			
			if( sprite.name == "GoodBad" )
			{
				_direction = sprite;
			}
		}
	}
	
	public void SetDetails(string type, float from, float to)
	{
		_type.text = type;
		_from.text = from.ToString(); 
		_to.text = to.ToString(); 
		
		// CompareTo is negative when the value rises, so the negated y scale points the arrow up
		// on a rise, flips it on a fall and flattens it when the values are equal.
		int comparison = from.CompareTo(to);
		// RELOAD inverts the sign, so RELOAD 2 to 1.5 and DAMAGE 10 to 12 both show green, while
		// equal values show red.
		int evaluation = type == "RELOAD" ? comparison * -1 : comparison;
		
		Vector3 scale = _direction.transform.localScale;
		scale.y = comparison * -1;
		_direction.transform.localScale = scale;
		
		_direction.color = evaluation < 0.0f? Color.green : Color.red;
	}
	
	public void SetDetailsMax(string type, float from)
	{
		_type.text = type;
		_from.text = from.ToString(); 
		_to.text = string.Empty; 
		// No target value exists here, so the arrow is hidden with a transparent colour.
		_direction.color = Color.clear;
	}
}
