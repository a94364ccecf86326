/*
 * Links a hero node forward to the mid nodes at slot-1, slot and slot+1.
 */
using UnityEngine;

public class HeroMovementNode : SpatialNode
{
	void Start () {
		_forward = new SpatialNode[3];
		_forward [0] = _aiManager.GetMidNode (slot-1);
		_forward [1] = _aiManager.GetMidNode (slot );
		_forward [2] = _aiManager.GetMidNode (slot+1);
	}
}
