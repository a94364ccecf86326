/*
 * Moves the object around a circle of the given radius in its parent's x-y plane, at a random
 * speed of 3 to 10 radians per second.
 */
using UnityEngine;

public class CircleRadius : MonoBehaviour {
    float elapsed = 0;
    public float radius;
    public float speed = 1;

    // Use this for initialization
    void Start() {
        speed = Random.Range(3f, 10f);
    }

    // Update is called once per frame
    void Update() {
        // At angle zero the object sits at (0, radius), and it then moves clockwise.
        float y = Mathf.Cos(elapsed) * radius;
        float x = Mathf.Sin(elapsed) * radius;

        Vector3 newPosition = transform.localPosition;
        newPosition.x = x;
        newPosition.y = y;
        transform.localPosition = newPosition;
        elapsed += Time.deltaTime * speed;
    }
}
