/*
 * Fills an upgrade details panel for whichever minion type and level the player picks, and shows
 * timed upgrade messages. SetDetails reads the PortState, picks the level view or the repair view,
 * and writes the title, description, cost and button visibility before repositioning the stats
 * table. Stat rows are pooled: each refresh deactivates the rows under the table into
 * _cachedStatItems, and DetailsForLevel pulls them back before it instantiates new ones. Messages
 * arrive through a Messenger event subscribed while the object is enabled and run as a
 * string-named coroutine, which SetDetails stops and blanks when the selection changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpgraderDetails : MonoBehaviour {
    public UITable _statsTable;
    public UpgraderDetailStat statPrefab;

    private UILabel _description;
    private UILabel _cost;
    private UILabel _title;
    private UILabel _upgradeAction;
    private UILabel _upgraderMessage;
    private UIButton _upgraderButton;
    /// <summary>
    /// Inactive stat rows waiting for reuse; CleanupStatItems fills it and GetCachedItem drains it
    /// from the front.
    /// </summary>
    private List<UpgraderDetailStat> _cachedStatItems = new List<UpgraderDetailStat>();

    void Awake() {
        // Cache components
        foreach (UILabel label in gameObject.GetComponentsInChildren<UILabel>()) {
            if (label.name == "Title") {
                _title = label;
            } else if (label.name == "Description") {
                _description = label;
            } else if (label.name == "Cost") {
                _cost = label;
            } else if (label.name == "UpgradeAction") {
                _upgradeAction = label;
            } else if (label.name == "UpgraderMessage") {
                _upgraderMessage = label;
                // Starts blank so no message shows until one arrives.
                _upgraderMessage.text = string.Empty;
            }
        }
        foreach (UIButton button in gameObject.GetComponentsInChildren<UIButton>()) {
            if (button.name == "UpgradeButton") {
                // If several buttons share this name, the last one found is kept.
                _upgraderButton = button;
            }
        }
    }

    /// <summary>
    /// LEVEL_MINION and SINGLE_LEVEL both get the full level view with stats. Any other type is shown
    /// as a single-use repair.
    /// </summary>
    public void SetDetails(PortState portState, int selectedTypeIndex, int selectedLevelIndex) {
        // selectedTypeIndex indexes details directly, so it must be in range. The upgrade type of
        // the browsed type, not the port's current type, decides which view is built.
        PortState.MinionTypeDetails selectedType = portState.details[selectedTypeIndex];
        if (selectedType.upgradeType == PortState.MinionUpgradeType.LEVEL_MINION) {
            DetailsForLevel(portState, selectedTypeIndex, selectedLevelIndex);
        } else if (selectedType.upgradeType == PortState.MinionUpgradeType.SINGLE_LEVEL) {
            DetailsForLevel(portState, selectedTypeIndex, selectedLevelIndex);
        } else {
            DetailsForSingleUse(portState, selectedTypeIndex, selectedLevelIndex);
        }
        // The table is laid out only after its rows have been added or deactivated. Any running
        // message is then stopped by name, which only matches coroutines started with the string
        // overload as OnUpgraderMessage does, and its text is blanked.
        _statsTable.Reposition();
        // Clear the upgrade message
        StopCoroutine("UpgraderMessage");
        _upgraderMessage.text = string.Empty;
    }

    /// <summary>
    /// Returns null on an empty pool, which tells the caller to instantiate a new row.
    /// </summary>
    private UpgraderDetailStat GetCachedItem() {
        if (_cachedStatItems.Count == 0) {
            return null;
        }
        UpgraderDetailStat statItem = _cachedStatItems[0];
        _cachedStatItems.RemoveAt(0);
        return statItem;
    }

    private void DetailsForSingleUse(PortState port, int selectedTypeIndex, int selectedLevelIndex) {
        // Repair types only use their first level entry; selectedLevelIndex is not read here.
        PortState.MinionTypeLevelDetail details = port.details[selectedTypeIndex].levels[0];
        // Always upgradable...
        ShowUpgraderButton(true);
        _upgradeAction.text = "Repair";
        _title.text = details.title;
        _description.text = details.description;
        // The cost is shown with a leading minus, e.g. a cost of 30 shows "-30".
        _cost.text = "-" + details.cost.ToString();
        _cost.color = Color.white;
        // Destroy old ones
        CleanupStatItems();
    }

    private void DetailsForSingleLevel(PortState port, int selectedTypeIndex, int selectedLevelIndex) {
        if (port.details[port.selectedType].state == 0) {
            ShowUpgraderButton(false);
            _title.text = port.details[selectedTypeIndex].levels[selectedLevelIndex].title;
            _description.text = port.details[selectedTypeIndex].levels[selectedLevelIndex].description;
        }
    }

    // This first case is the usual and is more complicated because stats should be shown
    private void DetailsForLevel(PortState port, int selectedTypeIndex, int selectedLevelIndex) {
        // This visibility is replaced once the flags below are computed.
        ShowUpgraderButton(true);
        // Get some details
        PortState.MinionTypeDetails selected = port.details[port.selectedType];
        PortState.MinionTypeDetails selectedDisplay = port.details[selectedTypeIndex];
        // Current or next states
        PortState.MinionTypeLevelDetail currentState = selected.levels[selected.state];
        PortState.MinionTypeLevelDetail selectedState = selectedDisplay.levels[selectedLevelIndex];
        // Current state is currently selected
        bool isCurrentState = port.selectedType == selectedTypeIndex && selected.state == selectedLevelIndex;
        // True when browsing the current type more than one level above its current level, e.g.
        // current index 0 with level 2 browsed.
        bool nextButtonLocked = port.selectedType == selectedTypeIndex && selectedLevelIndex > currentState.index + 1;
        // Moving from a non-base type to the base type (index 0), which is priced as a refund.
        bool leavingBase = selected.index != 0 && selectedDisplay.index == 0;
        bool downgrade = selected.index == selectedTypeIndex && selectedLevelIndex < currentState.index;
        // Max level... which sometimes will overlap with other options
        bool sameTypeAndMaxLevel = port.selectedType == selectedTypeIndex && (selected.state >= selected.levels.Length - 1 || selected.state == selectedLevelIndex);
        // The button shows only for a real change: not the current level, not a maxed type, and
        // not a lower level of the same type.
        ShowUpgraderButton(!isCurrentState && !sameTypeAndMaxLevel && !downgrade);

        // Set the costs...
        if (leavingBase) {
            // The refund is half the current level's cost rounded down, e.g. a cost of 25 gives
            // "+12".
            _cost.text = "+" + Mathf.FloorToInt(currentState.cost * .5f).ToString();
            _cost.color = Color.green;
        } else if (isCurrentState || sameTypeAndMaxLevel) {
            _cost.text = "-";
            _cost.color = Color.grey;
        } else if (nextButtonLocked) {
            // If the previous button is locked, then include it in the total.
            float prevCost = selectedDisplay.levels[selectedLevelIndex - 1].cost;
            // Only the level directly below the selection is added. With costs 10, 20 and 30, the
            // current level at index 0 and level 2 browsed, this shows 50.
            _cost.text = (prevCost + selectedState.cost).ToString();
            _cost.color = Color.white;
        } else {
            _cost.text = selectedState.cost.ToString();
            _cost.color = Color.white;
        }

        // Browsing the base type (index 0) is labelled a downgrade whatever the cost.
        _upgradeAction.text = selectedDisplay.index == 0 ? "Downgrade" : "Upgrade";
        _title.text = selectedState.title;
        _description.text = selectedState.description;

        // Destroy old ones
        CleanupStatItems();

        // STATS START HERE
        for (int i = 0; i < 4; i++) {
            // Show future stats
            UpgraderDetailStat statItem = GetCachedItem();
            // Create if none available
            if (statItem == null) {
                // The four stat slots reuse pooled rows first; a row is instantiated only when the
                // pool is empty, then parented to the table at unit scale so it lays out like a
                // reused row.
                statItem = Instantiate (statPrefab) as UpgraderDetailStat;
                statItem.transform.parent = _statsTable.transform;
                statItem.transform.localScale = new Vector3(1, 1, 1);
            } else {
                // Pooled rows were deactivated by CleanupStatItems and must be reactivated.
                statItem.gameObject.SetActive(true);
            }
            // Rows are named by their slot index, 0 to 3.
            statItem.name = i.ToString();

            // Set details on stat item
            if (i == 0) {
                // LIFE
                if (sameTypeAndMaxLevel && !downgrade) {
                    // At max level or on the current level only the current value is shown, as
                    // there is nothing to compare it with; a downgrade still shows current against
                    // selected.
                    statItem.SetDetailsMax("LIFE", currentState.life);
                } else {
                    statItem.SetDetails("LIFE", currentState.life, selectedState.life);
                }
            } else if (i ==  1) {
                // DAMAGE
                if (sameTypeAndMaxLevel && !downgrade) {
                    statItem.SetDetailsMax("DAM", currentState.damage);
                } else {
                    statItem.SetDetails("DAM", currentState.damage, selectedState.damage);
                }
            } else if (i ==  2) {
                // SPEED
                if (sameTypeAndMaxLevel && !downgrade) {
                    statItem.SetDetailsMax("SPEED", currentState.speed);
                } else {
                    statItem.SetDetails("SPEED", currentState.speed, selectedState.speed);
                }
            } else if (i == 3) {
                // RELOAD
                if (sameTypeAndMaxLevel && !downgrade) {
                    statItem.SetDetailsMax("RELOAD", currentState.reloadMultiplier);
                } else {
                    statItem.SetDetails("RELOAD", currentState.reloadMultiplier, selectedState.reloadMultiplier);
                }
            }
        } // END FOR
    }

    private void ShowUpgraderButton(bool show) {
        // Hides the button by disabling every widget under it rather than deactivating its
        // GameObject, so the object and its other components stay active.
        UIWidget[] widgets = _upgraderButton.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; i++) {
            widgets[i].enabled = show;
        }
    }

    private void CleanupStatItems() {
        // Find existing stats
        UpgraderDetailStat[] items = _statsTable.GetComponentsInChildren<UpgraderDetailStat>();
        for (int i = 0; i < items.Length; i++) {
            items[i].gameObject.SetActive(false);
            _cachedStatItems.Add(items[i]);
        }
    }

    private void OnUpgraderMessage(string message) {
        // Now run the animation.
        StopCoroutine("UpgraderMessage");
        StartCoroutine("UpgraderMessage", message);
    }

    private IEnumerator UpgraderMessage(string message) {
        // Only alpha changes; the label's RGB colour is kept.
        Color c = _upgraderMessage.color;
        c.a = 1f;
        _upgraderMessage.text = message;
        _upgraderMessage.color = c;
        // The message stays at full opacity for 3 seconds, then fades over another 3 seconds.
        yield return new WaitForSeconds(3f);
        float t = 0;
        float duration = 3f;
        while (t <= 1f) {
            // t climbs from 0 to just past 1 over duration seconds; at 60 frames per second that
            // takes about 180 frames.
            t += (Time.deltaTime / duration);
            // SmoothStep eases alpha from 1 to 0 and clamps past t = 1, so the last frame ends
            // fully transparent.
            c.a = Mathf.SmoothStep(1, 0, t);
            _upgraderMessage.color = c;
            yield return null;
        }
    }

    void OnEnable() {
        // Subscribed only while enabled and removed in OnDisable, so a disabled panel ignores
        // messages.
        Messenger.AddListener<string>("UpgraderMessage", OnUpgraderMessage);
    }

    void OnDisable() {
        Messenger.RemoveListener<string>("UpgraderMessage", OnUpgraderMessage);
    }
}
