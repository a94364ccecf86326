/*
 * Spawns one projectile along fireForward at the muzzle, with z moved to LayerManager._4, and
 * hands damageAmt to the spawned HeroSingleShot.
 */
using UnityEngine;

public class CenterDoubleShot : LaserProjectile
{

	public CenterDoubleShot()
	{
	}


	/// <summary>
	/// Overrides the direction that Awake took from transform.right; later Fire calls use it.
	/// </summary>
	public void setFireForward(Vector3 forward){
		fireForward = forward;
	}

    public override bool Fire(Vector3 inheritedVelocity)
    {
		// Never set true, so only a missing prefab makes Fire return false.
		bool shieldInWay = false;

        if (_projectilePrefab != null && !shieldInWay)
        {
            GameObject newProjectile = GameObject.Instantiate(_projectilePrefab) as GameObject;
		
			newProjectile.transform.forward = fireForward;
			
			if(inheritedVelocity.x > 0f)
			{

				newProjectile.GetComponent<Rigidbody>().velocity = new Vector3(inheritedVelocity.x ,0, 0);
			}

			newProjectile.GetComponent<Rigidbody>().GetComponent<ConstantForce>().force = fireForward * .0001f;
			

			//FIX FOR 3D, since lasers are moving through asteorids, just MOVE THE STUPID ZED POS TO FRONT
			Vector3 pos = _muzzlePoint.position;
			pos.z = LayerManager._4;
			newProjectile.transform.position = pos;
			
			newProjectile.GetComponent<HeroSingleShot>().damageAmt = damageAmt;
    		return true;
		}
        return false;
		
    }
}
