/*
 * On Awake, sets the background's layer0moveSpeed to 1, gives the Mothership 1000 scrap and
 * broadcasts three UpdateShipComponent messages.
 */
using UnityEngine;

public class TutorialMission : MonoBehaviour {

	void Awake() {
		GameObject.Find("LEVEL_BG").GetComponent<Background>().layer0moveSpeed = 1;

		MothershipVehicle mothership = GameObject.Find("Mothership").GetComponent<MothershipVehicle>();

		mothership.AddScrap(1000);

		Messenger.Broadcast("UpdateShipComponent", 0, 1, 2); //SPLIT
		Messenger.Broadcast("UpdateShipComponent", 1, 2, 2); //SPEED
		Messenger.Broadcast("UpdateShipComponent", 2, 4, 2); //SHIELD

	}

}
