using UnityEngine;
using System.Collections;

/// <summary>
/// Full-screen black sprite on its own panel at depth 1000 that fades between two colours. Its
/// collider catches UI input while the curtain is closed.
/// </summary>
public class CurtainHelper : MonoBehaviour
{
	public UIAtlas uiAtlas;
	public string spriteName;
	
	private UISprite _sprite;
	public delegate void CurtainChangeCallback();
	
	void Awake()
	{	
		GameObject curtainPanelGO = new GameObject("CurtainPanel");
		curtainPanelGO.layer = LayerMask.NameToLayer("UILayer");
		curtainPanelGO.transform.parent = gameObject.transform;
		
		UIPanel curtainUIPanel = curtainPanelGO.AddComponent<UIPanel>();
		curtainUIPanel.depth = 1000;
		
		GameObject curtainGO = new GameObject("Curtain");
		curtainGO.layer = LayerMask.NameToLayer("UILayer");
		
		_sprite = curtainGO.AddComponent<UISprite>();
		_sprite.atlas = uiAtlas;
		_sprite.depth = 1000;
		_sprite.color = Color.black;
		_sprite.spriteName = spriteName;
		curtainGO.AddComponent<BoxCollider>();
		
		curtainPanelGO.transform.localPosition = new Vector3(0, 0, 600);
		curtainGO.transform.parent =  curtainPanelGO.transform;
		curtainGO.transform.localPosition = new Vector3(0, 0, 0);
		// The huge scale lets the sprite cover the screen at any resolution.
		curtainGO.transform.localScale = new Vector3(100000, 100000, 100000);
	}
	
	public void AnimateCurtain(bool open, Color from, Color to, float duration, CurtainChangeCallback callback)
	{
		StartCoroutine(AnimateCurtainRoutine(open, from, to, duration, callback));
	}
	
	/// <summary>
	/// Closing turns the collider on before the fade, and opening turns it off only after the fade.
	/// Time comes from TimeKeeper animation time, not Time.deltaTime. If duration is 0 or less, the
	/// colour jumps straight to the target. The callback runs last.
	/// </summary>
	public IEnumerator AnimateCurtainRoutine(bool open, Color from, Color to, float duration, CurtainChangeCallback callback)
	{
		float elapsed = 0;
		
		if (!open)
		{
			_sprite.GetComponent<Collider>().enabled = true;
		}
		
		while (elapsed < duration)
		{
			_sprite.color = Color.Lerp(from, to, elapsed / duration);
			elapsed += TimeKeeper.Instance().AnimationTime();
			yield return null;
		}
		_sprite.color = to;
		
		if (open)
		{
			_sprite.GetComponent<Collider>().enabled = false;
		}
		
		if (callback != null)
		{
			callback();
		}
	}
}
