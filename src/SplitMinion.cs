/*
 * When the vehicle reaches the end of its path, replaces this minion with three instances of a
 * prefab. One faces straight ahead and two face 45 degrees either way in the XY plane, all moving
 * at the vehicle's top speed. The copies ignore collisions with each other and with this minion.
 * Each copy becomes a seeker aimed at one of the nearest colliders on seekLayers, and this minion
 * is then destroyed as a split. Awake sets the search radius from the sphere collider, and
 * SetLevelDetails scales damage so the three copies share it.
 */
using System.Collections.Generic;
using UnityEngine;

	public class SplitMinion : MinionTypeBase {
		public MinionPhysicsVehicle splitMinionPrefab;
		public LayerMask seekLayers;
	
	    private float radius;

	    protected override void Awake() {
	        base.Awake();
	        // GetTargets searches four times this value, so a collider radius of 0.5 gives 5 here
	        // and a search sphere of radius 20.
	        radius = GetComponent<Collider>().As<SphereCollider>().radius * 10;
	    }
	
		/// <summary>
		/// Spawns the copy that keeps this minion's facing.
		/// </summary>
		MinionBaseVehicle mid(Vector3 inheritedVelocity) {
			MinionPhysicsVehicle go = Instantiate(splitMinionPrefab) as MinionPhysicsVehicle;
			go.transform.forward = transform.forward;
			
			if(inheritedVelocity.x > 0)
	            go.GetComponent<Rigidbody>().velocity = inheritedVelocity;
			go.GetComponent<Rigidbody>().velocity = transform.forward * _vehicle.maxSpeed;

			// reduce effect on scoring
			go.damageMultiplier = _vehicle.damageMultiplier / 3;
			
			Vector3 pos = transform.position;
			// Copies start at this minion's x and y but at the fixed depth -1.
			pos.z = LayerManager._2;
			
			go.transform.position = pos;
	
			go.GetComponent<Collider>().enabled = true;
			go.launched = true;
			go.online = true;

			return go;
		}
	
		/// <summary>
		/// Rotates forward by angle degrees about the z axis and drops its z. For example, forward
		/// (1,0,0) at 45 gives about (0.707, 0.707, 0).
		/// </summary>
		MinionBaseVehicle angled(float angle, Vector3 inheritedVelocity) {
			float radians = angle * Mathf.Deg2Rad;
			
			Vector3 forward = transform.forward;
			
			float cos = Mathf.Cos(radians);
			float sin = Mathf.Sin(radians);
			
			float outX = forward.x * cos - forward.y * sin;
			float outy = forward.x * sin + forward.y * cos;
			
			MinionPhysicsVehicle go = Instantiate(splitMinionPrefab) as MinionPhysicsVehicle;
			
			
			go.transform.forward = new Vector3(outX, outy, 0);
	
	        if(inheritedVelocity.x > 0)
	            go.GetComponent<Rigidbody>().velocity = inheritedVelocity;
			go.GetComponent<Rigidbody>().velocity = new Vector3(outX, outy, 0) * _vehicle.maxSpeed;

			// reduce effect on scoring
			go.damageMultiplier = _vehicle.damageMultiplier / 3;
			
			Vector3 pos = transform.position;
			pos.z = LayerManager._2;
			
			go.transform.position = pos;
	
			go.GetComponent<Collider>().enabled = true;
			go.launched = true;
			go.online = true;

			return go;
		}
	
	    public override void SetLevelDetails(PortState.MinionTypeLevelDetail levelDets) {
	        levelDetails = levelDets;
	
			// Set at three times the level's damage because each of the three copies takes a
			// third: damage 2 gives 6 here and 2 per copy.
			_vehicle.damageMultiplier = levelDetails.damage * 3;
	
	        if (onDetailsChange != null)
	            onDetailsChange(levelDets);
	    }
	
		public override void OnPathEnd() {
			Vector3 inheritedVelocity = _vehicle.LastVelocity();
			MinionBaseVehicle mid = this.mid(inheritedVelocity);
			MinionBaseVehicle left = this.angled(45, inheritedVelocity);
			MinionBaseVehicle right = this.angled(-45, inheritedVelocity);
	
			// All three copies spawn at the same point, so without these calls they would hit each
			// other and this minion at once.
			Physics.IgnoreCollision(mid.GetComponent<Collider>(), left.GetComponent<Collider>());
			Physics.IgnoreCollision(mid.GetComponent<Collider>(), right.GetComponent<Collider>());
			Physics.IgnoreCollision(left.GetComponent<Collider>(), right.GetComponent<Collider>());
	
			Physics.IgnoreCollision(GetComponent<Collider>(), right.GetComponent<Collider>());
			Physics.IgnoreCollision(GetComponent<Collider>(), left.GetComponent<Collider>());
			Physics.IgnoreCollision(GetComponent<Collider>(), mid.GetComponent<Collider>());
	
			// Targets are matched by index, so left gets the nearest collider, mid the second and
			// right the third.
			MinionBaseVehicle[] minions = new MinionBaseVehicle[]{left, mid, right};
	
			Transform[] targets = GetTargets(new Vector3[]{
				left.transform.forward,
				mid.transform.forward,
				right.transform.forward
			});

	        for (var i = 0; i < minions.Length; i++) {
	            SeekerMinion seeker = (SeekerMinion)minions[i].UpdateMinionType<SeekerMinion>();
				seeker.SetTarget(targets[i]);
	        }
	
			// Runs last because the copies are built from this minion's transform and vehicle.
			_vehicle.CleanupAndDestroy(transform.position, false, MinionPhysicsVehicle.DestructionType.SPLIT);
		}
	
		Transform[] GetTargets(Vector3[] forwards) {
			Vector3 pos = transform.position;
	
			Collider[] cs = Physics.OverlapSphere(pos, radius * 4, seekLayers);

			Transform[] targets = new Transform[3];
	
			List<Collider> overlappingColliders = new List<Collider>(cs);
	
			// Orders the found colliders nearest first by distance from this minion.
			overlappingColliders.Sort(delegate(Collider o1, Collider o2) {
				GameObject g1 = o1.gameObject;
				GameObject g2 = o2.gameObject;
				return Vector3.Distance(transform.position, g1.transform.position).CompareTo(Vector3.Distance(transform.position, g2.transform.position));
				
			});

			// With nothing in range, all three targets stay null.
			if (overlappingColliders.Count == 0) {
				return targets;
			}

			// When fewer than three colliders are found, the indices wrap: with two, the targets
			// are nearest, second and nearest again.
			for (int i = 0; i < targets.Length; i++) {
				targets[i] = overlappingColliders[i % overlappingColliders.Count].transform;
				if (i == 2) break;
			}
	
			return targets;
		}
	}
