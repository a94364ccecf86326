/*
 * Base for upgrade menus: empty virtual hooks for selection, state, clicks and show/hide, plus a
 * SetHighlight that selects one circle.
 */
using UnityEngine;

public class UpgradeTree : MonoBehaviour {
	
	protected UpgraderCircle[] upgradeCircles;
	
	public virtual void SetHighlight(int index, Color highlight)
	{
		// Nothing here fills upgradeCircles, and an index outside the array leaves every circle
		// grey.
		for(int i = 0; i < upgradeCircles.Length; i++)
		{
			upgradeCircles[i].SetSelected(i == index);
		}
	}
	
	public virtual void SetSelected(int selectedTypeIndex, int selectedLevelContext)
	{
	}
	
	public virtual void SetState(PortState state)
	{
	}
	
	public virtual void SetOnClick(EventDelegate e)
	{
	}
	
	public virtual void OnShow()
	{
	}
	
	public virtual void OnHide()
	{
	}
}
