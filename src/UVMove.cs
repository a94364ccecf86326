using UnityEngine;

public class UVMove : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
		Vector2 offset = GetComponent<Renderer> ().material.GetTextureOffset ("_MainTex");
		// Scrolls the texture left by one UV unit per second.
		GetComponent<Renderer> ().material.SetTextureOffset ("_MainTex", new Vector2 (offset.x - 1.00f * Time.deltaTime, offset.y));
	}
}
