/*
 * A minion that follows its path as a one-hit target, then stops, turns kinematic and swings its
 * two shields outward while its hit count rises to the level's life value. Awake adds
 * ShieldMinionArm to each shield collider and makes the shields ignore collisions with the body.
 * Damage flashes the sprites green for 0.1 seconds.
 */
using UnityEngine;
using System.Collections;

public class ShieldMinion : MinionTypeBase {
	
	private DamagableHitCount _damagable;	
	public GameObject leftShield;
    public GameObject rightShield;

	private exSprite [] sprites;

	protected override void Awake() {
		base.Awake();

		_damagable = GetComponent<DamagableHitCount>();
		sprites = GetComponentsInChildren<exSprite>();

        Collider leftCollider = leftShield.GetComponentInChildren<Collider>();
        Collider rightCollider = rightShield.GetComponentInChildren<Collider>();
        leftCollider.gameObject.AddComponent<ShieldMinionArm>();
        rightCollider.gameObject.AddComponent<ShieldMinionArm>();

        Physics.IgnoreCollision(rightCollider, GetComponent<Collider>(), true);
        Physics.IgnoreCollision(leftCollider, GetComponent<Collider>(), true);

        _damagable.DamageCallback.Add(OnDamage);
	}

    public override void OnPathEnd()
    {
        _vehicle.StopFollowPath(false);
        GetComponent<Rigidbody>().isKinematic = true;
        StartCoroutine(ExtendArms());
    }

	void OnDamage(float amt) {
		StartCoroutine(FlashDamage(0.1f));
	}

    /// <summary>
    /// Does not call base.SetLevelDetails; it sets speed and damage itself and forces a single hit
    /// until ExtendArms raises the count.
    /// </summary>
    public override void SetLevelDetails(PortState.MinionTypeLevelDetail levelDets)
    {
        levelDetails = levelDets;

        _damagable.hitCount = 1;
        _damagable.hitsRemaining = 1;

        // maxSpeed is multiplied rather than assigned, so calling this twice applies the speed
        // factor twice.
        _vehicle.maxSpeed *= levelDets.speed;
        _vehicle.damageMultiplier = levelDets.damage;

        if (onDetailsChange != null)
        {
            onDetailsChange(levelDets);
        }
    }

	IEnumerator ExtendArms() {

		Transform right = rightShield.transform;
		Transform left = leftShield.transform;
		
		Quaternion localRight = right.localRotation;
		Quaternion localLeft = left.localRotation;

        // life is truncated to an int, so 2.9 gives 2 hits, and hitsRemaining is reset rather than
        // topped up.
        _damagable.hitCount = (int)levelDetails.life;
        _damagable.hitsRemaining = (int)levelDetails.life;

		float t = 0.0f;
		float duration = 0.25f;

		// t advances by deltaTime/0.25, so the swing takes about a quarter second. The angles are
		// rebuilt from 0 every frame, whatever the starting rotation was, and because SmoothStep
		// clamps t, the last step lands on 90 and -90 exactly.
		while (t <= 1.0f) {
			t += Time.deltaTime / duration;
			float step = Mathf.SmoothStep(0.0f, 1.0f, t);
			localRight.eulerAngles = new Vector3( Mathf.Lerp( 0 , 90 , step ) , 0 , 0 ) ;
			localLeft .eulerAngles = new Vector3( Mathf.Lerp( 0 , -90 , step ) , 0 , 0 ) ;
			
			right.localRotation = localRight;
			left.localRotation  =  localLeft;
			
			yield return null;
		} 
	}

	IEnumerator FlashDamage(float duration) {
       
        float elapsed = 0.0f;

		for (int i = 0; i < sprites.Length; i++) {
			sprites[i].color = Color.green;
		}

        while(elapsed < duration)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }

		for (int i = 0; i < sprites.Length; i++) {
			sprites[i].color = Color.white;
		}
	}
}
