/*
 * Base component for a node whose forward and backward links are filled in by subclasses in Start,
 * using the manager looked up in Awake; it also holds an object placed on the node and draws a
 * gizmo showing whether one is set.
 */
using UnityEngine;

public class SpatialNode : MonoBehaviour {
	public int slot;
	public enum SpatialNodeZone {HERO, MID, FAR,MOTHERSHIP}
	public Object _object;
	protected HeroAIManager _aiManager;
	protected SpatialNode[] _forward, _backward;
	public SpatialNodeZone _zone;


	void Awake(){
		// Awake runs before Start, so the manager is ready when subclasses build their links.
		_aiManager = GameObject.Find ("_MinesAndShields").GetComponent <HeroAIManager>();
	}

	public  SpatialNodeZone GetZone(){
		return _zone;
	}

	public virtual SpatialNode[] ForwardNodes(){
		return _forward;
	}
	public virtual SpatialNode[] BackwardNodes(){
		return _backward;
	}

	public virtual SpatialNode ForwardNode(){
		// Only an odd-length array has one middle entry; with three links this returns index 1,
		// the link at the node's own slot.
		if (_forward != null && _forward.Length % 2 != 0) {
			return _forward [_forward.Length / 2];
		}
		return null;
	}

	void OnDrawGizmos() {
		// Green marks a node with no object, red one holding an object.
		if (_object == null){
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere (transform.position, 30);
		}
		else {
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere (transform.position, 30);

		}
	}

	public void SetObject(Object o){
		_object = o;
	}
}
