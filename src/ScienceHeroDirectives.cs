/*
 * Handles one hero type's AI directives and its automatic laser fire. handleDirective maps each
 * action string to a coroutine for moving, teleporting, gravity mines, EMP missiles or reflect
 * shields. The move and deploy coroutines call _aiManager.PushAIDirective when done, which keeps
 * the sequence running; TELEPORT and capped deploys return NEXT so the manager retries after its
 * delay. Update fires the TargetedShot in bursts while canFire is set and this pack is primary.
 * isTeleportScan and isTeleporting mark the two teleport phases.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ScienceHeroDirectives : DirectivePack {
	public GameObject minePrefab;
	public GameObject missileProjectile;
	public GameObject projectile;
	public GameObject shieldPrefab;

	public TargetedShot _laser;
	public bool canFire;
	private int currentShotsPerWait;
	private float lastFireTime = 1f;
	private float waitBetweenFire = 1f;
	private int shotsPerWait = 1;
	bool isTeleportScan;
	bool isTeleporting;

	/// <summary>
	/// Sets the laser's target and damage, and the pause between bursts from smallLaserFireRate;
	/// without a config that pause stays at 1 second.
	/// </summary>
	void Start () {

		_laser = GetComponent<TargetedShot>();
		if(_laser != null){
			if(_mothership != null){
				_laser.SetTarget(_mothership.transform);
			}

			if(_laser != null){
				if(_vehicle._config != null){
					_laser.damageAmt = _vehicle._config.getFloat("small_projectile_damage");
				}
			}
		}
		if(_vehicle._config != null){
			waitBetweenFire = _vehicle._config.getFloat("smallLaserFireRate");
		}
	}
	
	void Update () {
		if(canFire){
			if(_laser != null){
				if(PrimaryDirectivePack){
					// Burst pacing, e.g. shotsPerWait 1 and a 0.5 s rate: one successful Fire
					// raises the counter to 1 and zeroes lastFireTime. Later frames add deltaTime
					// until it reaches 0.5, the counter resets, and the next frame may fire. A
					// Fire call returning false is not counted.
					if(currentShotsPerWait < shotsPerWait){
						bool firing = _laser.Fire(_vehicle.GetComponent<Rigidbody>().velocity);
						if(firing){
							currentShotsPerWait ++;
							lastFireTime = 0;
						}
					}else{
						lastFireTime += Time.deltaTime;
						if(lastFireTime >= waitBetweenFire){
							currentShotsPerWait = 0;
						}
					}

				}
			}
		}
	}

	public override void OnHeroReady(){
		SetCanFire(true);
	}

	public override void OnHeroWin(){
		SetCanFire(false);
	}

	public override HeroAIManager.DirectiveState handleDirective(AIDirective directive){
		// While jumps are running, every directive is answered NEXT, so the manager retries later.
		if(isTeleporting){
			return HeroAIManager.DirectiveState.NEXT;
		}
		if(directive.action == "TELEPORT"){
			// A scan already running makes this a no-op; the jump count from config is raised to
			// at least 1.
			if(!isTeleportScan){
				StartCoroutine(Teleport(Mathf.Max(_vehicle._config.getInt("teleportCount"),1), directive));
			}
			// Teleport never pushes a directive itself. Returning NEXT lets the manager schedule
			// the next one, which may run during the scan phase since isTeleporting is not yet
			// set.
			return HeroAIManager.DirectiveState.NEXT;
		}
		if(directive.action == "MOVE"){
			// Random.Range with ints excludes the upper bound, so lane 0 to 4 is picked and at
			// least five lanes are assumed.
			StartCoroutine(MoveToLaneBasic(Random.Range(0,5), directive));
			return HeroAIManager.DirectiveState.HANDLED;
		}
		
		
		if(directive.action == "MOVE FORWARD"){
			StartCoroutine(MoveToLane(directive));
			return HeroAIManager.DirectiveState.HANDLED;
		}

		if(directive.action == "DEPLOY BLACKHOLE"){
			// Compared against every occupied far slot; at the cap the directive is skipped with
			// NEXT.
			if(_aiManager.UsedFarSlots() < _vehicle._config.getInt("maxGravityMines")){
				StartCoroutine(DeployMine(directive));
				return HeroAIManager.DirectiveState.HANDLED;
			}
			return HeroAIManager.DirectiveState.NEXT;
		}

		if (directive.action == "DEPLOY EMPMISSILE") {
			StartCoroutine (FireMissile (directive));
			return HeroAIManager.DirectiveState.HANDLED;
		}


		if(directive.action == "DEPLOY REFLECTSHIELD"){
			if(_aiManager.UsedMiddleSlots() < _vehicle._config.getInt("maxReflectShields")){
				StartCoroutine(DeployShield(directive));
				return HeroAIManager.DirectiveState.HANDLED;
			}
			return HeroAIManager.DirectiveState.NEXT;
		}
		
		// Unknown actions return UNHANDLED, for which the manager schedules nothing.
		return HeroAIManager.DirectiveState.UNHANDLED;
	}

	/// <summary>
	/// Phase one tints the sprite randomly each frame and waits up to directive.waitAfter seconds
	/// for a Minion collider within 300 units, stopping at the first hit. Phase two performs the
	/// jumps, and a final wait of waitAfter follows. Example: waitAfter 2 with no minion near gives
	/// about 2 s of scanning, the jumps, then 2 s more.
	/// </summary>
	IEnumerator Teleport(int times, AIDirective directive){


		float elapsed = 0;
		_vehicle.preventMovementAnimations = true;
		isTeleportScan = true;

		float teleportWait = directive.waitAfter;

		float teleportElapsed = 0;
		bool keepSearching = true;

		MasterAudio.PlaySound("teleport_wait_hum");
		MasterAudio.UnpauseSoundGroup("teleport_wait_hum");

		while(keepSearching){
			gameObject.GetComponentInChildren<exSprite>().color = new Color(Random.Range(0.5f,1f), Random.Range(0.5f,1f), Random.Range(0.5f,1f),1f);
			if(teleportElapsed < teleportWait) {
				Collider[] hits = Physics.OverlapSphere(transform.position, 300, LayerMaskHelper.MakeMask(LayerMask.NameToLayer("Minion")));
				if(hits.Length > 0){				
					keepSearching = false;
				}
				else{
					yield return null;
				}
			} else {
				keepSearching = false;
			}
			teleportElapsed += Time.deltaTime;
		}

		SetCanFire(false);
		isTeleporting = true;

		
		MasterAudio.StopAllOfSound("teleport_wait_hum");
		

		gameObject.GetComponentInChildren<exSprite>().color = Color.white;
		int i = 0;
		// Each jump swaps the hero with the minions near the destination. Their paths and
		// colliders are suspended and the hero plays its out animation. The minions then move to
		// the hero's old spot and the hero to the node. After the in animation, colliders and
		// paths resume.
		while(i < times){
			// A null spot skips this jump but still counts it toward times.
			SpatialNode node = FindOpenTeleportSpot();
			if(node != null){
				exSpriteAnimation anim = _vehicle.GetAnimation();
				_vehicle.GetComponent<Collider>().enabled = false;
				MasterAudio.PlaySound("teleport_in");
				anim.Play("ScientistTeleportOut");
				Collider[] hits = Physics.OverlapSphere(node.transform.position, 300, LayerMaskHelper.MakeMask(LayerMask.NameToLayer("Minion")));
				foreach(Collider c in hits){
					MinionPhysicsVehicle mv = c.GetComponent<MinionPhysicsVehicle>();
					if(mv != null){
						mv.StopFollowPath(false);
						mv.GetComponentInChildren<exSpriteAnimation>().Play("MinionTeleportOut");
						c.enabled = false;
					}
				}

				while(anim.IsPlaying("ScientistTeleportOut")){
					yield return null;
				}
				
				elapsed = 0f;
					Vector3 oldPos = _vehicle.transform.position;
					foreach(Collider c in hits){
						if(c != null){
							c.transform.position = new Vector3(oldPos.x, oldPos.y, LayerManager._3);
						}
					}
				
				_vehicle.GetComponent<Rigidbody>().MovePosition(node.transform.position);
				MasterAudio.PlaySound("teleport_out");
				anim.Play("ScientistTeleportIn");

				foreach(Collider c in hits){
					if(c != null){
						MinionPhysicsVehicle mv = c.GetComponent<MinionPhysicsVehicle>();
						if(mv != null){
							mv.GetComponentInChildren<exSpriteAnimation>().Play("MinionTeleportIn");
						}
					}
				}

				while(anim.IsPlaying("ScientistTeleportIn")){
					yield return null;
				}
				
				_vehicle.GetComponent<Collider>().enabled = true;
				
				// Colliders destroyed during the animation waits compare equal to null in Unity,
				// hence the checks.
				foreach(Collider c in hits){
					if(c != null){
						MinionPhysicsVehicle mv = c.GetComponent<MinionPhysicsVehicle>();
						if(c != null && mv != null){
							c.enabled = true;
							mv.StopFollowPath(true);
						}
					}
				}
			}
			// With no open spot found the vehicle keeps its node.
			if(node != null){
				_vehicle.UpdateCurrentNode(node);
			}
			i++;
		}
		// Cleared once every jump is done, so no other directive starts a move in between.
		isTeleporting = false;
		isTeleportScan = false;
		_vehicle.preventMovementAnimations = false;



		SetCanFire(true);
		
		elapsed = 0f;
		// This final wait pushes nothing afterwards; the manager already scheduled its retry when
		// NEXT was returned.
		while(elapsed < directive.waitAfter){
			elapsed += Time.deltaTime;
			yield return null;
		}

	}

	/// <summary>
	/// When no spot is free it pushes at once, with no wait.
	/// </summary>
	IEnumerator MoveToLane(AIDirective directive){
		SpatialNode node = FindOpenMoveSpot();
		if(node != null){
			Vector3 startPosition = _vehicle.transform.position;
			float startDistance = Vector3.Distance(startPosition, node.transform.position);
			// Travel time is distance over the integer moveSpeed from config; e.g. 600 units at
			// speed 200 gives 3 s.
			float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

			yield return StartCoroutine(MoveToLaneProper(node, moveTime));

			float waitfordirective = 0f;
			while(waitfordirective < directive.waitAfter){
				waitfordirective += Time.deltaTime;
				yield return null;
			}
		}

		_aiManager.PushAIDirective();
	}

	IEnumerator MoveToLaneBasic(int slot, AIDirective directive){
		HeroMovementNode node = _aiManager.GetHeroNodeForIndex(slot);
		Vector3 startPosition = _vehicle.transform.position;
		float startDistance = Vector3.Distance(startPosition, node.transform.position);
		float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
		
		yield return StartCoroutine(MoveToLaneProper(node, moveTime));
		
		float waitfordirective = 0f;
		while(waitfordirective < directive.waitAfter){
			waitfordirective += Time.deltaTime;
			yield return null;
		}
		
		_aiManager.PushAIDirective();
	}

	/// <summary>
	/// Flips a coin between the HERO and MID zones. Inside the current zone it tries one random
	/// node; across zones it tries one random forward (to MID) or backward (to HERO) neighbour. An
	/// occupied pick returns null with no retry.
	/// </summary>
	SpatialNode FindOpenMoveSpot(){
		SpatialNode currentNode = _vehicle._currentNode;
		SpatialNode.SpatialNodeZone zone = currentNode.GetZone();
		SpatialNode.SpatialNodeZone moveZone;
		if(Random.Range(0,2) == 0){
			moveZone = SpatialNode.SpatialNodeZone.HERO;
		}else{
			moveZone = SpatialNode.SpatialNodeZone.MID;
		}
		if(zone == moveZone){
			SpatialNode[] nodes = _aiManager.GetNodesForZone(moveZone);
			int index = Random.Range(0, nodes.Length);
			SpatialNode node = nodes[index];
			return (node._object == null) ? node : null;
		}else{
			SpatialNode[] moveNodes = null;
			if(moveZone == SpatialNode.SpatialNodeZone.MID){
				moveNodes = currentNode.ForwardNodes();
			}else{
				moveNodes = currentNode.BackwardNodes();
			}
			int index = Random.Range(0, moveNodes.Length);
			SpatialNode node = moveNodes[index];
			return (node != null && node._object == null) ? node : null;
		}
	}


	/// <summary>
	/// Moves to the chosen lane and spawns a mine there with the lane and far slot. It waits
	/// waitAfter, marks the mine fully deployed, then pushes the next directive.
	/// </summary>
	IEnumerator DeployMine(AIDirective directive){ 
		SpatialNode[] openNodes = _aiManager.FindSpotForMine();
		SpatialNode movenode = openNodes[0];
		SpatialNode minenode = openNodes[1];
		if(_vehicle != null) {
			Vector3 startPosition = _vehicle.transform.position;
			float startDistance = Vector3.Distance(startPosition, movenode.transform.position);
			float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");

			yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

			if(_vehicle != null){
				GameObject instance = (GameObject)Instantiate(minePrefab, _vehicle.transform.position, minePrefab.transform.rotation);
				Mine mine = _aiManager.BindDeployable<Mine>(instance);
				mine.OnCreate(movenode, minenode);

				float waitfordirective = 0f;
				while(waitfordirective < directive.waitAfter){
					waitfordirective += Time.deltaTime;
					yield return null;
				}
				mine.OnFullyDeployed();
			}
		}
		_aiManager.PushAIDirective();
	}

	IEnumerator FireMissile(AIDirective directive){
		if(_vehicle != null){
			SpatialNode[] heroNodes = _aiManager.GetHeroNodes();
			SpatialNode chosenNode = null;
			int randomStart = Random.Range(0, heroNodes.Length);
			int nodeTries = randomStart;
			// The mask covers only the HeroMine and HeroShield layers, so any hit means an object
			// on those layers lies between lane and mothership.
			LayerMask avoid = (LayerMask) LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("HeroMine"), LayerMask.NameToLayer("HeroShield"));
			do {
				
				SpatialNode startNode = heroNodes[nodeTries];
				// Lanes are tried from a random start with wraparound until one has a clear,
				// unbounded ray to the mothership.
				RaycastHit[] hits = Physics.RaycastAll(startNode.transform.position, (_mothership.transform.position - startNode.transform.position).normalized, float.PositiveInfinity, avoid);
				if(hits.Length == 0){
					chosenNode = startNode;
					break;
				}
				nodeTries++;
				if(nodeTries >= heroNodes.Length){
					nodeTries = 0;
				}
			} while(nodeTries != randomStart);

			// With no clear lane it pushes immediately, skipping the wait.
			if(chosenNode != null){
				if(_vehicle != null){
					Vector3 startPosition = _vehicle.transform.position;
					float startDistance = Vector3.Distance(startPosition, chosenNode.transform.position);
					float moveTime = startDistance / _vehicle._config.getInt("moveSpeed");
					yield return StartCoroutine(MoveToLaneProper(chosenNode, moveTime));

					if(_vehicle != null){
						Vector3[] path = new Vector3[] { chosenNode.transform.position, chosenNode.transform.position + _vehicle.transform.right * 2000f };
						if(_vehicle != null){
							GameObject instance = (GameObject)Instantiate(missileProjectile, transform.position, missileProjectile.transform.rotation);
							instance.transform.forward = transform.forward;
							HeroMissile missile = instance.GetComponent<HeroMissile>();
							float missileSpeed = _vehicle._config.getFloat("empMissileSpeed");
							missile.SetPathNormal(path);
							Debug.Log("Fire missile Speed: " + missileSpeed);
							// Speeds below 300 from config are raised to 300.
							missile.speed = (missileSpeed < 300) ? 300 :  missileSpeed;
						}
						float waitfordirective = 0f;
						while(waitfordirective < directive.waitAfter){
							waitfordirective += Time.deltaTime;
							yield return null;
						}
					}
				}
				_aiManager.PushAIDirective();
			}else{
				_aiManager.PushAIDirective();
			}
		}
	}

	/// <summary>
	/// Same coin flip as FindOpenMoveSpot, but within the current zone it asks FindSpotInZone,
	/// which scans for a free node. For MID, that array's first entry is the lane paired with a
	/// free shield slot, so the result is a HERO-zone node.
	/// </summary>
	SpatialNode FindOpenTeleportSpot(){
		SpatialNode currentNode = _vehicle._currentNode;
		SpatialNode.SpatialNodeZone zone = currentNode.GetZone();
		SpatialNode.SpatialNodeZone moveZone;
		if(Random.Range(0,2) == 0){
			moveZone = SpatialNode.SpatialNodeZone.HERO;
		}else{
			moveZone = SpatialNode.SpatialNodeZone.MID;
		}

		if(zone == moveZone){
			SpatialNode[] nodes = _aiManager.FindSpotInZone(moveZone);
			return nodes[0];
		}else{
			SpatialNode[] moveNodes = null;
			if(moveZone == SpatialNode.SpatialNodeZone.MID){
				moveNodes = currentNode.ForwardNodes();
			}else{
				moveNodes = currentNode.BackwardNodes();
			}
			int index = Random.Range(0, moveNodes.Length);
			SpatialNode node = moveNodes[index];
			return (node != null && node._object == null) ? node : null;
		}
	}

	/// <summary>
	/// Moves to the lane paired with a free shield slot, spawns a shield and animates it from lane
	/// to slot, waits waitAfter, then pushes. With no free slot it pushes at once.
	/// </summary>
	IEnumerator DeployShield(AIDirective directive){

		SpatialNode[] openNodes = _aiManager.FindSpotForShield();
		if(_vehicle != null && openNodes != null){ //Spot For Shield returns two nodes
			SpatialNode movenode = openNodes[0];
			SpatialNode shieldnode = openNodes[1];
			Vector3 startPosition = _vehicle.transform.position;
			float startDistance = Vector3.Distance(startPosition, movenode.transform.position);
			float moveTime = startDistance / _vehicle._config.getInt("moveSpeed"); 

			yield return StartCoroutine(MoveToLaneProper(movenode, moveTime));

			if(_vehicle != null) {
				GameObject instance = (GameObject)Instantiate(shieldPrefab, _vehicle.transform.position, shieldPrefab.transform.rotation);
				Shield shield = _aiManager.BindDeployable<Shield>(instance);
				shield.AnimateShield(movenode, shieldnode);

				float waitfordirective = 0f;
				while(waitfordirective < directive.waitAfter){
					waitfordirective += Time.deltaTime;
					yield return null;
				}
			}
		}

		_aiManager.PushAIDirective();
	
	}
	
	/// <summary>
	/// Runs handleDirective after the delay and discards its state, so a NEXT or UNHANDLED answer
	/// schedules nothing.
	/// </summary>
	IEnumerator WaitForTeleport(AIDirective nextDirective, float waittime){
		
		float elapsed = 0;
		while(elapsed < waittime){
			elapsed += Time.deltaTime;
			yield return null;
		}
		handleDirective(nextDirective);
	}

	void SetCanFire(bool can){
		this.canFire = can;
	}


}
