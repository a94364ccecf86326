using UnityEngine;

public class MineNode : SpatialNode {



	void Start () {
		if (slot % 3 == 0) {
			_backward = new SpatialNode[2];
			_backward [1] =  _aiManager.GetMidNodes()[(slot - 1)/3];
		  } 
		else {
			_backward = new SpatialNode[1];
		}
		// Each mine maps to mid node slot/3, so slots 3, 4 and 5 all share mid node 1; the first of
		// each three also links the mid node before its own.
		_backward [0] =  _aiManager.GetMidNodes()[slot/3];
	}
}
