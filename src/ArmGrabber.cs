using UnityEngine;

public class ArmGrabber : MonoBehaviour
{
    public IKTest _arm; //reference to the arm containing this grubber
    public LayerMask GrabberLayer;

    private Transform currentTarget;

    void OnTriggerEnter(Collider inObject)
    {
	    // Take a target only when holding none and no other arm has claimed this object.
	    if ((currentTarget == null) && (!_arm.GetManager().IsInteracted(_arm, inObject.gameObject)))
        {
            currentTarget = inObject.transform;
            _arm.target = currentTarget;
        }
    }

    void OnTriggerExit(Collider inObject)
    {
	    if ((currentTarget != null) && (currentTarget == inObject.transform))
        {
            currentTarget = null;
            _arm.target = null;
        }
    }

	void OnTriggerStay(Collider inObject)
	{
		// Repeats the claim each physics step, so an object freed by another arm can be taken
		// while it is still inside.
		if ((currentTarget == null) && (!_arm.GetManager().IsInteracted(_arm, inObject.gameObject)))
		{
			currentTarget = inObject.transform;
			_arm.target = currentTarget;
		}
	}

    public Transform GetCurrentTarget() {
        return currentTarget;
    }

    void Update()
    {
        // Just in case we accidentally pick up an object, this should sync with our target again
        // It can happen on and off depending on frame rate
        if ((currentTarget == null)  && _arm)
        {
            _arm.target = null;
        }
    }


}
