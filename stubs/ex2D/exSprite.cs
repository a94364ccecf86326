// Stand-in for the ex2D sprite add-on's sprite component: keeps colour, scale, offset and the
// atlas element shown (no rendering). It also stands in for the renderer's visibility messages:
// once it has been inside Camera.main's orthographic view rectangle and its position leaves it,
// its object gets OnBecameInvisible once (again only after it has been back in view).
using UnityEngine;

public class exSprite : MonoBehaviour {
	public Color color = Color.white;
	public Vector2 scale = Vector2.one;
	public Vector2 offset = Vector2.zero;
	public exAtlas atlas;
	public int index = -1;
	private bool _visible;

	public void SetSprite(exAtlas newAtlas, int newIndex, bool useTextureOffset = true) {
		atlas = newAtlas;
		index = newIndex;
	}

	public void HFlip() {
		scale = new Vector2(-scale.x, scale.y);
	}

	void LateUpdate() {
		Camera cam = Camera.main;
		if (cam == null)
			return;
		Vector3 v = cam.WorldToViewportPoint(transform.position);
		bool inView = v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
		if (_visible && !inView)
			gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
		_visible = inView;
	}
}
