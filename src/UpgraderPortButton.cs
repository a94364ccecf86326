/*
 * Draws one port button: its minion icon is named from the quality string and the type's title,
 * and its highlight raises a selected button above the others.
 */
using UnityEngine;

public class UpgraderPortButton : MonoBehaviour {
    public int index;

    private UISprite _portSprite;
    private UILabel _portLabel;
    private UISprite _background;

    void Awake() {
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites) {
            if (sprite.name == "Sprite") {
                _portSprite = sprite;
            } else {
                // Any sprite not named "Sprite" becomes the background; with several, the last one
                // found wins.
                _background = sprite;
            }
        }
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        for (int i = 0; i != labels.Length; ++i) {
            if (labels[i].name == "Label") {
                _portLabel = labels[i];
            }
        }
    }

    public void UpdatePortState(PortState.MinionTypeDetails details) {
        _portSprite.spriteName = ResourceManager.Instance.GetQualityString() + "-minion-" + details.title.ToLower();
    }

    public void UpdateHighlight(bool selected) {
        int maxDepth = 9;
        // Unselected buttons stack by index in steps of 2, e.g. index 0 at depth 9 and index 3 at
        // depth 3; a selected button jumps to 20.
        int depth = selected ? 20 : maxDepth - (index * 2);
        _background.depth = depth;
        // The label and icon sit one depth above the background so they draw on top of it.
        _portLabel.depth = depth + 1;
        _portSprite.depth = depth + 1;
        _background.color = selected ? Color.green : Color.grey;
        _background.GetComponent<UIButton>().defaultColor = selected ? Color.green : Color.grey;
        _background.MarkAsChanged();
    }
}
