using UnityEngine;
using System.Collections;

/// <summary>
/// A Juggernaut mine that slides to its far node and then, every waitBetweenFire seconds, fires
/// its TargetedShot at the Mothership with turretMineProjectileDamage. It is gone once its
/// Damagable, if it has one, runs out of health.
/// </summary>
public class TurretMine : Deployable {

	public float turretMineProjectileDamage = 1.0f;
	public float waitBetweenFire = 1.0f;

	private TargetedShot _shot;
	private Damagable _damagable;
	private bool _deployed;
	private float _sinceFire;

	void Awake() {
		_shot = GetComponentInChildren<TargetedShot>();
		_damagable = GetComponent<Damagable>();
	}

	void Start() {
		_shot.SetTarget(GameObject.Find("Mothership").transform);
	}

	public override void OnCreate(SpatialNode start, SpatialNode end) {
		StartCoroutine(Deploy(start, end));
	}

	IEnumerator Deploy(SpatialNode start, SpatialNode end) {
		float duration = 2.0f;
		float elapsed = 0.0f;

		_aiManager.AcquireNodeLock(end, this);

		while (elapsed < duration) {
			GetComponent<Rigidbody>().MovePosition(Vector3.Lerp(start.transform.position, end.transform.position, elapsed / duration));
			elapsed += Time.deltaTime;
			yield return null;
		}

		GetComponent<Rigidbody>().MovePosition(end.transform.position);
		OnFullyDeployed();
	}

	public override void OnFullyDeployed() {
		_deployed = true;
	}

	void Update() {
		if (_damagable != null && _damagable.Health <= 0.0f) {
			Destroy(gameObject);
			return;
		}
		if (!_deployed) {
			return;
		}

		_sinceFire += Time.deltaTime;
		if (_sinceFire >= waitBetweenFire) {
			_sinceFire = 0.0f;
			_shot.damageAmt = turretMineProjectileDamage;
			_shot.Fire(Vector3.zero);
		}
	}
}
