/*
 * Draws one node of an upgrade tree as a ring and icon, linked to its parent node by a Vectrosity
 * line. OnShow builds that line once. Update then grows it from the parent toward this node and
 * fills the ring over drawTime seconds, both driven by drawElapsed. OnHide stops the animation and
 * collapses the line. SetDetails sets colours and scale from the equipped and old flags and
 * restarts the timer.
 */
using UnityEngine;

using Vectrosity;

public class UpgraderCircle : MonoBehaviour {
	
	public UIButton 	_button;
	public UISprite 	_background;
	public UISprite 	_ring;
	public UISprite		_minionType;
	public UpgraderCircle 	_parent;

	bool draw = false;
	
	float drawTime = 0.5f;
	float drawElapsed = 0.4f;
	
	Color backgroundColor = Color.white;
	Color ringColor = Color.green;
	
	public int typeContext;
	public int levelContext;
	
	[SerializeField]
	private Material m_LineMaterial;
	
	private VectorLine _path;
	
	PortState.MinionTypeDetails cachedDetails;
	
	void Awake()
	{
		foreach(UISprite sprite in GetComponentsInChildren<UISprite>())
		{
			// The background is the child sprite named like this game object.
			if(sprite.name == gameObject.name)
			{
				_background = sprite;
			}
			else if (sprite.name == "Ring")
			{
				_ring = sprite;
			}
			else if (sprite.name == "Icon")
			{
				_minionType = sprite;
			}
		}
		
		_background.color = backgroundColor;
		
		if (_ring != null)
		{
			_ring.color = ringColor;
			// A vertical, inverted filled sprite lets fillAmount animate the ring.
			_ring.type = UIBasicSprite.Type.Filled;
			_ring.fillDirection = UIBasicSprite.FillDirection.Vertical;
			_ring.invert = true;
		}
		
		_button = GetComponent<UIButton>();
	}
	
	public void SetDetails(bool equipped, bool old, string spriteName)
	{
		// Nodes that are neither equipped nor old shrink to 0.7 scale and get a black ring that is
		// already full, so UpdateRing, which only fills green rings, leaves them as they are.
		float modifier = equipped || old ? 1.0f : 0.7f;
		
		if(_path != null)
			_path.SetColor(equipped || old ? Color.green : Color.white);
		
		_ring.color = equipped || old ? Color.green : Color.black;
		_minionType.color = old ? Color.white : Color.white;
		
		this.transform.localScale = new Vector3(modifier, modifier, modifier);
		
		drawElapsed = 0.0f;
		
		if(!equipped && !old) {
			_ring.fillAmount = 1.0f;
		}
			
	}
	
	public void SetSelected(bool selected)
	{
		_background.color = selected ? Color.white : Color.grey;
		_button.defaultColor = selected ? Color.white : Color.grey;
	}
	
	void DrawConnection()
	{
		// The line is created only once, and only for nodes that have a parent.
		if(_parent == null || _path != null)
			return;
		
		_path = new VectorLine("connector", new Vector3[]{transform.position, transform.position}, m_LineMaterial, 3.0f);
		
		_path.Draw3D();
		
		_path.vectorObject.transform.localPosition = Vector3.zero;
		_path.vectorObject.transform.parent = transform.parent;
		_path.vectorObject.layer = LayerMask.NameToLayer("UILayer");
		Debug.Log("Line Pos: " +_path.vectorObject.transform.position);
		drawElapsed = 0.0f;
	}
	
	void Update()
	{
		if(_parent != null && _path != null && draw)
		{
			UpdatePath();
			UpdateRing();
			drawElapsed += Time.deltaTime;
		}
	}
	
	void UpdatePath()
	{
		if(_parent == null || _path == null)
			return;
		
		// Subtracting -0.5 on z moves both ends 0.5 forward along z.
		Vector3 from = _parent.transform.position - new Vector3(0.0f,0.0f, -0.5f);
		Vector3 to = transform.position - new Vector3(0.0f, 0.0f, -0.5f);
		
		// With drawElapsed 0.25 and drawTime 0.5, delta is 0.5 and the line reaches halfway; Lerp
		// clamps delta above 1, so the line stops at this node.
		float delta = drawElapsed / drawTime;
		
		_path.points3 = new Vector3[]{from, Vector3.Lerp(from, to, delta)};
		
		_path.Draw3D();
	}
	
	void UpdateRing()
	{
		if(_ring.color == Color.green) {
			_ring.fillAmount = drawElapsed / drawTime;
		}
	}
	
	public void OnShow()
	{
		if(_parent != null && _path == null)
		{
			DrawConnection();
		}
		
		drawElapsed = 0.0f;
		draw = true;
		
		UpdatePath();
	}
	
	public void OnHide()
	{
		draw = false;
		drawElapsed = 0.0f;
		
		// With drawElapsed at 0, both points sit at the parent, so the line shrinks to nothing.
		UpdatePath();
	}
}
