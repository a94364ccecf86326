/*
 * Makes a minion take twice its usual health, and ties the vehicle's damage multiplier to the hits
 * it has left. It registers OnDamage with the hit-count damagable in Awake and removes it on
 * destroy.
 */
using UnityEngine;

public class DoubleHealthMinion : MinionTypeBase {

	private DamagableHitCount _damagable;

	protected override void Awake() {
		base.Awake();

		_damagable = GetComponent<DamagableHitCount>();
		_damagable.MaxHealth *= 2.0f;
		_damagable.Health = _damagable.MaxHealth;
		_damagable.DamageCallback.Add(OnDamage);

        // Set once here so the multiplier is right before any hit; with 2 hits left it is 1.0, and
        // OnDamage lowers it to 0.5 at 1 hit.
        _vehicle.damageMultiplier = _damagable.hitsRemaining * 0.5f;
	}

    void OnDamage(float damage)
    {
        // At one hit left the sprite changes to the damaged frame, named from the quality string
        // and the one-based level, so level index 0 asks for "...-minion-2hit-lvl1-1".
        if(_damagable.hitsRemaining == 1)
        {
            string spriteName = ResourceManager.Instance.GetQualityString() + "-minion-2hit-lvl" + (levelDetails.index + 1).ToString() + "-1";
            int idx = _sprite.atlas.GetIndexByName(spriteName);
            _sprite.SetSprite(_sprite.atlas, idx, false);
        }

        _vehicle.damageMultiplier = _damagable.hitsRemaining * 0.5f;
    }

	void OnDestroy() {
		_damagable.DamageCallback.Remove(OnDamage);
	}
}
