/*
 * Pulls a mine and a minion together through a trigger collider on a child of the mine. Start
 * reads the parent's Rigidbody and Mine. A collider on the Minion layer that enters while the mine
 * is not animating becomes the target, and the grab sound plays. FixedUpdate then either drives
 * the mine toward the target (FOLLOW) or accelerates the target's body toward the mine (PULL).
 * Only PULL lets go of the target when it leaves the trigger.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Gravity : MonoBehaviour
{
    public enum GRAVITY_TYPE
    {
        FOLLOW,
        PULL
    }
    /// <summary>
    /// Force scale for each fixed step; the direction is normalized, so the added amount equals
    /// power.
    /// </summary>
    public float power = 800f;
    public GRAVITY_TYPE gravityType = GRAVITY_TYPE.FOLLOW;
    Transform target = null;
    Rigidbody _rigidBody;
    Mine _mine;
    // Use this for initialization
    void Start()
    {
        // The parent must carry both a Rigidbody and a Mine, or later calls through these fields
        // fail.
        _rigidBody = transform.parent.GetComponent<Rigidbody>();
        _mine = transform.parent.GetComponent<Mine>();
    }

    void OnTriggerEnter(Collider c)
    {
        if (!_mine.animating)
        {
            // Only Minion-layer colliders count; a later minion that enters replaces the current
            // target.
            if (LayerMaskHelper.IsInLayerMask(c.gameObject, LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("Minion"))))
            {
                target = c.transform;
                MasterAudio.PlaySound(_mine._grabClip.name);
            }
        }
    }
    void OnTriggerStay(Collider c)
    {
        if (!_mine.animating)
        {
            if (LayerMaskHelper.IsInLayerMask(c.gameObject, LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("Minion"))))
            {
            }
        }
    }
    void OnTriggerExit(Collider c)
    {
        // In FOLLOW mode the target is kept after it exits, so the mine keeps chasing it.
        if (gravityType == GRAVITY_TYPE.FOLLOW)
            return;

        // Only the current target's exit releases it and pauses the grab sound group.
        if (target == c.transform)
        {
            target = null;
            MasterAudio.PauseSoundGroup(_mine._grabClip.name);
        }
    }


    void FixedUpdate()
    {
        if (target != null)
        {
            // FOLLOW moves the mine toward the target as an instant velocity change each step,
            // ignoring mass; PULL pulls the target toward the mine.
            if (gravityType == GRAVITY_TYPE.FOLLOW)
            {
                Vector3 forceDir = (target.transform.position - transform.position).normalized;

                _rigidBody.AddForce(forceDir * power, ForceMode.VelocityChange);
            }
            else
            {
                Vector3 forceDir = (transform.position - target.transform.position).normalized;

                target.GetComponent<Rigidbody>().AddForce(forceDir * power, ForceMode.Acceleration);
            }
        }
    }
}
