/*
 * A mine that, once in place, extends its arm to catch something. It then turns the arm toward the
 * Mothership object. After holding the catch for over a second, it flings it toward the mothership
 * and retracts the arm. The haveTarget flag and hold timer reset whenever the capture is lost.
 */
using UnityEngine;

public class GrabbyMine : Mine
{
    public IKTest arm;

    private bool haveTarget = false;
    private float waitForRelease = 0.0f;

    private Vector3 lastPosition;

    private Transform mothership;

    void Awake()
    {
        // The scene needs an object named Mothership; otherwise Find returns null and reading
        // transform throws.
        mothership = GameObject.Find("Mothership").transform;
    }

    public override void OnFullyDeployed()
    {
        base.OnFullyDeployed();
        // In place, the mine sends out its arm to catch a minion.
        arm.DeployArms();
    }

    void Update()
    {
        if (arm.GetCapturedTarget())
        {
            haveTarget = true;
        }

        if (haveTarget)
        {
            if (arm.GetCapturedTarget() == null)
            {
                haveTarget = false;
                waitForRelease = 0.0f;
            }
            else
            {
                // Retargets the arm at the mothership each frame while the hold timer runs.
                arm.target = mothership;
                waitForRelease += Time.deltaTime;

                if (waitForRelease > 1.0f)
                {
                    var target = arm.GetCapturedTarget();
                    arm.ReleaseCapturedTarget();

                    Vector3 dir = (mothership.position - transform.position).normalized;
                    // Launches the released object along the unit direction at 1200 units per
                    // second.
                    target.GetComponent<Rigidbody>().velocity = dir * 1200.0f;

                    arm.RetractArm();
                    haveTarget = false;
                    waitForRelease = 0.0f;
                }
            }
        }

        lastPosition = arm.GetMagnet().transform.position;
    }
}
