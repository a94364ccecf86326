/*
 * Moves a minion along a Path2 with a Rigidbody, then resolves what happens when it hits other
 * objects. SetPath stores the path, builds a spline when useSmoothPath is set, and calls
 * SetFollowPath, which enables collisions and starts the launch and fly sounds. While following,
 * FixedUpdate either steers toward successive timestamped points (NormalPath) or places the minion
 * along the spline by elapsed time (SmoothPath). When a path ends, the minion keeps moving
 * straight and OnPathEnd is raised. OnCollisionEnter chooses by the other object's collision type
 * whether to explode, damage it or be pushed, and Update destroys the minion once its health
 * reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class MinionPhysicsVehicle : MinionBaseVehicle 
{
	public enum DestructionType 
	{
		DEAD,
		SPLIT,
		UPGRADE,
		DOWNGRADE
	}
	
	private float lastPointTime = 0;
	/// <summary>
	/// Speed of the current segment, capped at maxSpeed; it is also used for the end-of-path
	/// velocity and by LastVelocity.
	/// </summary>
	private float lastVelocity = 0;
	/// <summary>
	/// Last travel direction, used for the straight drift after the smooth path ends and by
	/// LastVelocity.
	/// </summary>
	private Vector3 lastForward;
	
	protected TimestampPoint fromPoint = null;
	protected TimestampPoint goToPoint = null;
	
	private Collider _collider;
	public bool launched = false;
	
	private exSprite _sprite;
	private exSprite[] _childrenSprites;
	
	private float smoothPathElapsed = 0.0f;
	private VectorLine spline;
	
	public float damageMultiplier = 1.0f;
	
	public static Color LASER_COLOR = new Color(1.0f, 1.0f, 0.0f);
	
	private bool constantForward = false;
	
	public bool pathEnded = false;
	public bool online = false;
	
	public DebrisParticleEffect _debrisPrefabDirectional;
	public DebrisParticleEffect _debrisPrefabRadial;
	
	private Damagable.COLLISION_TYPE lastCollisionType;
	
	private void Awake()
	{
		// Must be a DamagableHitCount, because OnCollisionEnter casts _damagable to that type.
		_damagable = GetComponent<DamagableHitCount>();
		_sprite = GetComponentInChildren<exSprite>();	
		_childrenSprites = GetComponentsInChildren<exSprite>();
		_collider = GetComponent<Collider>();
		
		_damagable.DamageCallback.Add(OnDamage);	
		_baseType = GetComponent<MinionTypeBase>();
	}
	
	public void SetFollowPath()
	{
		online = true;
		FollowPath = true;
		launched = true;
		DarkTonic.MasterAudio.MasterAudio.PlaySound(_launchEffect.name);
		// The fly sound name is suffixed with portIndex + 1, so port 0 plays name + "1"; the same
		// name is stopped when following ends, on destruction and on pooling.
		DarkTonic.MasterAudio.MasterAudio.PlaySound(_flyEffect.name + (portIndex + 1));
		_collider.enabled = true;
	}
	
	/// <summary>
	/// Clearing constantForward stops FixedUpdate from pushing the minion; keepMoving then picks
	/// forward at maxSpeed or a full stop.
	/// </summary>
	public override void StopFollowPath(bool keepMoving)
	{
		FollowPath = false;
		constantForward = false;
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(_flyEffect.name + (portIndex + 1));
		if(keepMoving)
		{
			this.GetComponent<Rigidbody>().velocity = transform.forward * maxSpeed;
		}
		else
		{
			this.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		_baseType.OnStopFollowPath(keepMoving);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The collider mirrors launched every frame, so a minion that was never launched cannot
		// collide.
		_collider.enabled = launched;
		if(_damagable.Health <= 0.0f)
		{
			CleanupAndDestroy(this.transform.position, true, DestructionType.DEAD);
			
			if(parentPort != null)
				parentPort.MinionDestroyed();
		}
	}
	
	private void FixedUpdate()
	{
		if(FollowPath)
		{
			if(!useSmoothPath)
				NormalPath();
			else
				SmoothPath();
			
			lastForward = transform.forward;
		}
		else if(constantForward)
		{
			// Velocity is reapplied on every physics step, which overrides any change from
			// collisions.
			this.GetComponent<Rigidbody>().velocity = lastForward * maxSpeed;
		}
	}
	
    public override void SetPath(Path2 p)
    {
		if(!useSmoothPath)
		{
        	path = p;
		}
		else
		{
			path = p;
			
			Vector3[] points = new Vector3[p.points.Count];
			
			// The line holds 251 points because MakeSpline with 250 segments needs segments + 1
			// points.
			spline = new VectorLine("path", new Vector3[251], Color.white, null, 1.0f, LineType.Continuous);
						
			for(int i=0; i < p.points.Count; i++)
			{
				TimestampPoint point = p.points[i];
				points[i] = point.point;
			}
						
			spline.MakeSpline(points, 250);	
		}
		SetFollowPath();
	}
	
	private void SmoothPath()
	{
		// Progress is elapsed time over the time needed at maxSpeed: with length 100 and maxSpeed
		// 20 the total is 5 s, so after 2.5 s the fraction is 0.5. Heading comes from a sample
		// 0.0001 further along.
		float splineDist = spline.GetLength();
		float splineTotalTime = splineDist/maxSpeed;
		float splineTimePercent = smoothPathElapsed/splineTotalTime;
			
		Vector3 curPos = spline.GetPoint3D01(splineTimePercent);
		Vector3 futurePos = spline.GetPoint3D01(splineTimePercent + 0.0001f);
			
		Vector3 dif = (futurePos - curPos).normalized;
			
		if(dif != Vector3.zero)
			transform.forward = dif;
		
		SetToSplinePosition(curPos);
		smoothPathElapsed += Time.fixedDeltaTime;
		
		// The end test uses the fraction from before elapsed was advanced, and then hands motion
		// over to the constantForward drift.
		if(splineTimePercent >= 1.0f)
		{
			this.GetComponent<Rigidbody>().velocity = transform.forward * maxSpeed;
			FollowPath = false;
			constantForward = true;
			pathEnded = true;
			_baseType.OnPathEnd();	
		}
	}
	
	private void SetToSplinePosition(Vector3 splinePosition)
	{
		// Removes the local x part of the velocity and keeps y and z, then snaps the position onto
		// the spline.
		Transform _transform = transform;
		Rigidbody _rigidbody = GetComponent<Rigidbody>();	
		Vector3 localVelocity = _transform.InverseTransformDirection(_rigidbody.velocity);
		localVelocity = new Vector3(0.0f, localVelocity.y, localVelocity.z);
		_rigidbody.velocity = _transform.TransformDirection(localVelocity);
		
		Vector3 newPosition = new Vector3(splinePosition.x, splinePosition.y, splinePosition.z);
		_transform.position = newPosition;
	}
	
	private void NormalPath()
	{
		//We are at the start of the path.
		if(goToPoint == null && !path.AtEnd()) 
		{
			//We want the startup position and velocity to match the original launch point.
			goToPoint = path.Begin(); 
			transform.position = goToPoint.point;
			fromPoint = goToPoint;
			
			goToPoint = path.Next();
			
			float dist = (goToPoint.point - fromPoint.point).magnitude;
			float time = goToPoint.timestamp;
			
			// Segment speed is distance over the target timestamp, capped at maxSpeed. Distance 10
			// with timestamp 0.5 gives 20; with maxSpeed 15 the speed is 15 and the timestamp is
			// rewritten to 10 / 15 ≈ 0.667.
			lastVelocity = Mathf.Min(dist/time, maxSpeed);
			goToPoint.timestamp = dist/lastVelocity; //We want to take into account if we max out our velocity.
			lastForward = (goToPoint.point - fromPoint.point).normalized;
		}
		
		if(goToPoint != null)
		{
			float curMag = Vector3.Distance(transform.position, goToPoint.point);
			
			// Within 0.8 units, or within one physics step, the point counts as reached and the next
			// segment starts.
			if(curMag > Mathf.Max(0.8f, lastVelocity * Time.fixedDeltaTime))
			{
				Vector3 newForward = (goToPoint.point - transform.position).normalized;
				// Velocity is re-aimed from the actual position on every step, so drift off the
				// segment is corrected.
				GetComponent<Rigidbody>().velocity = lastVelocity * newForward;
				
				//Lets add a force for good measure towards this point, if the velocities are not enough.
				GetComponent<Rigidbody>().AddForce(Time.fixedDeltaTime * lastVelocity * newForward, ForceMode.VelocityChange);
				lastPointTime += Time.fixedDeltaTime;
			}
			else
			{
				lastPointTime = 0.0f;
				fromPoint = goToPoint;
				
				goToPoint = path.Next();
				
				if(goToPoint != null)
				{
					float dist = (goToPoint.point - fromPoint.point).magnitude;
					float time = goToPoint.timestamp;
					
					lastVelocity = Mathf.Min(dist/time, maxSpeed);
					goToPoint.timestamp = dist/lastVelocity; //We want to take into account if we max out our velocity.
					lastForward = (goToPoint.point - fromPoint.point).normalized;
						
					// Setting right to +z before forward fixes the roll. The scale is then made
					// all positive or all negative by the sign of the resulting right.z.
					transform.right = new Vector3(0.0f, 0.0f, 1.0f);
					transform.forward = lastForward;
					
					if(transform.right.z > 0.0f)
					{
						Vector3 scale = transform.localScale;
						transform.localScale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
					}
					else
					{
						Vector3 scale = transform.localScale;
						transform.localScale = new Vector3(-Mathf.Abs(scale.x), -Mathf.Abs(scale.y), -Mathf.Abs(scale.z));
					}
				}
				
				//Once we are done with normal movement, continue straight until ending.
				if(path.AtEnd())
				{
					GetComponent<Rigidbody>().velocity = lastForward * Mathf.Min(lastVelocity, maxSpeed);
					pathEnded = true;
					FollowPath = false;
					_baseType.OnPathEnd();
				}
			}
		}
		//Ending Condition
		else if(path.AtEnd())
		{
			GetComponent<Rigidbody>().velocity = lastForward * Mathf.Min(lastVelocity, maxSpeed);
			pathEnded = true;
			_baseType.OnPathEnd();
		}
	}
	
	/// <summary>
	/// Only minions with a parent port are destroyed here, after the port is notified; MinionSprite
	/// forwards its own invisibility to this method.
	/// </summary>
	public override void OnBecameInvisible()
	{
		if(parentPort)
		{
			parentPort.MinionDestroyed();	
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// The outcome depends on the other object's type. REFLECT bounces back without exploding, and
	/// the push back only happens on the first hit. DISABLE does nothing. TOOL explodes and damages
	/// the other object. SHIP damages and explodes when online; otherwise the minion is pushed away
	/// at the hero's moveSpeed. MINION explodes and deals 1 hit or 50 × hitCount. SMALL_LASER takes
	/// 50 × hitCount and then the damage below as well.
	/// </summary>
	public void OnCollisionEnter(Collision c)
	{
		bool explode = true;
		bool damageHeroes = false;
		
		Damagable other = c.gameObject.GetComponent<Damagable>();
		DamagableHitCount thisDamagable = (DamagableHitCount)_damagable;
		if(other != null)
		{			
			if(other.collisionType == Damagable.COLLISION_TYPE.REFLECT)
			{
				explode = false;
				damageHeroes = true;
				if(path.points.Count > 0 && thisDamagable.hitCount == 1)
				{
					this.StopFollowPath(false);
					this.GetComponent<Rigidbody>().AddForce(transform.forward * -maxSpeed, ForceMode.VelocityChange);
					this.GetComponent<Rigidbody>().AddTorque(c.contacts[0].normal * -maxSpeed, ForceMode.VelocityChange);
				}
			}
			else if(other.collisionType == Damagable.COLLISION_TYPE.DISABLE)
			{
				explode = false;
				damageHeroes = false;	
			}
			else if(other.collisionType == Damagable.COLLISION_TYPE.TOOL)
			{
				damageHeroes = true;
			}
			else if(other.collisionType == Damagable.COLLISION_TYPE.SHIP)
			{
				if(online)
				{
					damageHeroes = true;
					explode = true;
				}
				else
				{
					Vector3 pushDirection = (transform.position - c.transform.position).normalized;
					HeroVehicle hero = c.transform.GetComponent<HeroVehicle>();
					float heroSpeed = hero._config.getFloat("moveSpeed");
				
					explode = false;
					damageHeroes = false;
					GetComponent<Rigidbody>().AddForce(pushDirection * heroSpeed, ForceMode.VelocityChange);
				}
			}
			else if(other.collisionType == Damagable.COLLISION_TYPE.MINION)
			{
				explode = true;
				if(other.IsHitCount())
				{
					DamagableHitCount otherHitCount = (DamagableHitCount)other;
					otherHitCount.OnDamageHitCount(1, gameObject.layer);
				}
				else
				{
					other.OnDamage(50 * thisDamagable.hitCount, gameObject.layer);
				}
			}
			else if(other.collisionType == Damagable.COLLISION_TYPE.SMALL_LASER)
			{
				other.OnDamage(50 * thisDamagable.hitCount, gameObject.layer);
				damageHeroes = true;
				explode = true;
			}
			
			// Hit-count targets lose hitCount hits; the others take 50 × damageMultiplier, so a
			// multiplier of 1.5 deals 75.
			if(damageHeroes)
			{
				if(other.IsHitCount())
				{
					other.OnDamage(thisDamagable.hitCount, gameObject.layer);
				}
				else
				{
					other.OnDamage(50 * damageMultiplier, gameObject.layer);
				}
			}
			
			lastCollisionType = other.collisionType;
		}
		
		// Against a ship, all remaining hits are removed at once; any other exploding contact
		// costs one hit. Contacts with no Damagable leave the minion untouched.
		if(explode && other != null)
		{
			if(other.collisionType == Damagable.COLLISION_TYPE.SHIP)
			{
				thisDamagable.OnDamageHitCount(thisDamagable.hitsRemaining, other.gameObject.layer);
			}
			else
			{
				thisDamagable.OnDamage(1.0f, other.gameObject.layer);
			}
		}
		
		// Debris spawns where the other object died, except for lasers and same-type contacts:
		// radial if this minion also died, directional otherwise.
		if(_debrisPrefabRadial != null && other != null && other.Health <= 0.0f && 
			other.collisionType != Damagable.COLLISION_TYPE.SMALL_LASER && 
			other.collisionType != _damagable.collisionType)
		{
			DebrisParticleEffect dEffect = (DebrisParticleEffect)Instantiate(_damagable.Health <= 0.0f ? _debrisPrefabRadial : _debrisPrefabDirectional, other.transform.position, Quaternion.identity);
			
			Vector3 forw = transform.forward;
			forw.z = 0.0f;
			dEffect.transform.forward = forw;
			dEffect.Play(maxSpeed, other.colors);
		}
	}
	
	private void OnDamage(float damage)
	{
		// A kill from a small laser uses directional debris; any other kill uses radial debris.
		DebrisParticleEffect prefab = lastCollisionType == Damagable.COLLISION_TYPE.SMALL_LASER ? _debrisPrefabDirectional : _debrisPrefabRadial;
		
		if(_damagable.Health <= 0.0f && _debrisPrefabRadial != null)
		{
			DebrisParticleEffect dEffect = (DebrisParticleEffect)Instantiate(prefab, _sprite.transform.position, Quaternion.identity);
		
			Vector3 forw = transform.forward;
			forw.z = 0.0f;
			dEffect.transform.forward = forw;
			dEffect.Play(maxSpeed, _damagable.colors);
		}
	}
	
	/// <summary>
	/// The explosion copies the minion's parent, scale (negative scale included) and layer, so it
	/// sits in the same space and render layer.
	/// </summary>
	public void CleanupAndDestroy(Vector3 explosionPoint, bool explode, DestructionType destroyType)
	{
		if(explode && explosionPrefab != null)
		{
			GameObject explosion = (GameObject)Instantiate(explosionPrefab, explosionPoint, explosionPrefab.transform.rotation);
			explosion.transform.parent = transform.parent;
			explosion.transform.localScale = transform.localScale;
			explosion.layer = gameObject.layer;
		}
		
		PlaySoundForDestroy(destroyType);
		
		Destroy(this.gameObject);	
	}
	
	private void PlaySoundForDestroy(DestructionType type)
	{
		if(type == DestructionType.DEAD)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound(_damagable._destroySound.name);
		}
		else if(type == DestructionType.SPLIT)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound("split_effect");
		}
		else if(type == DestructionType.UPGRADE)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound("upgrade");
		}
		else if(type == DestructionType.DOWNGRADE)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound("downgrade");
		}
		
		// The fly loop stops for every destruction type.
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(_flyEffect.name + (portIndex + 1));
	}
	
	public override void SetDisabled()
	{
		StopFollowPath(false);
		online = false;
	}
	
	/// <summary>
	/// Offline minions are tinted red on all child sprites and restored to white when back online.
	/// </summary>
	public override void OnPortChange(bool enabled)
	{
		online = enabled;
		for (int i=0; i < _childrenSprites.Length; i++)
		{
			_childrenSprites[i].color = enabled ? Color.white : Color.red;
		}
	}
	
	public override void SetLaseredState(bool isLasered)
	{
		Color colorToChange = isLasered ? LASER_COLOR : Color.white;
			
		for (int i=0; i < _childrenSprites.Length; i++)
		{
			_childrenSprites[i].color = colorToChange;
		}
		
		_sprite.color = colorToChange;
	}
	
	/// <summary>
	/// Returns the planned segment velocity, not the Rigidbody's actual velocity.
	/// </summary>
	public Vector3 LastVelocity()
	{
		return (lastForward * lastVelocity);
	}
	
	private void OnDrawGizmos()
	{
		Debug.DrawLine(this.transform.position, this.transform.position + lastForward*100.0f);
	}
	
	/// <summary>
	/// Runs from OnDestroy too, so every destruction unsubscribes, stops the fly loop, frees the
	/// spline line and broadcasts OnMinionKilled.
	/// </summary>
	void OnPooled()
	{
		_damagable.DamageCallback.Remove(OnDamage);	
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(_flyEffect.name + (portIndex + 1));
		VectorLine.Destroy(ref spline);
		Messenger.Broadcast("OnMinionKilled");
	}
	
	void OnDestroy()
	{
		OnPooled();	
	}
}
