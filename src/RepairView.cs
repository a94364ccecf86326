/*
 * Drives a repair screen: while enabled it listens on the Messenger for mothership health, scrap
 * metal and upgrader messages, and turns them into a health bar width, a wireframe colour,
 * counters and a fading message. SetMothershipHealth stores the widths that Update applies each
 * frame. RepairMothership requests a repair through a broadcast instead of changing health itself.
 */
using UnityEngine;
using System.Collections;

public class RepairView : PostEncounterView
{
	public UISprite _mothershipHealthBar;
	public UISprite _wireframeSprite;
	public UILabel _scrapCount;
	public UILabel _upgraderMessage;
	public UILabel _healthAmount;
	public UISprite _nextPortraitSprite;
	Color targetHealthColor = Color.green;
	
	float startWidth;
	float fromWidth;
	float toWidth;
	
	void Awake()
	{
		// The bar's designed width is taken as full health, and health fractions are scaled
		// against it.
		startWidth = _mothershipHealthBar.width;
	}
	
	void OnEnable()
	{
		// Each listener added here is removed in OnDisable with the same signature, so a disabled
		// view receives no events.
		Messenger.AddListener<float,float>("OnMothershipHealthChange", SetMothershipHealth);
		Messenger.AddListener<float>("onScrapMetalUpdate", UpdateScrapMetal);
		Messenger.AddListener<string>("UpgraderMessage", OnUpgraderMessage);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener<float,float>("OnMothershipHealthChange", SetMothershipHealth);
		Messenger.RemoveListener<float>("onScrapMetalUpdate", UpdateScrapMetal);
		Messenger.RemoveListener<string>("UpgraderMessage", OnUpgraderMessage);
	}
	
	void Update()
	{	
		// Lerp clamps its factor to 1, so at a frame time of 0.016 s the factor is 16 and the
		// width jumps straight to toWidth.
		_mothershipHealthBar.width = Mathf.FloorToInt(Mathf.Lerp(fromWidth, toWidth, Time.deltaTime * 1000));
	}
	
	public override void OnWillAppear()
	{
		base.OnWillAppear();
		
		Messenger.Broadcast("ShowingRepairDialog");
	}
	
	public void RepairMothership()
	{
		// Stopping by name ends any running message fade before the text is blanked.
		StopCoroutine("UpgraderMessage");
		
		_upgraderMessage.text = string.Empty;
		Messenger.Broadcast<int, int, int>("UpdateShipComponent", 3, (int)MothershipVehicle.MothershipUpgradeTypes.REPAIR_20, 0);
	}
	
	public void SetMothershipHealth(float currentHealth, float maxHealth)
	{	
		fromWidth = _mothershipHealthBar.width;
		// currentHealth is used as a fraction: 0.6 of a 300-wide bar gives 180.
		toWidth = Mathf.FloorToInt(currentHealth * startWidth);

		// Without a wireframe sprite the health text below is not updated either.
		if(_wireframeSprite == null)
			return;
		
		// Sorts the fraction into quarters: 0.6 gives ceil(2.4) - 1 = 2 (yellow), 0 gives -1
		// clamped to 0 (red), and 1.0 gives 3 (green).
		int healthState = Mathf.Max(Mathf.CeilToInt(currentHealth * 4.0f) - 1, 0);
		
		if(healthState == 0)
			_wireframeSprite.color = Color.red;
		else if(healthState == 1)
			_wireframeSprite.color = new Color(1.0f, 150.0f/255.0f, 0);
		else if(healthState == 2)
			_wireframeSprite.color = Color.yellow;
		else
			_wireframeSprite.color = Color.green;
		
		_healthAmount.text = "Health: " + Mathf.FloorToInt(currentHealth * maxHealth).ToString() + "/" + maxHealth.ToString();
	}
	
	void UpdateScrapMetal(float metal)
	{
		_scrapCount.text = metal.ToString();
	}
	
	void OnUpgraderMessage(string message)
	{
		StopCoroutine("UpgraderMessage");
		// Restarting means every new message gets a full three seconds before it fades.
		StartCoroutine("UpgraderMessage", message);
	}

	IEnumerator UpgraderMessage(string message)
	{
		Color c = _upgraderMessage.color;
		c.a = 1.0f;
		
		_upgraderMessage.text = message;
		_upgraderMessage.color = c;
		
		yield return new WaitForSeconds(3.0f);
		
		float t = 0.0f;
		float duration = 1.0f;
		
		// SmoothStep eases alpha from 1 to 0 over one second of frame time, and the loop ends once
		// t passes 1.
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			c.a = Mathf.SmoothStep(1.0f, 0.0f, t);
			_upgraderMessage.color = c;
			yield return null;
		}
	}
	
	public void SetNextSprite(string spriteName)
	{
		_nextPortraitSprite.spriteName = spriteName;
	}
}
