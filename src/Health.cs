/*
 * On any trigger entry, heals the object named Mothership by 10 and removes itself.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    void OnTriggerEnter(Collider c)
    {
        Damagable mothership = GameObject.Find("Mothership").GetComponent<Damagable>();
        mothership.OnHeal(10);
        Destroy(gameObject);
    }
}
