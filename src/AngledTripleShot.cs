/*
 * Fires up to three projectiles from the muzzle point: one along fireForward and two turned 45
 * degrees either way, each switched by its public flag. Fire refuses and returns false when no
 * prefab is set or a ray along fireForward meets the HeroShield layer. Start caches the transform
 * that the center and right bullets are parented to.
 */
using UnityEngine;

public class AngledTripleShot :LaserProjectile{
    private Transform _transform;
    public bool center = true;
    public bool left = true;
    public bool right = true;
    // Use this for initialization
    void Start () {
        _transform = this.transform;
    }
    public override bool Fire(Vector3 inheritedVelocity)
    {
        // The ray has infinite length and is masked to the HeroShield layer only, so a shield
        // anywhere ahead blocks all three shots.
        bool shieldInWay = Physics.Raycast(this.gameObject.transform.position, fireForward, float.PositiveInfinity, LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("HeroShield")));

        if (_projectilePrefab != null && !shieldInWay)
        {
            if (center)
            {
                GameObject bullet = (GameObject)Object.Instantiate(_projectilePrefab);
                bullet.transform.forward = fireForward;
                if(inheritedVelocity.x > 0){
                    bullet.GetComponent<Rigidbody>().velocity = inheritedVelocity;
                }
                bullet.GetComponent<Rigidbody>().velocity = fireForward * 1000f;
                bullet.GetComponent<Rigidbody>().drag = 0;
                bullet.transform.parent = _transform;
                // The spawn point takes the muzzle's position, but its depth is replaced by
                // LayerManager._4.
                Vector3 pos = _muzzlePoint.position;
                pos.z = LayerManager._4;
                bullet.transform.position = pos;
            }
            if (left)
            {
                // Rotates fireForward by pi/4 using its x and z components and writes the result
                // into x and y. For fireForward (1,0,0), cos and sin are both about 0.707, giving
                // the direction (0.707, 0.707, 0).
                float angle = Mathf.PI / 4.0f;
                Vector3 v1 = fireForward;

     
                float cos = Mathf.Cos(angle);
                float sin = Mathf.Sin(angle);

                float X1 = v1.x * cos - v1.z * sin;
                float Z1 = v1.x * sin + v1.z * cos;
                

                GameObject bullet = (GameObject)GameObject.Instantiate(_projectilePrefab);
                bullet.transform.forward = new Vector3(X1, Z1,0);

                if(inheritedVelocity.x > 0){
                    bullet.GetComponent<Rigidbody>().velocity = inheritedVelocity;
                }
                bullet.GetComponent<Rigidbody>().velocity = new Vector3(X1, Z1,0)*1000f;
                bullet.GetComponent<Rigidbody>().drag = 0;
                Vector3 pos = _muzzlePoint.position;
                pos.z = LayerManager._4;
                bullet.transform.position = pos;
            }
            if (right)
            {
                // Same rotation with the angle negated. For (1,0,0) this gives (0.707, -0.707, 0).
                float angle = -Mathf.PI / 4.0f;
                Vector3 v1 = fireForward;

     
                float cos = Mathf.Cos(angle);
                float sin = Mathf.Sin(angle);

                float X1 = v1.x * cos - v1.z * sin;
                float Z1 = v1.x * sin + v1.z * cos;
                

                GameObject bullet = (GameObject)GameObject.Instantiate(_projectilePrefab);

                bullet.transform.forward = new Vector3(X1, Z1,0);
                if(inheritedVelocity.x > 0){
                    bullet.GetComponent<Rigidbody>().velocity = inheritedVelocity;
                }
                bullet.GetComponent<Rigidbody>().velocity = new Vector3(X1, Z1,0)*1000f;
                bullet.GetComponent<Rigidbody>().drag = 0;
                bullet.transform.parent = _transform;
                Vector3 pos = _muzzlePoint.position;
                pos.z = LayerManager._4;
                bullet.transform.position = pos;
            }
            // Returns true once the prefab and shield checks pass, even if all three flags are
            // false and nothing spawned.
            return true;
        }
        return false;
    }

    void OnDrawGizmos() {
    // Draws a 100-unit line along the object's local right axis.
    Debug.DrawLine(this.transform.position, this.transform.position + this.transform.right * 100);
    }

}
