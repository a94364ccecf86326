/*
 * Maps a port's minion types and levels onto a fixed tree of circles: a centre circle for the base
 * type and one branch array for each other type. Awake collects every circle into the inherited
 * upgradeCircles array, which SetSelected, OnShow and OnHide walk. SetState reaches circles
 * through CircleForTypeAndLevel instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgraderTreeBase : UpgradeTree {

    public UpgraderCircle _center;
    public UpgraderCircle[] _speedBranch;
    public UpgraderCircle[] _2HitBranch;
    public UpgraderCircle[] _shieldBranch;
    public UpgraderCircle[] _splitBranch;

    void Awake() {
        List<UpgraderCircle> allCircles = new List<UpgraderCircle>();
        allCircles.Add(_center);
        allCircles.AddRange(_speedBranch);
        allCircles.AddRange(_2HitBranch);
        allCircles.AddRange(_shieldBranch);
        allCircles.AddRange(_splitBranch);
        upgradeCircles = allCircles.ToArray();
    }

    public override void SetSelected(int selectedTypeIndex, int selectedLevelContext) {
        for (int i = 0; i < upgradeCircles.Length; i++) {
            UpgraderCircle circle = upgradeCircles[i];
            // Each circle is selected only when both its type and level contexts match; the rest
            // are cleared.
            circle.SetSelected(circle.typeContext == selectedTypeIndex && circle.levelContext == selectedLevelContext);
        }
    }

    public override void SetState(PortState state) {
        for (int i = 0; i != state.details.Length; ++i) {
            PortState.MinionTypeDetails details = state.details[i];
            for (int k = 0; k != details.levels.Length; ++k) {
                // Type 0 maps to _center whatever the level, so every base-type level writes the
                // same circle and the last level's values remain.
                UpgraderCircle circleForContext = CircleForTypeAndLevel(details.index, k);
                bool selectedType = state.selectedType == details.index;
                bool isState = state.details[state.selectedType].state == k;
                // The final boolean indicates whether the circle is available or not. (Yes for center, only when same type as selected and not >= state for others)
                bool available = (i == 0) || (i == state.selectedType && k < state.details[state.selectedType].state);
                circleForContext.SetDetails(selectedType && isState, available, null);
            }
        }
    }

    private UpgraderCircle CircleForTypeAndLevel(int type, int level) {
        // Branch order here (speed, split, shield, 2-hit) differs from the order Awake adds them
        // in; any other type gives null.
        if (type == 0) {
            return _center;
        } else if (type == 1) {
            return _speedBranch[level];
        } else if (type == 2) {
            return _splitBranch[level];
        } else if (type == 3) {
            return _shieldBranch[level];
        } else if (type == 4) {
            return _2HitBranch[level];
        }
        return null;
    }

    public override void OnShow() {
        for (int i = 0; i < upgradeCircles.Length; i++) {
            upgradeCircles[i].OnShow();
        }
    }

    public override void OnHide() {
        for (int i = 0; i < upgradeCircles.Length; i++) {
            upgradeCircles[i].OnHide();
        }
    }
}
