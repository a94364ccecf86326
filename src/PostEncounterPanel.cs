/*
 * Drives the post-battle flow through Messenger events. While enabled, it caches each port's state
 * and outline, the latest mothership health and the scrap count, so pages opened later start from
 * current values. OnUpgradeDialog opens the summary, its upgrades tab opens the upgrader on the
 * last selected port, and the repair tab swaps the upgrader for the repair view. Choosing a port
 * button or a tree circle sets the selected port, type and level, which Upgrade broadcasts as
 * UpdateShipComponent. Port buttons are wired once in Awake, while circles are wired the first
 * time their tree is shown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The post-battle screen on the "PostEncounterPanel" object. After a hero dies it shows the
/// EncounterSummary, from there the upgrader (child "Upgrader": port buttons, trees, details,
/// wireframe) and the RepairView; a next-hero button ends it with OnUpgradeFinish. The pages stay
/// inactive while hidden; the panel itself stays active, as the port outlines are parented to it.
/// </summary>
public class PostEncounterPanel : MonoBehaviour
{
	private EncounterSummary _summary;
	private RepairView _repairView;
	private GameObject _upgrader;
	private UpgraderPortButton[] _portButtons;
	private UpgraderTreeBase _baseTree;
	private UpgraderTreeRepair _repairTree;
	private UpgraderDetails _details;
	private UpgradeWireframe _wireframe;
	/// <summary>
	/// The tree now active in the upgrader; it is null until the first SelectPort, which
	/// ShowUpgrader always calls before HideUpgrader can pass its guard.
	/// </summary>
	private UpgradeTree _shownTree;

	// Indexed by portIndex: ports 0-2, the mothership 3.
	private PortState[] _portStates = new PortState[4];
	private ColliderOutline2D[] _outlines = new ColliderOutline2D[4];
	/// <summary>
	/// Circles that already have a click handler, so showing a tree again does not add a second
	/// handler to the same circle.
	/// </summary>
	private HashSet<UpgraderCircle> _wiredCircles = new HashSet<UpgraderCircle>();

	private MissionManager.PostBattleMessage _message;
	/// <summary>
	/// Starts at 0, so the first ShowUpgrader opens on port 0.
	/// </summary>
	private int _selectedPort;
	private int _selectedType;
	private int _selectedLevel;
	/// <summary>
	/// Health starts at 1 of 1, so the wireframe and repair view show full health until
	/// OnMothershipHealthChange arrives.
	/// </summary>
	private float _health = 1f;
	private float _maxHealth = 1f;
	private float _scrap;

	void Awake()
	{
		_summary = GetComponentInChildren<EncounterSummary>(true);
		_repairView = GetComponentInChildren<RepairView>(true);
		_upgrader = transform.Find("Upgrader").gameObject;
		_portButtons = _upgrader.GetComponentsInChildren<UpgraderPortButton>(true);
		_baseTree = _upgrader.GetComponentInChildren<UpgraderTreeBase>(true);
		_repairTree = _upgrader.GetComponentInChildren<UpgraderTreeRepair>(true);
		_details = _upgrader.GetComponentInChildren<UpgraderDetails>(true);
		_wireframe = _upgrader.GetComponentInChildren<UpgradeWireframe>(true);

		foreach (UpgraderPortButton port in _portButtons) {
			// Each handler selects by that button's own index field, not by its position in the
			// array.
			EventDelegate.Add(port.GetComponentInChildren<UIButton>(true).onClick, delegate() { SelectPort(port.index); });
		}
		EventDelegate.Add(FindButton(_summary, "UpgradesTab").onClick, ShowUpgrader);
		EventDelegate.Add(_summary._nextPortrait.GetComponentInParent<UIButton>().onClick, Continue);
		EventDelegate.Add(FindButton(_details, "UpgradeButton").onClick, Upgrade);
		EventDelegate.Add(FindButton(_upgrader.transform, "RepairTab").onClick, ShowRepair);
		EventDelegate.Add(FindButton(_repairView, "RepairButton").onClick, _repairView.RepairMothership);
		EventDelegate.Add(_repairView._nextPortraitSprite.GetComponentInParent<UIButton>().onClick, Continue);

		_summary.gameObject.SetActive(false);
		_upgrader.SetActive(false);
		_repairView.gameObject.SetActive(false);
	}

	/// <summary>
	/// Searches by GameObject name, inactive children included; the first match wins when names
	/// repeat, and no match returns null.
	/// </summary>
	private UIButton FindButton(Component root, string buttonName)
	{
		foreach (UIButton button in root.GetComponentsInChildren<UIButton>(true)) {
			if (button.name == buttonName) {
				return button;
			}
		}
		return null;
	}

	void OnUpgradeDialog(MissionManager.PostBattleMessage message)
	{
		_message = message;
		// Active before SetSummary, which looks for the next-hero button among its active parents.
		_summary.gameObject.SetActive(true);
		_summary.SetSummary(message);
		_summary.OnWillAppear();
		_summary.OnDidAppear();
	}

	void ShowUpgrader()
	{
		_summary.OnWillDisappear();
		_upgrader.SetActive(true);
		Messenger.Broadcast("ShowingUpgraderDialog");
		_wireframe.OnShow();
		_wireframe.SetMothershipHealth(_health, _maxHealth);
		SelectPort(_selectedPort);
	}

	void HideUpgrader()
	{
		// This guard lets Continue and ShowRepair call it when the upgrader was never opened or is
		// already hidden.
		if (!_upgrader.activeSelf) {
			return;
		}
		_shownTree.OnHide();
		_wireframe.OnHide();
		// The outline does not sit under the upgrader, so it must be hidden here or it would stay
		// on screen.
		ShowOutline(false);
		_upgrader.SetActive(false);
	}

	void ShowRepair()
	{
		HideUpgrader();
		_repairView.OnWillAppear();
		_repairView.SetNextSprite(_message.nextHeroSpriteName);
		// The view only hears health and scrap while shown, so it starts from the last values.
		_repairView.SetMothershipHealth(_health, _maxHealth);
		_repairView._scrapCount.text = _scrap.ToString();
		_repairView.OnDidAppear();
	}

	void Continue()
	{
		_summary.OnWillDisappear();
		HideUpgrader();
		_repairView.OnWillDisappear();
		// Every page is hidden first, whichever page's next-hero button was pressed.
		Messenger.Broadcast("OnUpgradeFinish");
	}

	/// <summary>
	/// Shows a port's tree and details with its fitted type and level selected; the mothership
	/// gets the repair tree.
	/// </summary>
	void SelectPort(int index)
	{
		// Hides the old port's outline while _selectedPort still names it, since ShowOutline reads
		// that index.
		ShowOutline(false);
		_selectedPort = index;
		PortState state = _portStates[index];
		_selectedType = state.selectedType;
		// A fitted type whose state is below zero opens at level 0. For example, state -1 selects
		// level 0 and state 2 selects level 2.
		_selectedLevel = Mathf.Max(state.details[state.selectedType].state, 0);

		foreach (UpgraderPortButton port in _portButtons) {
			port.UpdatePortState(_portStates[port.index].GetCurrentTypeDetails());
			port.UpdateHighlight(port.index == index);
		}
		_wireframe.OnPortChange(index);
		ShowOutline(true);

		// The cast gives both branches the type UpgradeTree.
		UpgradeTree tree = state.portType == PortState.PortType.MOTHERSHIP ? (UpgradeTree)_repairTree : _baseTree;
		// Only a different tree is hidden; reselecting within the same tree keeps it active and
		// just resets its state.
		if (_shownTree != null && _shownTree != tree) {
			_shownTree.OnHide();
			_shownTree.gameObject.SetActive(false);
		}
		_shownTree = tree;
		tree.gameObject.SetActive(true);
		tree.SetState(state);
		foreach (UpgraderCircle circle in tree.GetComponentsInChildren<UpgraderCircle>(true)) {
			if (_wiredCircles.Add(circle)) {
				EventDelegate.Add(circle.GetComponent<UIButton>().onClick, delegate() { SelectCircle(circle); });
			}
		}
		tree.SetSelected(_selectedType, _selectedLevel);
		tree.OnShow();
		_details.SetDetails(state, _selectedType, _selectedLevel);
	}

	void SelectCircle(UpgraderCircle circle)
	{
		_selectedType = circle.typeContext;
		_selectedLevel = circle.levelContext;
		_shownTree.SetSelected(_selectedType, _selectedLevel);
		_details.SetDetails(_portStates[_selectedPort], _selectedType, _selectedLevel);
	}

	void Upgrade()
	{
		// The port index comes from the stored state. If the loadout update then arrives for this
		// port, OnPortLoadoutUpdate reselects it and refreshes the screen.
		Messenger.Broadcast<int, int, int>("UpdateShipComponent", _portStates[_selectedPort].portIndex, _selectedType, _selectedLevel);
	}

	/// <summary>
	/// Outlines the selected port on the ship, joined to its button.
	/// </summary>
	void ShowOutline(bool show)
	{
		// Only the selected port's outline is shown or hidden, and it is joined to that port's
		// button position. A port with no registered outline does nothing.
		ColliderOutline2D outline = _outlines[_selectedPort];
		foreach (UpgraderPortButton port in _portButtons) {
			if (outline != null && port.index == _selectedPort) {
				outline.Show(show, port.transform.position);
			}
		}
	}

	void OnPortInit(PortState state, ColliderOutline2D outline)
	{
		// The state's portIndex is used directly as the array index, so it must be 0 to 3.
		_portStates[state.portIndex] = state;
		_outlines[state.portIndex] = outline;
	}

	void OnPortLoadoutUpdate(PortState state, bool updated)
	{
		_portStates[state.portIndex] = state;
		// The screen is rebuilt only for the port on show; other ports pick up the new state when
		// next selected.
		if (_upgrader.activeSelf && state.portIndex == _selectedPort) {
			SelectPort(_selectedPort);
		}
	}

	void OnMothershipHealthChange(float health, float maxHealth)
	{
		_health = health;
		_maxHealth = maxHealth;
	}

	void OnScrapMetalUpdate(float scrap)
	{
		_scrap = scrap;
	}

	void OnEnable()
	{
		// Events sent while the panel is disabled are missed, which leaves the cached states,
		// health and scrap stale.
		Messenger.AddListener<MissionManager.PostBattleMessage>("OnUpgradeDialog", OnUpgradeDialog);
		Messenger.AddListener<PortState, ColliderOutline2D>("OnPortInit", OnPortInit);
		Messenger.AddListener<PortState, bool>("onPortLoadoutUpdate", OnPortLoadoutUpdate);
		Messenger.AddListener<float, float>("OnMothershipHealthChange", OnMothershipHealthChange);
		Messenger.AddListener<float>("onScrapMetalUpdate", OnScrapMetalUpdate);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<MissionManager.PostBattleMessage>("OnUpgradeDialog", OnUpgradeDialog);
		Messenger.RemoveListener<PortState, ColliderOutline2D>("OnPortInit", OnPortInit);
		Messenger.RemoveListener<PortState, bool>("onPortLoadoutUpdate", OnPortLoadoutUpdate);
		Messenger.RemoveListener<float, float>("OnMothershipHealthChange", OnMothershipHealthChange);
		Messenger.RemoveListener<float>("onScrapMetalUpdate", OnScrapMetalUpdate);
	}
}
