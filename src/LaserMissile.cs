/*
 * Drives a charge-then-fire beam from this object toward the object named "Mothership".
 * StartFiring begins a charge, and Update counts charge time and then calls Fire every frame. Fire
 * ends the shot through StopFiring when the target is gone or firing time runs out, and StopFiring
 * starts a cooldown. While firing, a raycast finds the first Mothership or Minion collider on the
 * path: a minion is halted and held as a blocker, while the mothership takes damage over time.
 * IsBusy reports firing or cooling down, and OnPooled and OnDestroy tear down the line, explosion,
 * sound and any held minion.
 */
using UnityEngine;
using Vectrosity;
using DarkTonic.MasterAudio;

public class LaserMissile : MonoBehaviour 
{
	public Material lineMaterial;
	
	public GameObject chargeAnimationPrefab;
	private exSpriteAnimation _chargeAnimation;
	private exSprite _chargeSprite;
	private GameObject chargeAnimationParent;
	
	public GameObject chargeExplosionPrefab;
	private GameObject chargeExplosion;
	private exSpriteAnimation chargeExplosionAnimation;
	
	/// <summary>
	/// Chosen in Awake by encounter type. Fire indexes it from 0 to 6, so the chosen array needs at
	/// least seven textures.
	/// </summary>
	private Texture2D[] animationTextures;
	public Texture2D[] msAnimationTextures;
	public Texture2D[] latestAnimationTextures;
	
	public AudioClip chargeLaserBuildup;
	public AudioClip chargeLaserHitMothership;
	
	private GameObject _mothership;
	private PlaySoundResult _chargeHitMothership;
	private PlaySoundResult _chargeHitMinion;
	
	/// <summary>
	/// Seconds of charging before Fire starts being called. fireDuration is the seconds of firing
	/// after that, and damagePerSecond applies only to non-minion targets.
	/// </summary>
	public float chargeDuration = 1;
	public float fireDuration = 2;
	public float damagePerSecond = 50;
	
	private float timeCharging = 0;
	private bool firing = false;
	private float timeFiring = 0;
	
	private bool isCoolingDown = false;
	private float cooldownDuration;
	private float timeCoolingDown = 0;
	
	/// <summary>
	/// The minion currently held in the beam. It is killed when another minion replaces it, when
	/// the shot stops, or on pooling.
	/// </summary>
	private GameObject _minionBlocker = null;
	private VectorLine currentLine;
	
	void Awake()
	{
		if (Singleton<MissionDetails>.Instance.encounterType == "JUGGERNAUT")
		{
			animationTextures = msAnimationTextures;
		}
		else
		{
			animationTextures = latestAnimationTextures;
		}
	}
	
	void Start()
	{
		_mothership = GameObject.Find("Mothership");
	}
	
	public bool IsBusy()
	{
		return firing || isCoolingDown;
	}
	
	/// <summary>
	/// cd is the cooldown in seconds that StopFiring later starts. The charge animation object is
	/// created on first use and only reactivated afterwards, so _chargeAnimation and _chargeSprite
	/// stay set between shots.
	/// </summary>
	public void StartFiring(float cd)
	{
		firing = true;
		timeCharging = 0;
		timeFiring = 0;
		cooldownDuration = cd;
		
		if (chargeLaserBuildup != null)
		{
			Debug.Log("Playing build-up");
			MasterAudio.PlaySound(chargeLaserBuildup.name);
		}
		
		if (chargeAnimationParent == null)
		{
			chargeAnimationParent = (GameObject)Instantiate(chargeAnimationPrefab, transform.position, chargeAnimationPrefab.transform.rotation);
			chargeAnimationParent.transform.parent = transform;
			chargeAnimationParent.transform.forward = new Vector3(1, 0, 0);
			_chargeAnimation = chargeAnimationParent.GetComponentInChildren<exSpriteAnimation>();
			_chargeSprite = chargeAnimationParent.GetComponentInChildren<exSprite>();
		}
		else
		{
			chargeAnimationParent.SetActive(true);
		}
		_chargeAnimation.enabled = true;
		_chargeAnimation.Play(_chargeAnimation.animations[0].name);
	}
	
	/// <summary>
	/// Collapses the line to zero length and width instead of destroying it. Fire reuses the line,
	/// and the zero width marks the next shot's first frame.
	/// </summary>
	public void StopFiring()
	{
		firing = false;
		if (currentLine != null)
		{
			currentLine.points3 = new Vector3[] {transform.position, transform.position};
			currentLine.lineWidth = 0;
			currentLine.Draw3D();
		}
		// Releases the held minion by dealing damage equal to its max health and putting it back
		// on its path.
		if (_minionBlocker != null)
		{
			Damagable damagable = _minionBlocker.GetComponent<Damagable>();
			MinionPhysicsVehicle vehicle = _minionBlocker.GetComponent<MinionPhysicsVehicle>();
			damagable.OnDamage(damagable.maxHealth, LayerMask.NameToLayer("HeroProjectile"));
			vehicle.SetFollowPath();
		}
		
		// Relies on StartFiring having run at least once, since chargeAnimationParent is created
		// there.
		chargeAnimationParent.SetActive(false);
		if (chargeExplosion != null)
		{
			chargeExplosion.SetActive(false);
		}
		
		if (chargeLaserHitMothership != null)
		{
			MasterAudio.PauseSoundGroup(chargeLaserHitMothership.name);
			MasterAudio.PlaySound("JuggChargeLaserCooldown");
		}
		
		isCoolingDown = true;
		timeCoolingDown = 0;
	}
	
	void Update() 
	{
		// Firing and cooling down are separate phases. Fire first runs on the first frame after
		// timeCharging passes chargeDuration, roughly one second after StartFiring with the
		// default of 1.
		if (firing)
		{
			if (timeCharging > chargeDuration)
			{
				if (!_chargeAnimation.IsPlaying("ChargeLaserFiring"))
				{
					_chargeAnimation.Play("ChargeLaserFiring");
				}
				Fire();
			}
			timeCharging += Time.deltaTime;
		}
		else if (isCoolingDown)
		{
			if (timeCoolingDown > cooldownDuration)
			{
				isCoolingDown = false;
			}
			timeCoolingDown += Time.deltaTime;
		}
	}

	private void Fire()
	{
		if (currentLine == null)
		{
			currentLine = new VectorLine("LaserMissile", new Vector3[2] {transform.position, transform.position}, lineMaterial, 0);
		}
		
		// Width is 0 only on the first Fire call of a shot, either on a new line or after
		// StopFiring, so the hit sounds start once per shot.
		if (chargeLaserHitMothership != null && currentLine.lineWidth == 0)
		{
			MasterAudio.PauseSoundGroup(chargeLaserBuildup.name);
			_chargeHitMothership = MasterAudio.PlaySound("ChargeLaserHit");
			MasterAudio.PlaySound("Hero Death");
			currentLine.lineWidth = Screen.height * 0.05f;
		}
		
		// With no mothership, the shot ends at once and the hit sound is stopped.
		if (_mothership == null)
		{
			StopFiring();
			if (_chargeHitMothership != null)
			{
				_chargeHitMothership.ActingVariation.Stop(false);
			}
			return;
		}
		
		Vector3 target = _mothership.transform.position;
		Vector3 origin = transform.position;
		Vector3 direction = Vector3.Normalize(target - origin);
		float distance = Vector3.Distance(target, origin);
		RaycastHit hitInfo;
		
		// The ray reaches no further than the mothership and stops at the first collider on the
		// Mothership or Minion layer, so a minion in between blocks the beam.
		bool didHit = Physics.Raycast(transform.position, direction, out hitInfo, distance, LayerMaskHelper.OnlyIncluding(new int[] {LayerMask.NameToLayer("Mothership"), LayerMask.NameToLayer("Minion")}));
		chargeAnimationParent.transform.forward = direction;
		if (didHit)
		{
			Damagable damagable = hitInfo.collider.GetComponent<Damagable>();
			damagable = damagable.GetParentDamagable();
			if (damagable != null)
			{
				MinionPhysicsVehicle movable = damagable.GetComponent<MinionPhysicsVehicle>();
				if (movable != null)
				{
					// Runs only when a different minion enters the beam: the old blocker is killed
					// and released, and the new one is halted and marked. The fireDuration check
					// here only takes effect if the switch happens after firing time is up.
					if (movable.gameObject != _minionBlocker)
					{
						if (_minionBlocker != null)
						{
							Damagable blockerDamagable = _minionBlocker.GetComponent<Damagable>();
							MinionPhysicsVehicle blockerVehicle = _minionBlocker.GetComponent<MinionPhysicsVehicle>();
							blockerDamagable.OnDamage(blockerDamagable.maxHealth, LayerMask.NameToLayer("HeroProjectile"));
							blockerVehicle.SetFollowPath();
							blockerVehicle.SetLaseredState(false);
						}
						
						movable.StopFollowPath(false);
						movable.SetLaseredState(true);
						if (timeFiring > fireDuration)
						{
							movable.SetLaseredState(false);
							damagable.OnDamage(damagable.maxHealth, LayerMask.NameToLayer("HeroProjectile"));
						}
						_minionBlocker = movable.gameObject;
					}
					if (_chargeHitMothership != null)
					{
						AudioSource source = _chargeHitMothership.ActingVariation.GetComponent<AudioSource>();
						source.pitch = -3f;
						source.volume = 0.5f;
					}
				}
				else
				{
					// Mothership branch. Damage scales with frame time, so 50 per second over a
					// 0.02 s frame gives 1 point, while a still-held blocker takes 100 per frame.
					if (_minionBlocker != null)
					{
						Damagable blockerDamagable = _minionBlocker.GetComponent<Damagable>();
						blockerDamagable.OnDamage(100f, LayerMask.NameToLayer("HeroProjectile"));
					}
					damagable.OnDamage(damagePerSecond * Time.deltaTime, LayerMask.NameToLayer("HeroProjectile"));
					if (_chargeHitMothership != null)
					{
						AudioSource source = _chargeHitMothership.ActingVariation.GetComponent<AudioSource>();
						source.pitch = 1f;
						source.volume = 1f;
					}
				}
				
				Vector3 explosionPosition = hitInfo.point;
				// Shifted 2 units toward lower z so the explosion sits in front of the hit point.
				explosionPosition.z -= 2;
				if (chargeExplosion == null)
				{
					chargeExplosion = (GameObject)Instantiate(chargeExplosionPrefab, explosionPosition, chargeExplosionPrefab.transform.rotation);
					chargeExplosionAnimation = chargeExplosion.GetComponentInChildren<exSpriteAnimation>();
				}
				else
				{
					chargeExplosion.transform.position = explosionPosition;
					chargeExplosion.SetActive(true);
				}
				
				// A held minion gets the small explosion, otherwise the full one plays.
				if (_minionBlocker != null)
				{
					if (!chargeExplosionAnimation.IsPlaying("ChargeLaserSmallExplosionAnimation"))
					{
						chargeExplosionAnimation.Play("ChargeLaserSmallExplosionAnimation");
					}
				}
				else
				{
					chargeExplosionAnimation.enabled = true;
					if (!chargeExplosionAnimation.IsPlaying("ChargeLaserExplosionAnimation"))
					{
						chargeExplosionAnimation.Play("ChargeLaserExplosionAnimation");
					}
				}
			}
			// The beam starts 40 units along the direction, in x and y only, so it begins ahead of
			// the emitter.
			Vector3 lineStart = transform.position;
			lineStart.x += direction.x * 40;
			lineStart.y += direction.y * 40;
			currentLine.Resize(new Vector3[] {lineStart, hitInfo.point});
			currentLine.Draw3D();
		}
		
		// Advances the texture ten stages per second of firing: timeFiring 0.35 gives stage 3, and
		// from 0.6 s on it stays at stage 6.
		int animationStage = Mathf.FloorToInt(timeFiring * 10);
		animationStage = Mathf.Min(Mathf.Max(animationStage, 0), 6);
		lineMaterial.SetTexture("_MainTex", animationTextures[animationStage]);
		
		// Mathf.Lerp clamps t to 0..1, so the negative half of the sine pins both offsets at their
		// minimum. A sine of 0.5 gives offsets of 0 and 0, and a sine of -0.8 gives -5 and -0.2.
		// The scale axis swaps the direction's x and y.
		float wave = Mathf.Sin(timeFiring * 40);
		float widthOffset = Mathf.Lerp(-5f, 5f, wave);
		float scaleOffset = Mathf.Lerp(-0.2f, 0.2f, wave);
		Vector2 scaleAxis = new Vector2(direction.y, direction.x);
		currentLine.lineWidth = Screen.height * 0.05f + widthOffset;
		_chargeSprite.scale = new Vector2(2, 2) + scaleAxis * scaleOffset;
		
		// The time check comes after drawing, so the last beam frame is still drawn before
		// StopFiring resets the line.
		if (timeFiring > fireDuration) 
		{
			_chargeSprite.scale = new Vector2(2, 2);
			StopFiring();
		}
		
		timeFiring += Time.deltaTime;
	}
	
	/// <summary>
	/// Frees the line, destroys the explosion, stops the hit sound and kills any held minion.
	/// </summary>
	void OnPooled()
	{
		VectorLine.Destroy(ref currentLine);
		if (chargeExplosion)
		{
			Destroy(chargeExplosion);
		}
		if (_chargeHitMothership != null)
		{
			_chargeHitMothership.ActingVariation.Stop(false);
		}
		if (_minionBlocker != null)
		{
			Damagable damagable = _minionBlocker.GetComponent<Damagable>();
			damagable.OnDamage(damagable.maxHealth, LayerMask.NameToLayer("HeroProjectile"));
		}
	}
	
	void OnDestroy()
	{
		OnPooled();
	}
}
