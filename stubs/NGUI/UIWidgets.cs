// Stand-in for the NGUI UI add-on: widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UILabel,
// UIPanel). They keep their values; there is no renderer, so nothing is drawn. Enums hold only the
// values in use, each at its usual number.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnUpdate = 1 }

	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	// Anchors place edges on screen; with nothing drawn there is nothing to move.
	public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	int _width = 100, _height = 100;
	Material _material;

	public int width { get { return _width; } set { _width = Mathf.Max(0, value); } }
	public int height { get { return _height; } set { _height = Mathf.Max(0, value); } }

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public virtual Material material { get { return _material; } set { _material = value; } }

	public void MarkAsChanged() { }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Filled = 3 }
	public enum FillDirection { Vertical = 1, Radial360 = 4 }

	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert;
	float _fillAmount = 1f;

	public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	public override Material material
	{
		get { return atlas != null ? atlas.spriteMaterial : null; }
		set { }
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public Color effectColor = Color.black;
	public UIFont bitmapFont;
}

public class UIPanel : UIRect
{
	public int depth;
	float _alpha = 1f;

	public override float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
}
