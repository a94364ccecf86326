// Stand-in for the EasyTouch input add-on: one finger, driven by the host in world units.
// Host hooks (all do nothing while EasyTouch.instance.enable is false):
//   EasyTouch.TouchDown(world)  starts the touch and finds its pick object;
//   EasyTouch.TouchMove(world)  raises On_DragStart on the first move, then On_Drag;
//   EasyTouch.TouchUp()         raises On_DragEnd if the touch moved.
// The pick object is the first collider hit by a ray from the camera through the touch point along
// +z (Physics.Raycast), else one overlapping the point (Physics.OverlapSphere); the UILayer is
// left out. It stays the drag's pick object until the touch ends. Gesture positions are screen
// pixels through Camera.main (world units when there is no camera).
using UnityEngine;

public class Gesture {
	public int touchCount;
	public Vector2 startPosition, position, deltaPosition;
	public float actionTime, deltaTime;
	public GameObject pickObject;
	internal Vector3 worldPoint;

	// The touch point in the world at depth z.
	public Vector3 GetTouchToWordlPoint(float z) {
		return new Vector3(worldPoint.x, worldPoint.y, z);
	}
}

public class EasyTouch : MonoBehaviour {
	public delegate void TouchHandler(Gesture gesture);
	public static event TouchHandler On_DragStart, On_Drag, On_DragEnd;

	private static EasyTouch _instance;
	private static Gesture _touch;
	private static bool _dragging;
	private static float _startTime, _lastTime;
	public bool enable = true;

	// One per level: made on first ask when the host placed none.
	public static EasyTouch instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<EasyTouch>();
				if (_instance == null)
					_instance = new GameObject("EasyTouch").AddComponent<EasyTouch>();
			}
			return _instance;
		}
	}

	public static void TouchDown(Vector2 world) {
		if (!instance.enable)
			return;
		_touch = new Gesture { touchCount = 1, pickObject = Pick(world) };
		_dragging = false;
		_startTime = _lastTime = Time.time;
		Move(world);
		_touch.startPosition = _touch.position;
		_touch.deltaPosition = Vector2.zero;
	}

	public static void TouchMove(Vector2 world) {
		if (!instance.enable || _touch == null)
			return;
		Move(world);
		if (!_dragging) {
			_dragging = true;
			if (On_DragStart != null) On_DragStart(_touch);
		}
		if (On_Drag != null) On_Drag(_touch);
	}

	public static void TouchUp() {
		Gesture g = _touch;
		_touch = null;
		if (!instance.enable || g == null)
			return;
		g.deltaPosition = Vector2.zero;
		if (_dragging && On_DragEnd != null) On_DragEnd(g);
	}

	static void Move(Vector2 world) {
		Camera cam = Camera.main;
		Vector3 w = new Vector3(world.x, world.y, 0f);
		Vector2 p = cam != null ? (Vector2)cam.WorldToScreenPoint(w) : world;
		_touch.deltaPosition = p - _touch.position;
		_touch.position = p;
		_touch.worldPoint = w;
		_touch.actionTime = Time.time - _startTime;
		_touch.deltaTime = Time.time - _lastTime;
		_lastTime = Time.time;
	}

	static GameObject Pick(Vector2 world) {
		int ui = LayerMask.NameToLayer("UILayer");
		int mask = ui >= 0 ? ~(1 << ui) : ~0;
		Camera cam = Camera.main;
		float z = cam != null ? cam.transform.position.z : -1000f;
		RaycastHit hit;
		if (Physics.Raycast(new Vector3(world.x, world.y, z), Vector3.forward, out hit, Mathf.Infinity, mask))
			return hit.collider.gameObject;
		Collider[] near = Physics.OverlapSphere(new Vector3(world.x, world.y, 0f), 0.01f, mask);
		return near.Length > 0 ? near[0].gameObject : null;
	}
}
