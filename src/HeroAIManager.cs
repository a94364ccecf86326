/*
 * Finds the hero's child nodes once in Awake (movement lanes, shield slots and far mine slots) and
 * answers occupancy and free-slot queries about them. A node counts as taken while its _object is
 * set by AcquireNodeLock, until ReleaseNodeLock clears it. SetVehicle parses the vehicle's
 * configured directives into aiList. PushAIDirective walks that list round-robin through Next,
 * hands each directive to the vehicle, and pushes again about a second later when the answer is
 * NEXT. SetVehicle must run before the first push, because aiList stays null until then.
 */
using UnityEngine;
using System.Collections;
using   System.Collections.Generic;

public class HeroAIManager : MonoBehaviour
{

	SpatialNode[] mineNodes;
	SpatialNode[] shieldNodes;
	HeroMovementNode[] movementNodes;
	SpatialNode[] spacedMineNodes;
	private HeroVehicle _vehicle;
	private int activeMissiles;
	public GameObject minePrefab;
	public GameObject shieldPrefab;
	public enum DirectiveState{
		HANDLED,
		UNHANDLED,
		NEXT
	}

	void Awake(){
		// Array order follows GetComponentsInChildren's hierarchy traversal. Throughout this class
		// an array index doubles as the node's slot number, and lane i is paired with shield slot
		// i.
		mineNodes = GetComponentsInChildren<MineNode>();
		shieldNodes = GetComponentsInChildren<ShieldNode>();
		movementNodes = GetComponentsInChildren<HeroMovementNode>();

		// Picks far slots 0, 5 and 10 as the spaced mine positions, so at least eleven mine nodes
		// must exist or Awake throws IndexOutOfRangeException.
		spacedMineNodes = new SpatialNode[3];
		spacedMineNodes[0] = mineNodes[0];
		spacedMineNodes[1] = mineNodes[5];
		spacedMineNodes[2] = mineNodes[10];
	}

	/// <summary>
	/// Indexes the shield slots with the current hero node's slot, so the vehicle must be set and
	/// its slot must fall within shieldNodes.
	/// </summary>
	public bool ShieldInSlot(){
		SpatialNode node = shieldNodes[_vehicle._currentNode.slot];
		return node._object != null;
	}

	public void AddMissile(int count){
		activeMissiles += count;
	}

	public int GetMissileCount(){
		return activeMissiles;
	}

	public SpatialNode MiddleHeroNode(){
		return movementNodes[2];
	}

	private AIDirective[] aiList;
	private int currentAction = 0;


	public AIDirective[] AIDirectiveList(){
		return aiList;
	}

	public int UsedSpacedFarSlots(){
		int count = 0;
		foreach(SpatialNode node in spacedMineNodes){
			if(node._object != null){
				count++;
			}
		}
		return count;
	}


	public int UsedFarSlots(){
		int count = 0;
		foreach(SpatialNode node in mineNodes){
			if(node._object != null){
				count++;
			}
		}
		return count;
	}
	
	public int UsedMiddleSlots(){
		int count = 0;
		foreach(SpatialNode node in shieldNodes){
			if(node._object != null){
				count++;
			}
		}
		return count;
	}

	public HeroMovementNode GetHeroNodeForIndex(int index){
		if(index >= 0 && index < movementNodes.Length){
			return movementNodes[index];
		}
		return null;
	}

	public SpatialNode GetMidNode(int index){
		if(index >= 0 && index < shieldNodes.Length){
			return shieldNodes[index];
		}
		return null;
	}

	public SpatialNode GetFarNode(int index){
		if(index >= 0 && index < mineNodes.Length){
			return mineNodes[index];
		}
		return null;
	}

	/// <summary>
	/// Collects the cross-zone neighbours, which are forward nodes for a MID node and backward
	/// nodes for a FAR node. It adds the same-zone nodes at slot-1 and slot+1 when those exist.
	/// Example: a FAR node in slot 0 of five gets its backward nodes plus slot 1 only. Only MID and
	/// FAR nodes are handled.
	/// </summary>
	public SpatialNode[] AdjacentNodes(SpatialNode node){
		List<SpatialNode> list = new List<SpatialNode>();
		SpatialNode[] nodes = null;
		if(node._zone == SpatialNode.SpatialNodeZone.MID){
			nodes = GetMidNodes();
			list.AddRange(node.ForwardNodes());
		}else if(node._zone == SpatialNode.SpatialNodeZone.FAR){
			nodes = GetFarNodes();
			list.AddRange(node.BackwardNodes());
		}
		int slot = node.slot;

		if(slot -1 >= 0){
			list.Add(nodes[slot-1]);
		}
		if(slot + 1 < nodes.Length){
			list.Add(nodes[slot+1]);
		}
		foreach(SpatialNode n in list){
			if(n == null)Debug.Log("gah");
		}
		return list.ToArray();
	}

	/// <summary>
	/// HERO gives a one-entry array or null. MID gives a lane and shield pair or null. FAR gives a
	/// lane and far-slot pair that may hold two nulls. Any other zone gives two nulls.
	/// </summary>
	public SpatialNode[] FindSpotInZone(SpatialNode.SpatialNodeZone zone){
		if(zone == SpatialNode.SpatialNodeZone.HERO){
			return FindSpotForHero();
		}else if(zone == SpatialNode.SpatialNodeZone.MID){
			return FindSpotForShield();
		}else if(zone == SpatialNode.SpatialNodeZone.FAR){
			return FindSpotForMine();
		}
		return new SpatialNode[2];
	}

	public SpatialNode FindNodeInZone(SpatialNode.SpatialNodeZone zone){
		if(zone == SpatialNode.SpatialNodeZone.HERO){
			return FindSpotForHero()[0];
		}else if(zone == SpatialNode.SpatialNodeZone.MID){
			return GetMidNode(FindFreeMidSlot());
		}else if(zone == SpatialNode.SpatialNodeZone.FAR){
			return GetFarNode(FindFreeFarSlot());
		}
		return new SpatialNode();
	}





	/// <summary>
	/// Scans lanes from a random start, wrapping, and returns a one-element array holding the first
	/// free lane, or null when none is found.
	/// </summary>
	public SpatialNode[] FindSpotForHero(){
		bool open = false;
		int directiveTries = 0;
		
		SpatialNode[] nodes = new SpatialNode[1];
		int randomStart = Random.Range(0, movementNodes.Length);
		int nodeTries  = randomStart;
		do{
			SpatialNode node = movementNodes[nodeTries];
			if(node._object == null){
				nodes[0] = node;
				open = true;
				break;
			}
			nodeTries++;
			directiveTries++;
			// The wrap is bounded by shieldNodes.Length, not movementNodes. The cap of 20 tries
			// bounds the loop if the two lengths differ.
			if(nodeTries >= shieldNodes.Length){
				nodeTries = 0;
			}
			if(directiveTries > 20){
				open = false;
				break;
			}
		}while(nodeTries != randomStart);

		return (open) ? nodes : null;
	}



	/// <summary>
	/// Scans shield slots from a random start with wraparound and returns the lane and its matching
	/// shield slot, or null when all are taken. Example with five slots and start 3: checks 3, 4,
	/// 0, 1, 2, then stops.
	/// </summary>
	public SpatialNode[] FindSpotForShield(){
		bool open = false;
		SpatialNode[] nodes = new SpatialNode[2];
		int randomStart = Random.Range(0, shieldNodes.Length);
		int nodeTries = randomStart;
		
		do{
			// Uses the same index for movementNodes and shieldNodes, so lane i must line up with
			// shield slot i.
			SpatialNode node = movementNodes[nodeTries];
			SpatialNode shieldnode = shieldNodes[nodeTries];
			if(shieldnode._object == null){
				nodes[0] = node;
				nodes[1] = shieldnode;
				open = true;
				break;
			}
			nodeTries++;
			if(nodeTries >= shieldNodes.Length){
				nodeTries = 0;
			}
		}while(nodeTries != randomStart);
		return (open) ? nodes : null;
	}

	public SpatialNode ForwardNodeForNode(SpatialNode node){
		if(node._zone == SpatialNode.SpatialNodeZone.HERO){
			return ForwardNodeForMid(node);
		}else if(node._zone == SpatialNode.SpatialNodeZone.MID){
			return ForwardNodeForFar(node);
		}

		return null;
	}


	public SpatialNode ForwardNodeForMid(SpatialNode node){
		return null;
	}

	public SpatialNode ForwardNodeForFar(SpatialNode node){
		return null;
	}

	/// <summary>
	/// Walks the array once from a random index, wrapping, and returns the first free node. If none
	/// is free, the same scan repeats until the retry counter reaches 10, then null is returned.
	/// </summary>
	public SpatialNode RandomNodeFromList(SpatialNode[] nodes){
		bool open = false;
		int directiveTries = 0;
		int nodeTries = Random.Range(0, nodes.Length);
		int originalIndex = nodeTries;
		while(!open){
			do{
				SpatialNode node = nodes[nodeTries];
				if(node._object == null){
					return node;
				}
				nodeTries++;
				
				if(nodeTries >= nodes.Length){
					nodeTries = 0;
				}
			}while(nodeTries != originalIndex);
			if(directiveTries++ >= 10){
				return null;
			}
		}
		return null;
	}

	/// <summary>
	/// Each attempt picks a random lane, takes that lane's forward node, and scans that node's
	/// forward nodes from a random start for a free far slot. When the directiveTries cap is hit,
	/// the result is an array of two nulls rather than null, so callers must check the entries.
	/// </summary>
	public SpatialNode[] FindSpotForMine(){
		bool open = false;
		int directiveTries = 0;
		SpatialNode[] nodes = new SpatialNode[2];
		while(!open){

			int randomStart = Random.Range(0, movementNodes.Length);
			HeroMovementNode node = movementNodes[randomStart];
			SpatialNode forward = node.ForwardNode();
			SpatialNode[] forwardNodes = forward.ForwardNodes();
			int randomForward = Random.Range(0, forwardNodes.Length);
			int forwardIndex = randomForward;
			do{
				SpatialNode mine = forwardNodes[forwardIndex];
				if(mine._object == null){
					nodes[0] = node;
					nodes[1] = mine;
					open = true;
					break;
				}
				forwardIndex++;
				if(forwardIndex >= forwardNodes.Length){
					forwardIndex = 0;
				}
			}while(forwardIndex != randomForward);

			if(directiveTries++ >= 10){
				nodes[0] = null;
				nodes[1] = null;
				open = true;
				break;
			}
		}
		
		return nodes;
	}

	/// <summary>
	/// Same search as FindSpotForMine, except the candidates are always the three spaced far slots,
	/// whatever lane is picked; the picked lane is still returned first.
	/// </summary>
	public SpatialNode[] FindSpotSpacedForMine(){


		bool open = false;
		int directiveTries = 0;
		SpatialNode[] nodes = new SpatialNode[2];
		while(!open){
			
			int randomStart = Random.Range(0, movementNodes.Length);
			HeroMovementNode node = movementNodes[randomStart];
			SpatialNode forward = node.ForwardNode();
			SpatialNode[] forwardNodes = spacedMineNodes;
			int randomForward = Random.Range(0, forwardNodes.Length);
			int forwardIndex = randomForward;
			do{
				SpatialNode mine = forwardNodes[forwardIndex];
				if(mine._object == null){
					nodes[0] = node;
					nodes[1] = mine;
					open = true;
					break;
				}
				forwardIndex++;
				if(forwardIndex >= forwardNodes.Length){
					forwardIndex = 0;
				}
			}while(forwardIndex != randomForward);
			
			if(directiveTries++ >= 10){
				nodes[0] = null;
				nodes[1] = null;
				open = true;
				break;
			}
		}
		
		return nodes;
	}

	/// <summary>
	/// Cycles through aiList: with three entries it returns 0, 1, 2, 0 and so on. The wrap is
	/// tested before the read, so the index stays valid after SetVehicle installs a shorter list.
	/// An empty list yields a directive with an empty action and zero wait.
	/// </summary>
	public AIDirective Next(){
		if(currentAction >= aiList.Length){
			currentAction = 0;
		}
		if(aiList.Length > 0){
			AIDirective directive = aiList[currentAction];
			currentAction++;
			return directive;
		}
		return new AIDirective(string.Empty, 0f);
	} 


	public void PushAIDirective(){
		// Nothing is pushed during the win, game-over or intro states, which also ends any
		// DelayedPush chain.
		if(GameState.Instance._gameState == GameState.GAMESTATE.WIN || GameState.Instance._gameState == GameState.GAMESTATE.GAMEOVER || GameState.Instance._gameState == GameState.GAMESTATE.INTRO) return;
		
		AIDirective nextDirective = Next();
		if(_vehicle != null) {
			DirectiveState state = _vehicle.HandleDirective(nextDirective);
			
			// NEXT retries after DelayedPush's wait. On HANDLED or UNHANDLED nothing is scheduled
			// here, so the sequence continues only if the handler pushes again itself.
			if(state == DirectiveState.NEXT){
				StartCoroutine(DelayedPush());
			}
		}
	}

	public void SetVehicle(HeroVehicle v){
		this._vehicle = v;
		if(_vehicle != null){
			aiList = new AIDirective[_vehicle._config.directives.Length];
			for(int i = 0; i < aiList.Length; i++){
				// Each entry reads "ACTION|number", the number with a dot whatever the system's
				// language. It is parsed with float.Parse, so a missing '|' or a bad number throws here.
				string[] data = _vehicle._config.directives[i].Split(new char[] { '|' } );
				aiList[i] = new AIDirective(data[0].Trim(), float.Parse(data[1], System.Globalization.CultureInfo.InvariantCulture));
			}
		}
	}

	/// <summary>
	/// Returns the index of a free shield slot, or -1 when all are full (GetMidNode gives null for it).
	/// </summary>
	public int FindFreeMidSlot(){

		int randomStart = Random.Range(0, shieldNodes.Length);
		int nodeTries = randomStart;
		do{
			// The wrap comes before the read, so an index stepped past the end on the previous
			// pass maps back to 0.
			if(nodeTries >= shieldNodes.Length){
				nodeTries = 0;
			}
			SpatialNode shieldnode = shieldNodes[nodeTries];
			if(shieldnode._object == null){
				return nodeTries;
			}
			nodeTries++;
		}while(nodeTries != randomStart);
		return -1;
	}

	/// <summary>
	/// Returns the index of a free far slot, or -1 when all are full (GetFarNode gives null for it).
	/// </summary>
	public int FindFreeFarSlot(){
		
		int randomStart = Random.Range(0, mineNodes.Length);
		int nodeTries = randomStart;
		do{
			if(nodeTries >= mineNodes.Length){
				nodeTries = 0;
			}
			SpatialNode minenode = mineNodes[nodeTries];
			if(minenode._object == null){
				return nodeTries;
			}
			nodeTries++;
		}while(nodeTries != randomStart);
		return -1;
	}

	/// <summary>
	/// Waits about one second of scaled game time by summing deltaTime per frame, then pushes
	/// again.
	/// </summary>
	IEnumerator DelayedPush(){
		float waitTime = 1f;
		float elapsed = 0;
		while(elapsed < waitTime){
			elapsed += Time.deltaTime;
			yield return null;
		}
		PushAIDirective();
		yield return null;
	}


	public SpatialNode[] GetHeroNodes(){
		return movementNodes;
	}

	public SpatialNode[] GetMidNodes(){
		return shieldNodes;
	}

	public SpatialNode[] GetFarNodes(){
		return mineNodes;
	}

	public SpatialNode[] GetNodesForZone(SpatialNode.SpatialNodeZone zone){
		if(zone == SpatialNode.SpatialNodeZone.HERO){
			return movementNodes;
		} else if(zone == SpatialNode.SpatialNodeZone.MID){
			return shieldNodes;
		}
		return mineNodes;
	}

	public SpatialNode GetCurrentHeroNode(){
		return _vehicle._currentNode;
	}

	public T BindDeployable<T>(GameObject deployable) where T:Deployable {
		T t = deployable.GetComponent<T>();

		if(t != null){
			t.SetAiManager(this);
		}

		return t;
	}

	/// <summary>
	/// Frees the deployable's previous node first, so it is linked to one node at a time, then
	/// links both sides. obj must not be null, and whether node already has an occupant is not
	/// checked.
	/// </summary>
	public void AcquireNodeLock(SpatialNode node, Deployable obj){
		if(obj != null && obj._node != null){
			ReleaseNodeLock(obj._node, obj);
		}
		obj._node = node;
		node._object = obj;
	}

	/// <summary>
	/// Clears node's occupant whichever object it holds, not only obj, then obj's own link; obj
	/// must not be null.
	/// </summary>
	public void ReleaseNodeLock(SpatialNode node, Deployable obj){
		if(node != null){
			if(node._object != null){
				node._object = null;
			}
		}

		if(obj._node != null){
			obj._node = null;
		}
	}

}
