/*
 * Base for vehicles: it holds the Damagable that subclasses assign and offers empty damage and
 * disable hooks to override.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour {

	protected Damagable _damagable;

	public virtual void RespondToDamage(int layer) { }
	public virtual void SetDisabled() { }
	public virtual Damagable GetDamagable() { return _damagable; }
}
