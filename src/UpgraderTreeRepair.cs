/*
 * Builds a row of repair circles, one for each minion type entry in the port state, each showing a
 * mothership core texture chosen from the latest health message. SetState pools the previous
 * circles and reuses or instantiates one per entry. It then refreshes upgradeCircles from the
 * active children and repositions the grid. SetSelected matches circles by the contexts assigned
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgraderTreeRepair : UpgradeTree {

    public UpgraderCircle circlePrefab;
    private List<UpgraderCircle> _cachedCircles = new List<UpgraderCircle>();
    
    /// <summary>
    /// Both stay 0 until the first OnMothershipHealthChange message arrives.
    /// </summary>
    private float mothershipHealth;
    private float maxMothershipHealth;
    private UIGrid _grid;

    void Awake() {
        _grid = GetComponentInChildren<UIGrid>();
    }

    void Start() {
        Messenger.AddListener<float, float>("OnMothershipHealthChange", OnHealthChange);
    }

    public override void SetSelected(int selectedTypeIndex, int selectedLevelIndex) {
        for (int i = 0; i < upgradeCircles.Length; i++) {
            UpgraderCircle circle = upgradeCircles[i];
            circle.SetSelected(circle.typeContext == selectedTypeIndex && circle.levelContext == selectedLevelIndex);
        }
    }

    public override void SetState(PortState state) {
        // Deactivates every active circle into the cache before rebuilding, so reused circles come
        // back in cache order.
        DestroyOldCircles();
        // Create a repair state pip branch at the top.
        // Loop over the detail states
        for (int i = 0; i < state.details.Length; i++) {
            PortState.MinionTypeDetails details = state.details[i];
            // Create the circle
            UpgraderCircle circle = GetCached();
            if (circle == null) {
                circle = Instantiate(circlePrefab) as UpgraderCircle;
                circle.transform.parent = _grid.transform;
                circle.transform.localScale = new Vector3(1, 1, 1);
            }
            // Locked if currentState equals index.
            circle.gameObject.SetActive(true);
            // Health does not change inside the loop, so every circle gets the same texture.
            string healthLevel =  CalculateCoreLevel(mothershipHealth, maxMothershipHealth);
            string textureOverride = "mothership-core-" + healthLevel + "-f1";
            circle.SetDetails(i == details.state, false, textureOverride);
            // Every circle gets the port's selected type as its type context and its loop position
            // as its level context, which SetSelected compares.
            circle.typeContext = state.selectedType;
            circle.levelContext = i;
        }
        // Queried after activation, so only this call's circles are included and pooled inactive
        // ones are skipped.
        upgradeCircles = GetComponentsInChildren<UpgraderCircle>();
        _grid.Reposition();
    }

    private UpgraderCircle GetCached()  {
        // Reuses circles from the front of the cache; null means the caller must instantiate one.
        if (_cachedCircles.Count > 0) {
            UpgraderCircle circle = _cachedCircles[0];
            _cachedCircles.RemoveAt(0);
            return circle;
        } else {
            return null;
        }
    }

    private void DestroyOldCircles()  {
        UpgraderCircle[] circles = GetComponentsInChildren<UpgraderCircle>();
        for (int i = 0; i < circles.Length; i++)
        {
            _cachedCircles.Add(circles[i]);
            circles[i].gameObject.SetActive(false);
        }
    }

    private void OnHealthChange(float currentHealth, float maxHealth) {
        // The message carries the health as a fraction of maxHealth.
        mothershipHealth = currentHealth * maxHealth;
        maxMothershipHealth = maxHealth;
    }

    private string CalculateCoreLevel(float currentHealth, float maxHealth) {
        // Dividing again recovers the fraction the message carried.
        float healthPercent = currentHealth / maxHealth;
        // Quarters of the health fraction: ceil(f*4)-1, floored at 0. For example, 0.2 gives
        // "critical", 0.5 "danger", 0.6 "caution" and 1.0 "fine".
        int healthIndex = Mathf.Max(Mathf.CeilToInt(healthPercent * 4) - 1, 0);
        if (healthIndex == 0) {
            return "critical";
        } else if (healthIndex == 1) {
            return "danger";
        } else if (healthIndex == 2) {
            return "caution";
        } else {
            return "fine";
        }
    }
}
