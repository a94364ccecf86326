/*
 * Forwards the child sprite's loss of visibility to the parent Mine, which destroys itself.
 */
using UnityEngine;

public class MineSprite : MonoBehaviour 
{
	private Mine _mine;
	
	void Awake()
	{
		_mine = gameObject.transform.parent.GetComponent<Mine>();
	}
	
	void OnBecameInvisible() 
	{
		if (_mine != null)
		{
		_mine.OnBecameInvisible();
		}
	}
}
