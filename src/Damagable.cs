using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Health of anything that can be hit. OnDamage and OnHeal change currentHealth and then call every
/// DamageCallback or HealCallback with the amount. collisionType tells a colliding object how to
/// treat this one, and outDamageAmount is what this object deals on impact.
/// </summary>
public class Damagable : MonoBehaviour {

	public enum COLLISION_TYPE {
		SHIP,
		MINION,
		SMALL_LASER,
		BULLET,
		REFLECT,
		DISABLE,
		TOOL
	}

	public COLLISION_TYPE collisionType;
	public float maxHealth = 100.0f;
	public float currentHealth = 100.0f;
	public float outDamageAmount;
	public Color32[] colors;
	public AudioClip _destroySound;

	public List<Callback<float>> DamageCallback = new List<Callback<float>>();
	public List<Callback<float>> HealCallback = new List<Callback<float>>();

	public float Health {
		get { return currentHealth; }
		set { currentHealth = value; }
	}

	public float MaxHealth {
		get { return maxHealth; }
		set { maxHealth = value; }
	}

	/// <summary>
	/// Every object starts at full health.
	/// </summary>
	protected virtual void Awake() {
		currentHealth = maxHealth;
	}

	public void SetMaxHealth(float health) {
		maxHealth = health;
		currentHealth = health;
	}

	public virtual void OnDamage(float amount, int layer) {
		currentHealth -= amount;
		Notify(DamageCallback, amount);
	}

	/// <summary>
	/// Health never rises above maxHealth.
	/// </summary>
	public void OnHeal(float amount) {
		currentHealth = Mathf.Min(currentHealth + amount, maxHealth);
		Notify(HealCallback, amount);
	}

	public virtual bool IsHitCount() {
		return false;
	}

	/// <summary>
	/// The Damagable that really takes this object's damage; a part forwarding to its owner returns
	/// the owner.
	/// </summary>
	public virtual Damagable GetParentDamagable() {
		return this;
	}

	// A copy, so a callback may remove itself while the list runs.
	protected void Notify(List<Callback<float>> callbacks, float amount) {
		foreach (Callback<float> callback in callbacks.ToArray()) {
			callback(amount);
		}
	}
}
