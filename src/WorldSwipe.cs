using UnityEngine;

public class WorldSwipe : MonoBehaviour 
{
    public GameObject worldContainer;

    bool down = false;
    float velocity = 0f;

    void OnDrag(Vector2 delta)
    {

        RotateWorld(delta.x);

        // While dragging, the delta turns the world directly and is kept as the spin to coast on
        // after release.
        velocity = delta.x;
    }

    void OnPress(bool pressed)
    {
        down = pressed;
    }

    void Update()
    {
        if (!down)
        {
            // The spin decays by ten percent per frame, so it depends on frame rate. A spin of 5
            // drops under 0.1 after about 38 frames.
            velocity *= 0.9f;
            RotateWorld(velocity);
        }

        // The zero check makes the snap run once per stop rather than every frame, and only once
        // the finger is up.
        if (!down && Mathf.Abs(velocity) < .1f && velocity != 0f)
        {
            velocity = 0f;

            Debug.Log ("hapened");

            float count = 4;
            // Four stops 90 degrees apart at 0, 90, 180 and 270. A current angle of 100 snaps to
            // 180, and one above 270 to 360, which is 0.
            float spacing = 360 / count;

            Vector3 rotation = worldContainer.transform.eulerAngles;
            float current = rotation.y;
            
            for(float i = 0; i <= 360; i += spacing)
            {
                if(current < i)
                {
                    rotation.y = i;
                    break;
                }
            }
    
            worldContainer.transform.eulerAngles = rotation;
        }
    }

    private void RotateWorld(float degrees)
    {
        Vector3 rotation = worldContainer.transform.eulerAngles;

        // The delta is subtracted, so a rightward drag lowers the y angle.
        rotation.y -= degrees;
        
        worldContainer.transform.eulerAngles = rotation;
    }
}
