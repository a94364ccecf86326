/*
 * Copies toFollow's x and z onto this transform every physics step, keeping its own y, and clears
 * the screen to the main camera's background colour before rendering.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
	public Transform toFollow;

	void FixedUpdate()
	{
		if (toFollow != null)
		{
			Vector3 nextPosition = toFollow.transform.position;
			Vector3 newPosition = transform.position;
			newPosition.x = nextPosition.x;
			newPosition.z = nextPosition.z;
			transform.position = newPosition;
		}
	}

	void OnPreRender()
	{
		//Draw a color over the screen.
		GL.Clear(true, true, Camera.main.backgroundColor);

	}
}
