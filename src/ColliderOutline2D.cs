using UnityEngine;
using Vectrosity;

/// <summary>
/// Collider outline. Add this to a 2D sprite with a box collider and it draws an outline around the collider's
/// corners, on the UI camera's layer. Call Show to set the points and to show or hide the outline.
/// </summary>
public class ColliderOutline2D : MonoBehaviour 
{
	private VectorLine outline;
	private exSprite sprite;
	
	/// <summary>
	/// Six points: four corners, the first corner again to close the box, then start.
	/// </summary>
	private Vector3 [] continuous;
	
	void Awake() 
	{
		sprite = GetComponent<exSprite>();
		if (sprite == null)
		{
			sprite = GetComponentInParent<exSprite>();
		}

		continuous = new Vector3[6] {Vector3.zero, Vector3.zero,
			                                      Vector3.zero, Vector3.zero, 
			                                      Vector3.zero, Vector3.zero};

		// Width 7 with welded joins. Six points make five segments, one for each colour set below.
		outline = new VectorLine("outline", continuous, null, 7.0f, LineType.Continuous, Joins.Weld);
		outline.Draw3D();
		// It takes the UI camera's layer so it draws with the UI. A "PostEncounterPanel" object
		// must exist when Awake runs.
		outline.vectorObject.layer = UICamera.mainCamera.gameObject.layer;

		outline.vectorObject.transform.parent = GameObject.Find("PostEncounterPanel").transform;


	}
	
	public void Show(bool enabled, Vector3 start)
	{
		BoxCollider collider = GetComponent<BoxCollider>();
		// The collider is centred on the sprite's offset.
		collider.center = new Vector3(sprite.offset.x, sprite.offset.y, collider.center.z);
		Vector3[] localVertexPositions = RandomUtilities.GetColliderVertexPositions(gameObject, Camera.main, UICamera.mainCamera, start);

		// so now we have our 0,1,2,3 extreme corners
		continuous = new Vector3[6] {localVertexPositions[0], localVertexPositions[2], localVertexPositions[3], localVertexPositions[1], localVertexPositions[0], start};
		outline.SetColors(new Color[5] {Color.red, Color.blue, Color.green, Color.cyan, Color.magenta});
		outline.points3 = continuous;
		outline.Draw3D();
		outline.vectorObject.SetActive(enabled);

	}
	
	public void SetColor(Color c)
	{
		if (outline != null)
		{
			outline.SetColors(new Color[5] {Color.red, Color.blue, Color.green, Color.cyan, Color.magenta});
			outline.Draw3D();
		}
	}


	public Color GetColor()
	{
		// Returns Color.clear if Awake has not created the outline.
		return outline != null ? outline.color : Color.clear;
	}
}
