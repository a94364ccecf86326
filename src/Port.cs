using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One of the ship's launch ports (MothershipVehicle.ports). It keeps a minion of its fitted type
/// and level ready at its mouth. A one-finger drag that starts on the port or that minion draws a
/// path and launches the minion on release. Once the launched minion is gone, a new one is ready
/// after the level's reload time. Its PortState holds the types and levels of the bundle's minion
/// upgrade list; the upgrader changes them through OnUpdatePort.
/// </summary>
public class Port : MonoBehaviour {

	// One prefab per minion type, in the order of the bundle's minion upgrade list.
	public MinionPhysicsVehicle[] minionPrefabs;
	// Seconds before a new minion is ready, scaled by the level's reloadMultiplier.
	public float reloadTime = 1.0f;
	// A drawn point closer than this to the one before is skipped.
	public float minPointDistance = 20.0f;

	public MinionPhysicsVehicle portedMinion;
	public int portIndex;

	private PortState _portState;
	private MothershipVehicle _mothership;
	private MinionPhysicsVehicle _launched;
	private bool _enabled;
	private bool _reloading;

	private Path2 _path;
	private float _lastPointTime;
	private int _maxPoints;

	void Start() {
		_mothership = GetComponentInParent<MothershipVehicle>();
		portIndex = System.Array.IndexOf(_mothership.ports, this);
		_portState = PortState.NewPortState(portIndex, false, MinionDetails(), 0);

		SpawnMinion();
		Messenger.Broadcast<PortState, ColliderOutline2D>("OnPortInit", _portState, GetComponentInChildren<ColliderOutline2D>());
	}

	/// <summary>
	/// Each entry needs "type" and "levels", and each level "title", "description", "cost",
	/// "damage", "speed", "life" and "reloadMultiplier". The first type is the base one, fitted at
	/// level 0; the others start unfitted (state -1).
	/// </summary>
	private PortState.MinionTypeDetails[] MinionDetails() {
		IList upgrades = Singleton<BundleManager>.Instance.GetUpgrades(true);
		PortState.MinionTypeDetails[] details = new PortState.MinionTypeDetails[upgrades.Count];

		for (int i = 0; i < upgrades.Count; i++) {
			IDictionary upgrade = (IDictionary)upgrades[i];
			IList levels = (IList)upgrade["levels"];

			details[i].index = i;
			details[i].title = upgrade["type"].ToString();
			details[i].state = i == 0 ? 0 : -1;
			details[i].upgradeType = PortState.MinionUpgradeType.LEVEL_MINION;
			details[i].levels = new PortState.MinionTypeLevelDetail[levels.Count];

			for (int j = 0; j < levels.Count; j++) {
				IDictionary level = (IDictionary)levels[j];
				details[i].levels[j].index = j;
				details[i].levels[j].title = level["title"].ToString();
				details[i].levels[j].description = level["description"].ToString();
				details[i].levels[j].cost = Number(level, "cost");
				details[i].levels[j].damage = Number(level, "damage");
				details[i].levels[j].speed = Number(level, "speed");
				details[i].levels[j].life = Number(level, "life");
				details[i].levels[j].reloadMultiplier = Number(level, "reloadMultiplier");
			}
		}
		return details;
	}

	private static float Number(IDictionary dict, string key) {
		return float.Parse(dict[key].ToString(), System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The ready minion sits at the port and moves with the ship until it is launched.
	/// </summary>
	private void SpawnMinion() {
		portedMinion = (MinionPhysicsVehicle)Instantiate(minionPrefabs[_portState.GetCurrentTypeDetails().index], transform.position, transform.rotation);
		portedMinion.transform.parent = transform;
		portedMinion.parentPort = this;
		portedMinion.portIndex = portIndex;
		portedMinion.GetComponent<MinionTypeBase>().SetLevelDetails(_portState.GetCurrentLevelDetails());
		portedMinion.OnPortChange(_enabled);
	}

	void Update() {
		// A launched minion can also leave without telling the port, as a split minion does.
		if (portedMinion == null && _launched == null) {
			MinionDestroyed();
		}
	}

	/// <summary>
	/// Called when the launched minion is gone. Only one reload runs at a time.
	/// </summary>
	public void MinionDestroyed() {
		if (!_reloading && portedMinion == null) {
			_reloading = true;
			StartCoroutine(Reload());
		}
	}

	IEnumerator Reload() {
		yield return new WaitForSeconds(reloadTime * _portState.GetCurrentLevelDetails().reloadMultiplier);
		_reloading = false;
		SpawnMinion();
	}

	public void SetEnable(bool enable) {
		_enabled = enable;
		if (portedMinion != null) {
			portedMinion.OnPortChange(enable);
		}
	}

	/// <summary>
	/// Fits the given type and level at the price the upgrader shows: going back to the base type
	/// refunds half the fitted level's cost, and skipping a level on the fitted type also pays for
	/// the skipped one. Without the scrap the port is left as it was.
	/// </summary>
	public void OnUpdatePort(int type, int level) {
		PortState.MinionTypeDetails fittedType = _portState.GetCurrentTypeDetails();
		PortState.MinionTypeLevelDetail fitted = _portState.GetCurrentLevelDetails();
		PortState.MinionTypeDetails chosen = _portState.details[type];
		bool downgrade = fittedType.index != 0 && chosen.index == 0;

		float cost = chosen.levels[level].cost;
		if (downgrade) {
			cost = -Mathf.FloorToInt(fitted.cost * 0.5f);
		} else if (type == _portState.selectedType && level > fitted.index + 1) {
			cost += chosen.levels[level - 1].cost;
		}

		if (cost > _mothership.GetScrap()) {
			Messenger.Broadcast<string>("UpgraderMessage", "Not enough scrap!");
			return;
		}
		_mothership.RemoveScrap(cost);

		_portState.details[_portState.selectedType].state = -1;
		_portState.details[type].state = level;
		_portState.selectedType = type;

		if (portedMinion != null) {
			portedMinion.CleanupAndDestroy(portedMinion.transform.position, false, downgrade ? MinionPhysicsVehicle.DestructionType.DOWNGRADE : MinionPhysicsVehicle.DestructionType.UPGRADE);
			SpawnMinion();
		}

		Messenger.Broadcast<PortState, bool>("onPortLoadoutUpdate", _portState, true);
	}

	private bool IsOnPort(Gesture gesture) {
		return gesture.touchCount == 1 && gesture.pickObject != null && portedMinion != null
			&& (gesture.pickObject == gameObject || gesture.pickObject == portedMinion.gameObject);
	}

	void OnDragStart(Gesture gesture) {
		if (_enabled && IsOnPort(gesture)) {
			MissionManager manager = FindObjectOfType<MissionManager>();
			_maxPoints = manager != null ? manager.MaxPathNodes : int.MaxValue;
			_path = new Path2();
			_path.AddPoint(new TimestampPoint(portedMinion.transform.position, 0.0f));
			// The first point is where the finger went down.
			_lastPointTime = Time.time - gesture.actionTime;
		}
	}

	/// <summary>
	/// Each point's timestamp is the time since the point before, so the minion flies each segment
	/// at the speed it was drawn (up to its maxSpeed).
	/// </summary>
	void OnDrag(Gesture gesture) {
		if (_path == null || portedMinion == null || _path.points.Count >= _maxPoints) {
			return;
		}
		Vector3 point = gesture.GetTouchToWordlPoint(portedMinion.transform.position.z);
		if (Vector3.Distance(point, _path.points[_path.points.Count - 1].point) >= minPointDistance) {
			_path.AddPoint(new TimestampPoint(point, Time.time - _lastPointTime));
			_lastPointTime = Time.time;
		}
	}

	void OnDragEnd(Gesture gesture) {
		if (_path == null) {
			return;
		}
		Path2 path = _path;
		_path = null;
		if (path.points.Count < 2 || portedMinion == null || !_enabled) {
			return;
		}

		_launched = portedMinion;
		portedMinion = null;
		_launched.transform.parent = null;
		_launched.SetPath(path);
		Messenger.Broadcast("OnMinionFired");
	}

	void OnEnable() {
		EasyTouch.On_DragStart += OnDragStart;
		EasyTouch.On_Drag += OnDrag;
		EasyTouch.On_DragEnd += OnDragEnd;
	}

	void OnDisable() {
		EasyTouch.On_DragStart -= OnDragStart;
		EasyTouch.On_Drag -= OnDrag;
		EasyTouch.On_DragEnd -= OnDragEnd;
	}
}
