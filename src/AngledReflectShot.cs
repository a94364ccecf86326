using UnityEngine;

/// <summary>
/// Laser that fires up to two copies turned 45° each way from fireForward; the center flag is not
/// read here.
/// </summary>
public class AngledReflectShot : LaserProjectile
{
	private Transform _transform;
	public bool center = true;
	public bool left = true;
	public bool right = true;

    void Start()
    {
        _transform = transform;

        //FIX FOR 3D, since lasers are moving through asteorids, just MOVE THE STUPID ZED POS TO FRONT

        Vector3 pos = _transform.position;
        pos.z = LayerManager._4;
        _transform.position = pos;
    }

    public override bool Fire(Vector3 inheritedVelocity)
    {
        // Nothing fires when a HeroShield collider lies anywhere along the forward ray.
        bool shieldInWay = Physics.Raycast(transform.position, fireForward, float.PositiveInfinity, LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("HeroShield")));

        if (_projectilePrefab != null && !shieldInWay)
        {
			if(left){
				//Rotate Forward vector anticlockwise 45 degrees
				//http://gamedev.stackexchange.com/questions/13467/how-can-i-calculate-the-direction-of-a-reflected-projectile

				float rotationAngle =  45 * Mathf.Deg2Rad;
				Vector3 oldAngle = fireForward;
				// Rotates the x-z components by 45°, but the result is used as an x-y direction
				// below.
				float x = (oldAngle.x * Mathf.Cos(rotationAngle)) - (oldAngle.z * Mathf.Sin(rotationAngle));
				float z = (oldAngle.x * Mathf.Sin(rotationAngle)) + (oldAngle.z * Mathf.Cos(rotationAngle));

				GameObject newProjectile = GameObject.Instantiate(_projectilePrefab) as GameObject;
				
				newProjectile.transform.forward = new Vector3(x, z, 0);
				
				if(inheritedVelocity.x > 0f)
				{
					// Replaced on the next line, so inherited velocity never reaches the shot.
					newProjectile.GetComponent<Rigidbody>().velocity = inheritedVelocity;
				}
				// Fixed speed of 1000 along the turned direction.
				newProjectile.GetComponent<Rigidbody>().velocity = new Vector3(x, z, 0) * 1000;
				newProjectile.GetComponent<Rigidbody>().drag = 0;

                //FIX FOR 3D, since lasers are moving through asteorids, just MOVE THE STUPID ZED POS TO FRONT
                Vector3 pos = _muzzlePoint.position;
                pos.z = LayerManager._4;
                newProjectile.transform.position = pos;
			}




			if(right){
				//Rotate Forward vector clockwise 45 degrees
				//http://gamedev.stackexchange.com/questions/13467/how-can-i-calculate-the-direction-of-a-reflected-projectile

				float rotationAngle =  -45 * Mathf.Deg2Rad;
				Vector3 oldAngle = fireForward;
				float x = (oldAngle.x * Mathf.Cos(rotationAngle)) - (oldAngle.z * Mathf.Sin(rotationAngle));
				float z = (oldAngle.x * Mathf.Sin(rotationAngle)) + (oldAngle.z * Mathf.Cos(rotationAngle));

				GameObject newProjectile = GameObject.Instantiate(_projectilePrefab) as GameObject;
				
				newProjectile.transform.forward = new Vector3(x, z, 0);
				
				if(inheritedVelocity.x > 0f)
				{
					newProjectile.GetComponent<Rigidbody>().velocity = inheritedVelocity;
				}
				newProjectile.GetComponent<Rigidbody>().velocity = new Vector3(x, z, 0) * 1000;
				newProjectile.GetComponent<Rigidbody>().drag = 0;
		
				// Only the right-hand shot is parented, so it follows this object's later moves;
				// the left one does not.
				newProjectile.transform.parent = _transform;

                //FIX FOR 3D, since lasers are moving through asteorids, just MOVE THE STUPID ZED POS TO FRONT
                Vector3 pos = _muzzlePoint.position;
                pos.z = LayerManager._4;
				newProjectile.transform.position = pos;

			}
	
			// True even when both left and right are off and nothing spawns.
			return true;

        }
        return false;
    }


}
