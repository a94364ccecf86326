/*
 * Drives one encounter card: Awake finds child labels and sprites by name, UpdateData fills the
 * card from an encounter record, hero list and optional save data, and LoadHighScore fetches the
 * top score asynchronously. A cover object turns about its y axis in the Flip coroutine; the
 * flipping flag makes clicks during a turn do nothing, and frontFacing records which way the next
 * turn goes. AdditionalTransition moves the card in depth and fades the additional panel, and its
 * end sets additionalMode, which OnClick checks before flipping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using CI;

public class EncounterItem : MonoBehaviour
{
    public GameObject cover;
    public GameObject additional;
    public UILabel _title;
    public UILabel _details;
    public UISprite _shipSprite;
    public UISprite _background;
    public UILabel _highScore;
    public UILabel _scrap;
    public UILabel _play;
    public UISprite _locked;
    public UISprite[] portraits;

    private UIPanel _additionalPanel;
    private Transform _rootTransform;
    private Transform _coverTransform;

    public GameObject basicDetails;
    public GameObject juggernautDetails;
    public GameObject scientistDetails;

    public string type = string.Empty;
    public string id = string.Empty;

    private bool flipping = false;
    private bool frontFacing = true;
    private bool additionalMode = false;
  
  /// <summary>
  /// A name match replaces any reference assigned in the inspector. GetComponentsInChildren skips
  /// children that are inactive at this moment, so their fields keep the inspector values.
  /// </summary>
  void Awake ()
    {
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name == "Title")
            {
                _title = label;
            }
            else if (label.name == "Details")
            {
                _details = label;
            }
            else if (label.name == "HighScore")
            {
                _highScore = label;
            }
            else if (label.name == "Scrap")
            {
                _scrap = label;
            }
        }
        // The background is matched by substring, so any sprite whose name contains that fragment
        // qualifies; when several match, the last one found wins.
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite s in sprites)
        {
            if (s.name == "Ship")
            {
                _shipSprite = s;
            }
            else if (s.name.Contains("nes_background"))
            {
                _background = s;
            }
        }

        if (additional != null)
        {
            _additionalPanel = additional.GetComponent<UIPanel>();
        }

        _rootTransform = transform;

        if (cover != null)
        {
            _coverTransform = cover.transform;
        }
    }

    void Start ()
    {
        if (additional != null)
        {
        }
    }

    /// <summary>
    /// Only renames the object to mark it as pooled. The card's content stays until the next
    /// UpdateData.
    /// </summary>
    public void PrepareForReuse()
    {
        gameObject.name = "[pooled]";
    }

    /// <summary>
    /// When portraits is non-empty, heroes must be non-null and each entry used must be a string
    /// id. When saveData is given, it must hold a bool under "enabled".
    /// </summary>
    public void UpdateData(string encounterId, string name, string type, string backstory, IList heroes, Hashtable saveData)
    {
        _title.text = name.ToUpper();
        _details.text = backstory;

        if (_scrap != null)
        {
            // PlayerPrefs.GetInt returns 0 for an unknown key, so an encounter with no stored
            // scrap shows 0.
            _scrap.text = PlayerPrefs.GetInt(encounterId + "_Scrap").ToString();
        }

        UpdateForType(type);

        if (portraits != null && portraits.Length > 0)
        {
            UIAtlas atlas = Singleton<BundleManager>.Instance.PortraitAtlas();
            for (int i = 0; i < portraits.Length; i++)
            {
                UISprite s = portraits[i];
                if (i < heroes.Count)
                {
                    string heroId = (string)heroes[i];
                    // Portrait names join the lowered type and a two-digit, one-based index: type
                    // "BASIC" at i = 0 gives "basic-01".
                    string portraitName = type.ToLower() + "-" + (i+1).ToString("00");
                    UISpriteData data = atlas.GetSprite(portraitName);

                    // A missing portrait falls back to the "button" sprite from the lock icon's
                    // atlas.
                    if (data == null)
                    {
                        s.atlas = _locked.atlas;
                        s.spriteName = "button";
                    }
                    else
                    {
                        s.atlas = atlas;
                        s.spriteName = portraitName;
                    }

                    // GetString yields an empty string for an absent key, so any stored value
                    // marks the hero as seen; heroes not yet seen are tinted red.
                    bool seen = PlayerPrefs.GetString("hero_" + heroId).Length > 0;
                    s.color = seen ? Color.white : Color.red;
                }
                else
                {
                    // Slots beyond the hero count are blanked.
                    s.atlas = null;
                    s.spriteName = string.Empty;
                }
            }
        }
        
        if (saveData != null)
        {
            bool unlocked = (bool)saveData["enabled"];
            _play.text = unlocked ? "GO!" : string.Empty;
            _locked.enabled = !unlocked;
            _play.transform.parent.GetComponent<UIButton>().enabled = unlocked;
        }
        else
        {
            // Without save data the encounter is treated as unlocked.
            _play.text = "GO!";
            _locked.enabled = false;
            _play.transform.parent.GetComponent<UIButton>().enabled = true;
           
        }
    }

    /// <summary>
    /// The label changes only when the response arrives. The response must be a JSON array whose
    /// first object holds "score" as a string, or the cast throws inside the callback.
    /// </summary>
    public void LoadHighScore(string encounterId)
    {
        Request highScoreReq = new Request();
        highScoreReq.Send(MissionManager.BaseUrl + "/score/" + encounterId, "get", true, (request) =>
            {
                var results =  (IList)Json.Deserialize(highScoreReq.requestState.responseData.ToString());
                if (results != null && results.Count > 0)
                {
                    IDictionary result = (IDictionary)results[0];
                    _highScore.text = (string)result["score"];
                }
            });
    }

    private float CR(float val)
    {
        return val / 255.0f;
    }

    void UpdateForType(string type)
    {
        this.type = type;
        if (type == "BASIC")
        {
        }
        else if (type == "JUGGERNAUT" )
        {
        }
        else if (type == "SCIENTIST")
        {
        }
    }

    public void OnCoverClick()
    {
        if (!flipping)
        {
            // Passing frontFacing makes each click turn the cover the other way: from the front it
            // turns to 180 degrees, from the back to 0.
            StartCoroutine("Flip", frontFacing);
        }
    }

    public void OnClick()
    {
        if (additionalMode && !flipping)
        {
            StartCoroutine("Flip", true);
        }
    }

    public void ShowAdditionalPanel()
    {
        if (additional != null && gameObject.activeSelf)
        {
            StopCoroutine("AdditionalTransition");
        }
    }

    public void HideAdditionalPanel()
    {
        if (additional != null && gameObject.activeSelf)
        {
            // Stopping by name first lets this interrupt a flip already running, which the
            // flipping guard in the click handlers would not do; the new Flip then turns the cover
            // to 0.
            StopCoroutine("Flip");
            StartCoroutine("Flip", false);
        }
    }

    IEnumerator AdditionalTransition(bool show)
    {
        Vector3 start = _rootTransform.localPosition;
        // Showing lowers z by 20 and fades the panel from 0 to 1. Hiding raises z by 20, and alpha
        // starts and ends at 0.
        Vector3 end = new Vector3(start.x, start.y, start.z - (show ? 20 : -20));
        float duration = 1;
        float elapsed = 0;
        float alphaStart = 0;
        float alphaEnd = (show ? 1.0f : 0);

        while (elapsed < duration)
        {
            float ratio = elapsed / duration;
            _rootTransform.localPosition = Vector3.Lerp(start, end, ratio);
            _additionalPanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, ratio);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // The mode changes only after the full second. The final assignments snap to the exact
        // targets, because the ratio on the last frame is below 1.
        additionalMode = show;

        _additionalPanel.alpha = alphaEnd;
        _rootTransform.localPosition = end;
    }

    IEnumerator Flip(bool front)
    {
        flipping = true;
        float duration = 1.0f;
        float elapsed = 0;
        Vector3 startRot = _coverTransform.eulerAngles;
        float end = front ? 180 : 0;
        Vector3 endRot = new Vector3(startRot.x, end, startRot.z);
        while (elapsed < duration)
        {
            // Lerps the Euler angles directly: starting from y = 0, the cover sits at 90 degrees
            // after 0.5 s.
            _coverTransform.eulerAngles = Vector3.Lerp(startRot, endRot, elapsed/duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        _coverTransform.eulerAngles = endRot;
        flipping = false;
        // Turning to 180 (front true) leaves the back showing, so frontFacing becomes false.
        frontFacing = !front;
    }
}
