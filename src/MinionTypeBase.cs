using UnityEngine;

/// <summary>
/// Base of the minion types. It applies a port level to its vehicle and hears the vehicle's path
/// events; a plain minion flies straight on at the end of its path.
/// </summary>
public class MinionTypeBase : MonoBehaviour {

	protected MinionPhysicsVehicle _vehicle;
	protected exSprite _sprite;

	public PortState.MinionTypeLevelDetail levelDetails;
	public Callback<PortState.MinionTypeLevelDetail> onDetailsChange;

	protected virtual void Awake() {
		_vehicle = GetComponent<MinionPhysicsVehicle>();
		_sprite = GetComponentInChildren<exSprite>();
	}

	/// <summary>
	/// The level multiplies the speed and sets the damage; its life, when given, is the number of
	/// hits the minion takes.
	/// </summary>
	public virtual void SetLevelDetails(PortState.MinionTypeLevelDetail levelDets) {
		levelDetails = levelDets;
		_vehicle.maxSpeed *= levelDets.speed;
		_vehicle.damageMultiplier = levelDets.damage;

		DamagableHitCount damagable = GetComponent<DamagableHitCount>();
		if (damagable != null && levelDets.life > 0) {
			damagable.hitCount = (int)levelDets.life;
			damagable.hitsRemaining = (int)levelDets.life;
		}

		if (onDetailsChange != null) {
			onDetailsChange(levelDets);
		}
	}

	public virtual void OnPathEnd() {
		_vehicle.StopFollowPath(true);
	}

	public virtual void OnStopFollowPath(bool keepMoving) { }
}
