/*
 * Returns Kp times the error, plus Ki times its accumulated error×time, plus Kd times its change
 * per second since the previous call.
 */
using UnityEngine;

public class PID : MonoBehaviour {

	public float Kp = 1;
	public float Ki = 0;
	public float Kd = 0.1f;
	
	private float P = 0;
	private float I = 0;
	private float D = 0;
	
	private float prevError = 0;
	
	void OnGUI () {
	}

	public float GetOutput(float currentError, float deltaTime) 
	{
		P = currentError;
		I += P * deltaTime;
		D = (P - prevError) / deltaTime;
		prevError = currentError;

		return (P * Kp) + (I * Ki) + (D * Kd);
	}
}
