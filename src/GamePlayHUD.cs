/*
 * Shows the in-game heads-up display: hero name, lives, portrait and health bar, the mothership
 * health bar, the score and a scrap counter. Awake records the bars' starting width and colours
 * and subscribes to Messenger events, and OnDestroy unsubscribes them. Each health handler sets a
 * flash colour and resets its timer, and Update fades each bar back to its starting colour over
 * damageFlashDuration. The score accumulates through AddToScore, and a coroutine slides the scrap
 * counter in and out.
 */
using UnityEngine;
using System.Collections;

public class GamePlayHUD : MonoBehaviour {

    public GameObject _heroHealthContainer;
    public UISprite _heroPortrait;
    public UILabel _heroNameLabel;
    public UILabel _heroLivesLabel;
    public UISprite _heroLifeSprite;
    public UISprite _curtain;

    public UISprite _heroHealthBar;
    public UISprite _heroHealthBarBg;
    float heroLastHealth = 0;
    float heroColorRevertTime = 1.0f;
    float heroColorRevertElapsed = 0;
    Color heroHealthStartColor;
    Color heroHealthEffectColor;


    public UILabel _newLowScoreMessage;
    

    public UISprite _mothershipHealthBar;
    float damageFlashDuration = 0.5f;
    float mothershipLastHealth = 0;
    float mothershipColorRevertTime = 1.0f;
    float mothershipColorRevertElapsed = 0;
    float mothershipHealthStartWidth;
    Color mothershipHealthStartColor;
    Color mothershipHealthEffectColor;

    public UILabel _heroScoreLabel;

    CurtainHelper _curtainHelper;
    

    /* SCRAP */
    public UISprite scrapCounterBackground;
    public GameObject scrapCounterContainer;
    public UILabel scrapCounterLabel;
    bool counterIsOut;

    public UIPanel _gameplayHudPanel;

    float score;



    static GamePlayHUD _Instance = null;
    /// <summary>
    /// Found on the first call by looking up the object named "GameplayPanel", then cached in the
    /// static field.
    /// </summary>
    public static GamePlayHUD Instance()
    {
        if (_Instance == null)
        {
            _Instance = GameObject.Find("GameplayPanel").GetComponent<GamePlayHUD>();
        }

        return _Instance;
    }

    void Awake () {
        // Read here because SetMothershipHealth scales every later width from this starting value.
        mothershipHealthStartWidth = _mothershipHealthBar.width;
        mothershipHealthStartColor = _mothershipHealthBar.color;

        heroHealthStartColor = _heroHealthBar.color;


        _curtainHelper = GameObject.Find("UI Root").GetComponentInChildren<CurtainHelper>();

        Messenger.AddListener<float, float>("OnMothershipHealthChange", SetMothershipHealth);
        Messenger.AddListener<float>("onScrapMetalUpdate", OnCollectScrap);
        Messenger.AddListener<float,float, bool>("OnHeroHealthCountChange", SetHeroHealthCount);
        Messenger.AddListener<string, int>("OnNewHero", SetNewHero);
    }

    void Start()
    {
        _newLowScoreMessage.gameObject.SetActive(false);
    }

    void Update () {
        // Both effect colours start as default (transparent black) with elapsed at 0, so at
        // startup the bars fade in from transparent over 0.5 s. Color.Lerp clamps the ratio, so
        // once elapsed passes 0.5 the start colour holds.
        _mothershipHealthBar.color = Color.Lerp(mothershipHealthEffectColor, mothershipHealthStartColor, mothershipColorRevertElapsed / damageFlashDuration);
        _heroHealthBar.color = Color.Lerp(heroHealthEffectColor, heroHealthStartColor, heroColorRevertElapsed / damageFlashDuration);
        
        mothershipColorRevertElapsed += Time.deltaTime;
        heroColorRevertElapsed += Time.deltaTime;

    }
    
    public void SetNewHero(string name, int heroesLeft)
    {
        _heroNameLabel.text = name;
        _heroLivesLabel.text = "x" + heroesLeft.ToString();
    }

    public void SetHeroHealthCount(float val, float maxHealth, bool setup)
    {
        // Only a drop flashes the bar white; a gain changes the width without a flash.
        if (val < heroLastHealth)
        {
            _heroHealthBar.color = Color.white;
            heroHealthEffectColor = Color.white;
            heroColorRevertElapsed = 0;
        }

        heroLastHealth = val;
        if (val <= 0)
        {
            _heroHealthBar.enabled = false;
        }
        else
        {
            // The width is val times twice the atlas sprite's width, floored: val 0.5 with a
            // 40-pixel sprite gives 40.
            _heroHealthBar.width = Mathf.FloorToInt(val * _heroHealthBar.atlas.GetSprite(_heroHealthBar.spriteName).width * 2);
            _heroHealthBar.enabled = true;
        }

        if (setup)
        {
            // On setup the background takes the bar's current width, so later drops show against
            // that length.
            _heroHealthBarBg.width = _heroHealthBar.width;
        }
        _heroHealthBar.UpdateAnchors();
        _heroHealthBarBg.UpdateAnchors();
    }

    public void SetMothershipHealth(float currentHealth, float maxHealth)
    {
        // A rise flashes blue and a fall flashes white. Because the last value starts at 0, the
        // first positive reading flashes blue.
        if (currentHealth > mothershipLastHealth)
        {
            _mothershipHealthBar.color = Color.blue;
            mothershipHealthEffectColor = Color.blue;
            mothershipColorRevertElapsed = 0;

        }
        else if (currentHealth < mothershipLastHealth)
        {
            _mothershipHealthBar.color = Color.white;
            mothershipHealthEffectColor = Color.white;
            mothershipColorRevertElapsed = 0;
            

        }

        mothershipLastHealth = currentHealth;
        // currentHealth scales the width recorded in Awake: 0.75 with a 200-pixel start width
        // gives 150.
        _mothershipHealthBar.width = Mathf.FloorToInt(currentHealth * (mothershipHealthStartWidth));
    }

    public void UpdateSprite(string type)
    {
        _heroLifeSprite.spriteName = "symbol-" + type.ToLower();
    }

    public void AddToScore(float points)
    {
        score += points;
        // Pads to eight digits and rounds away the fraction: 1234.6 shows as 00001235.
        _heroScoreLabel.text = score.ToString("00000000");
    }

    public void ShowNewLowScoreMessage()
    {
        _newLowScoreMessage.gameObject.SetActive(true);
        _newLowScoreMessage.text = "New Low Score:\n" + score.ToString("00000000");
    }

    public void ClearPortraitTexture()
    {
        _heroPortrait.width = 0;
        _heroPortrait.gameObject.SetActive(true);
        _heroPortrait.spriteName = null;
    }

    public void SetPortraitTexture(string spriteName)
    {
        // An unknown sprite name collapses the portrait to width 0 instead of hiding it; a known
        // one shows at 96 pixels.
        if (_heroPortrait.atlas.GetSprite(spriteName) == null)
        {
            _heroPortrait.gameObject.SetActive(true);
            _heroPortrait.spriteName = string.Empty;
            _heroPortrait.width = 0;
        }
        else
        {
            _heroPortrait.gameObject.SetActive(true);
            _heroPortrait.spriteName = spriteName;
            _heroPortrait.width = 96;
        }
    }

    public void SetPortraitTexture(Texture2D texture)
    {
        // Without a texture the portrait is hidden and the name and health slide to the left edge.
        // With one, they are offset by half the renderer's bounds width, so bounds 100 wide put
        // the name at 55 and the health at 50.
        if (texture == null)
        {
            _heroPortrait.gameObject.SetActive(false);
            Vector3 namePosition = _heroNameLabel.transform.localPosition;
            Vector3 heroHealthPosition = _heroHealthContainer.transform.localPosition;
            namePosition.x = 2;
            heroHealthPosition.x = 0;
            _heroNameLabel.transform.localPosition = namePosition;
            _heroHealthContainer.transform.localPosition = heroHealthPosition;
        }
        else
        {
            _heroPortrait.gameObject.SetActive(true);
            _heroPortrait.material.mainTexture = texture;
            Vector3 namePosition = _heroNameLabel.transform.localPosition;
            Vector3 heroHealthPosition = _heroHealthContainer.transform.localPosition;
            namePosition.x = 5 + _heroPortrait.GetComponent<Renderer>().bounds.size.x * 0.5f;
            heroHealthPosition.x = _heroPortrait.GetComponent<Renderer>().bounds.size.x * 0.5f;
            _heroNameLabel.transform.localPosition = namePosition;
            _heroHealthContainer.transform.localPosition = heroHealthPosition;
        }
    }
    

    IEnumerator ShowScrapStatus(float duration)
    {
        float t = 0;
        counterIsOut = true;
        Vector3 start = scrapCounterContainer.transform.position;
        // end sits twice the background height below start, so a background 30 high moves the
        // counter 60 units.
        Vector3 end = start.SetPositionY(start.GetPositionY() - scrapCounterBackground.height * 2);
        // The loop runs until t exceeds 1; Vector3.Lerp clamps t, so the last frame lands exactly
        // on end.
        while (t <= 1)
        {
            t += Time.deltaTime / duration;
            scrapCounterContainer.transform.position = Vector3.Lerp(start, end, t);
            yield return null;
        }

        // WaitForSeconds follows scaled time, so the hold lasts 4 s of game time.
        yield return new WaitForSeconds(4.0f);

        t = 0;
        while (t <= 1)
        {
            t += Time.deltaTime / duration;
            scrapCounterContainer.transform.position = Vector3.Lerp(end, start, t);
            yield return null;
        }
        counterIsOut = false;

        
        
    }

    private void OnCollectScrap(float amount)
    {
        // counterIsOut stops an overlapping pickup from starting a second slide, while the label
        // still shows the latest amount.
        if (!counterIsOut)
        {
            StartCoroutine(ShowScrapStatus(0.5f));
        }

        scrapCounterLabel.text = amount.ToString();
    }

    /// <summary>
    /// Removes the same four handlers Awake added, so the Messenger keeps no references to a
    /// destroyed HUD.
    /// </summary>
    void OnDestroy()
    {
        Messenger.RemoveListener<float, float>("OnMothershipHealthChange", SetMothershipHealth);
        Messenger.RemoveListener<float, float,bool>("OnHeroHealthCountChange", SetHeroHealthCount);
        Messenger.RemoveListener<float>("onScrapMetalUpdate", OnCollectScrap);
        Messenger.RemoveListener<string, int>("OnNewHero", SetNewHero);
    }

}
