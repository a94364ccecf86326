/*
 * Forwards this child sprite leaving the screen to the minion vehicle on its parent.
 */
using UnityEngine;

public class MinionSprite : MonoBehaviour 
{
	private MinionBaseVehicle _vehicle;
	
	void Start()
	{
		_vehicle = transform.parent.GetComponent<MinionBaseVehicle>();
	}
	
	void OnBecameInvisible()
	{
		_vehicle.OnBecameInvisible();
	}
}
