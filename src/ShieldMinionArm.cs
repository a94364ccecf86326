/*
 * Added to each shield collider by ShieldMinion. Damage on the collider is passed up to the parent
 * vehicle's Damagable, and collisions are forwarded to the parent's OnCollisionEnter.
 */
using UnityEngine;

public class ShieldMinionArm : MonoBehaviour {

    private MinionPhysicsVehicle _physicsVehicle;

	void Awake(){
		_physicsVehicle = GetComponentInParent<MinionPhysicsVehicle>();
        Collider col = GetComponentInChildren<Collider>();
        DamagableBubbler bubbler = col.gameObject.AddComponent<DamagableBubbler>();
        bubbler.setTarget(_physicsVehicle.GetDamagable());
	}

	void OnCollisionEnter(Collision c){
        _physicsVehicle.OnCollisionEnter(c);
	}
}
