using UnityEngine;
using DarkTonic.MasterAudio;

public class Scrap : MonoBehaviour {
	
	/// <summary>
	/// Any trigger contact counts as a pickup. It needs an object named "Mothership" with a
	/// MothershipVehicle.
	/// </summary>
	void OnTriggerEnter(Collider c)
	{
		GameObject ship = GameObject.Find("Mothership");
		
		MothershipVehicle mothershipScript = ship.GetComponent<MothershipVehicle>();
		
		mothershipScript.AddScrap(1);
		
		MasterAudio.PlaySound("scrap_pickup");
		
		Destroy(gameObject);
	}
}
