/*
 * Fires one prefab projectile at the SetTarget transform, copying damageAmt to its HeroSingleShot,
 * parenting it here and placing it at the muzzle with z at LayerManager._4.
 */
using UnityEngine;

public class TargetedShot : LaserProjectile
{
    protected Transform _target;


    public override bool Fire(Vector3 inheritedVelocity)
    {
        if (_target != null && _projectilePrefab != null)
        {
			// Aim runs from this transform, not from the muzzle.
			Vector3 targetForward = Vector3.Normalize(_target.transform.position - transform.position);
			
			GameObject newProjectile = GameObject.Instantiate(_projectilePrefab) as GameObject;

			HeroSingleShot singleShot = newProjectile.GetComponent<HeroSingleShot>();
			singleShot.damageAmt = damageAmt;
			
			newProjectile.transform.forward = targetForward;
			
			// Only positive x is inherited: (5, 3, 0) gives velocity (5, 0, 0).
			if(inheritedVelocity.x > 0f)
			{
				newProjectile.GetComponent<Rigidbody>().velocity = new Vector3(inheritedVelocity.x ,0, 0);
			}

			// A tiny constant force keeps pushing along the aim.
			newProjectile.GetComponent<Rigidbody>().GetComponent<ConstantForce>().force = targetForward * .0001f;

			newProjectile.transform.parent = transform;

			//FIX FOR 3D, since lasers are moving through asteorids, just MOVE THE STUPID ZED POS TO FRONT
			Vector3 pos = _muzzlePoint.transform.position;
			pos.z = LayerManager._4;
			newProjectile.transform.position = pos;

            return true;
        }
        return false;
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }
}
