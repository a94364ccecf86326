using UnityEngine;

/// <summary>
/// A Damagable counted in hits. Each point of damage, rounded up, takes one hit, and the health
/// follows the hits left: maxHealth * hitsRemaining / hitCount. It reaches 0, and the owner dies,
/// when the hits run out.
/// </summary>
public class DamagableHitCount : Damagable {

	public int hitCount = 1;
	public int hitsRemaining = 1;

	protected override void Awake() {
		base.Awake();
		hitsRemaining = hitCount;
	}

	public override bool IsHitCount() {
		return true;
	}

	public override void OnDamage(float amount, int layer) {
		OnDamageHitCount(Mathf.CeilToInt(amount), layer);
	}

	public void OnDamageHitCount(int hits, int layer) {
		hitsRemaining = Mathf.Max(hitsRemaining - hits, 0);
		float health = hitCount > 0 ? maxHealth * hitsRemaining / hitCount : 0.0f;
		float amount = currentHealth - health;
		currentHealth = health;
		Notify(DamageCallback, amount);
	}
}
