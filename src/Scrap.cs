using UnityEngine;
using DarkTonic.MasterAudio;

public class Scrap : MonoBehaviour {
	
	private bool _collected;

	/// <summary>
	/// Any trigger contact counts as a pickup, once: the destroy waits for the frame's end. It needs
	/// an object named "Mothership" with a MothershipVehicle.
	/// </summary>
	void OnTriggerEnter(Collider c)
	{
		if (_collected)
		{
			return;
		}
		_collected = true;
		GameObject ship = GameObject.Find("Mothership");
		
		MothershipVehicle mothershipScript = ship.GetComponent<MothershipVehicle>();
		
		mothershipScript.AddScrap(1);
		
		MasterAudio.PlaySound("scrap_pickup");
		
		Destroy(gameObject);
	}
}
