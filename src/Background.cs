/*
 * Scrolls a renderer's texture sideways to animate a background. It picks a state from the
 * mission's encounter type when enabled, and all three states run the same scroll.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	private Renderer layer0Renderer;
	public float layer0moveSpeed = 10.0f;

	private int state;


	void OnEnable()
	{
		switch (Singleton<MissionDetails>.Instance.encounterType)
		{
			case "BASIC":
				state = 0;
				break;
			case "JUGGERNAUT":
				state = 1;
				break;
			case "SCIENTIST":
				state = 2;
				break;
			// Unknown encounter types fall back to the basic state.
			default:
				state = 0;
				break;
		}
	}

	// Use this for initialization
	void Start () {
		layer0Renderer = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {

		if (state == 0)
		{
			UpdateNES();
		}
		else if (state == 1)
		{
			UpdateNES();
		}
		else if (state == 2)
		{
			UpdateNES();
		}
	}

	//clear screen before rendering
	void OnPreRender()
	{
		// Clears both depth and colour to the main camera's background colour.
		GL.Clear(true, true, Camera.main.backgroundColor);
	}

	void UpdateNES()
	{
		var offset = layer0Renderer.material.mainTextureOffset;
		
		var x = offset.x + layer0moveSpeed * Time.deltaTime;
		// Resets to 0 once it reaches 1 instead of keeping the remainder. For example, 0.98 plus
		// 0.05 becomes 0, not 1.03.
		if (x >= 1.0f)
		{
			x = 0;
		}

		offset.x = x;

		layer0Renderer.material.mainTextureOffset = offset;
	}
}
