/*
 * Links a shield node back to the three hero nodes around its slot and forward to three far nodes
 * starting at twice its slot.
 */
using UnityEngine;

public class ShieldNode :SpatialNode {

	// Use this for initialization
	void Start () {
		_backward = new SpatialNode[3];
		_backward [0] = _aiManager.GetHeroNodeForIndex (slot-1);
		_backward [1] = _aiManager.GetHeroNodeForIndex (slot);
		_backward [2] = _aiManager.GetHeroNodeForIndex (slot+1);

		_forward = new SpatialNode[3];
		// Slot 1 gets far nodes 2, 3 and 4 and slot 2 gets 4, 5 and 6, so neighbouring shields
		// share one far node.
		_forward [0] = _aiManager.GetFarNode (slot*2);
		_forward [1] = _aiManager.GetFarNode (slot*2+1);
		_forward [2] = _aiManager.GetFarNode (slot*2+2);

	}

}
