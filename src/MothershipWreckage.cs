/*
 * Scatters wreckage: each frame every child transform moves 100 units per second away from this
 * object's position. The own transform is skipped because GetComponentsInChildren includes it, and
 * a child at exactly the centre gets a zero direction and stays still.
 */
using UnityEngine;

public class MothershipWreckage : MonoBehaviour
{

    private Transform[] wreckageParts;

    // Use this for initialization
    void Start()
    {
        wreckageParts = GetComponentsInChildren<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Transform t in wreckageParts)
        {
            if (t == transform)
            {
                continue;
            }
            else
            {
                Vector3 dir = (t.position - transform.position).normalized;
                Vector3 p = t.position;
                p += dir * 100f * Time.deltaTime;
                t.position = p;
            }
        }
    }
}
