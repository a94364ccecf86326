using UnityEngine;

/// <summary>
/// One page of the post-battle screen. A page is active only while shown, so the listeners its
/// OnEnable adds live only as long as it is on screen.
/// </summary>
public class PostEncounterView : MonoBehaviour
{
	private bool _showing;

	public virtual void OnWillAppear()
	{
		_showing = true;
		gameObject.SetActive(true);
	}

	public virtual void OnDidAppear()
	{
	}

	public virtual void OnWillDisappear()
	{
		_showing = false;
		gameObject.SetActive(false);
	}

	public bool isShowing()
	{
		return _showing;
	}
}
