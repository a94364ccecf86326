/*
 * Collects the IKTest arms among its children and gives each one a back-reference. It then reports
 * whether any other arm's grabber already targets a given object.
 */
using UnityEngine;

public class ArmManager : MonoBehaviour
{
    private IKTest[] _arms;

	// Use this for initialization
	void Awake () {
	    _arms = GetComponentsInChildren<IKTest>();

	    for (int i = 0; i < _arms.Length; i++)
	    {
            var arm = _arms[i];
	        arm.SetManager(this);
	    }
	}
	
	public bool IsInteracted(IKTest arm, GameObject checkObject)
	{
        for (int i = 0; i < _arms.Length; i++)
	    {
            var localArm = _arms[i];

	        // The asking arm is skipped, so its own current target never counts.
	        if (localArm == arm)
	            continue;

	        if (localArm._armGrabber.GetCurrentTarget() == checkObject.transform)
	            return true;
	    }

	    return false;
	}

}
