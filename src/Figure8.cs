/*
 * Each frame moves the object along a closed curve in local X and Y. A phase in [0,1] drives the
 * curve and advances at a randomly varying rate.
 */
using UnityEngine;

public class Figure8 : MonoBehaviour {

	float elapsed;
	
	void Update () {
		elapsed += Random.Range(0.1f, 0.6f) * Time.deltaTime;
		if(elapsed > 1) elapsed = 0;
		float t = elapsed;

		float size = 40.0f;
		float posy = 2 * size * Mathf.Cos(2 * Mathf.PI * t)*Mathf.Sqrt(Mathf.Pow((Mathf.Cos(2 * Mathf.PI * t)),2));
		float posx = 2 * size * Mathf.Cos(2 * Mathf.PI * t) * Mathf.Sin(2 * Mathf.PI * t);

		Vector3 pos = transform.localPosition;
		pos.x = posx;
		pos.y = posy;
		transform.localPosition = pos;

	}

}
