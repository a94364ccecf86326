/*
 * Base weapon: Awake sets fireForward to transform.right, and subclasses override Fire, which
 * returns false here.
 */
using UnityEngine;

public class LaserProjectile : MonoBehaviour
{
    public Transform _muzzlePoint;
    protected Vector3 fireForward;

    public GameObject _projectilePrefab;
    public float damageAmt = 1f;

    void Awake()
    {
        fireForward = transform.right;
    }


    public virtual bool Fire(Vector3 inheritedVelocity)
    {
        return false;
    }
}
