/*
 * Runs the pause and outcome menu: Awake restores the saved volumes, finds scene objects by name
 * and hides every child object. One shared OnClick dispatches on the touched object's name: it
 * goes to the main menu or retries after a curtain fade, or it toggles pause. Win and Lose
 * messages reopen the panel with the outcome text. Pausing stores Time.timeScale and sets it to 0,
 * and unpausing restores the stored value.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class InGameMenu : MonoBehaviour
{
    private bool paused = false;
    private CurtainHelper _curtainHelper;

    public GameObject musicVolumeGO;
    public GameObject soundVolumeGO;

    private UISprite _mainMenuBackground;
    private UILabel _deathScreen;
    private UIButton _deathButton;
    private UIButton _mainMenuButton;

    void Awake()
    {
        // Volumes never saved start full.
        float musicVol = PlayerPrefs.GetFloat("music_volume", 1f);
        float sfxVol = PlayerPrefs.GetFloat("sfx_volume", 1f);

        musicVolumeGO.GetComponent<UISlider>().value = musicVol;
        soundVolumeGO.GetComponent<UISlider>().value = sfxVol;

        MasterAudio.PlaylistMasterVolume = musicVol;
        MasterAudio.MasterVolumeLevel = sfxVol;

        _curtainHelper = GameObject.Find("UI Root").GetComponentInChildren<CurtainHelper>();

        _deathScreen = GameObject.Find("OutcomeLabel").GetComponent<UILabel>();
        _deathButton = GameObject.Find("RetryButton").GetComponent<UIButton>();

        _mainMenuBackground = GameObject.Find("MenuBackground").GetComponent<UISprite>();
        
        _mainMenuButton = GameObject.Find("Menu").GetComponent<UIButton>();
        EnablePanel(false);
    }

    public void OnClick()
    {
        GameObject obj = UICamera.currentTouch.current;
        
        if (obj.name == "Menu")
        {
            // Both transitions fade the curtain from clear to black over 0.5 s and act only in the
            // callback.
            _curtainHelper.AnimateCurtain(false, Color.clear, Color.black, 0.5f, LoadMainMenu);
        }
        else if (obj.name == "RetryButton")
        {
            _curtainHelper.AnimateCurtain(false, Color.clear, Color.black, 0.5f, Retry);
        }
        else if (obj.name == "MenuButton" && !GameState.Instance.DidWin() && !GameState.Instance.DidLose())
        {
            // Pausing is refused once the game is won or lost. paused changes only here, so a call
            // to PauseMenu from elsewhere does not update it.
            if (!paused)
            {
                PauseMenu(true);
                paused = true;
            }
            else
            {
                PauseMenu(false);
                paused = false;
            }
        }
    }

    public void OnValueChange()
    {
        // Each slider change takes effect at once and is saved under the same keys Awake reads
        // back.
        UIProgressBar obj = UIProgressBar.current;
        if (obj.name == "MusicVolume")
        {
            MasterAudio.PlaylistMasterVolume = obj.value;
            PlayerPrefs.SetFloat("music_volume", obj.value);
        }
        else if (obj.name == "SfxVolume")
        {
            MasterAudio.MasterVolumeLevel = obj.value;
            PlayerPrefs.SetFloat("sfx_volume", obj.value);
        }
    }

    public void PauseMenu(bool open)
    {
        GameState.Instance.SetPaused(open);
        EnablePanel(open);
        if (open)
        {
            // Stored before zeroing so that unpausing restores whatever scale was active, not a
            // fixed 1.
            pausedTimeScale = Time.timeScale;
            Time.timeScale = 0;
            _deathScreen.text = "Paused";
            _deathButton.GetComponentInChildren<UILabel>().text = "Restart";
            StartCoroutine("FadeInMenuBackground", 0.2f);
        }
        else
        {
            Time.timeScale = pausedTimeScale;
            StopCoroutine("FadeInMenuBackground");
        }
    }

    public void OnWin()
    {
        musicVolumeGO.SetActive(false);
        soundVolumeGO.SetActive(false);
        EnablePanel(true);
        _deathScreen.gameObject.SetActive(true);
        _deathButton.gameObject.SetActive(true);
        _mainMenuButton.gameObject.SetActive(true);
        _deathScreen.text = "You Win";
        _deathButton.GetComponentInChildren<UILabel>().text = "Play Again";
    }

    /// <summary>
    /// Unlike OnWin, this leaves the retry button's label as it was, so after a pause it still
    /// reads "Restart".
    /// </summary>
    public void OnLose()
    {
        
        musicVolumeGO.SetActive(false);
        soundVolumeGO.SetActive(false);
        EnablePanel(true);
        _deathScreen.gameObject.SetActive(true);
        _deathButton.gameObject.SetActive(true);
        _mainMenuButton.gameObject.SetActive(true);
        _deathScreen.text = "You Lose";
    }

    private void EnablePanel(bool enable)
    {
        NGUITools.SetActiveChildren(gameObject, enable);
    }

    private void LoadMainMenu()
    {
        // Resets the scale first, because a pause may have left it at 0 and that value would carry
        // into the next scene.
        Time.timeScale = 1;
        Application.LoadLevel(Singleton<LevelManager>.Instance.MainMenuLevelName());
    }

    private void Retry()
    {
        Messenger.Broadcast("OnBattleRetry");
    }

    /// <summary>
    /// Subscriptions follow enablement, so a disabled menu ignores outcome messages.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener("OnWin", OnWin);
        Messenger.AddListener("OnLose", OnLose);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnWin", OnWin);
        Messenger.RemoveListener("OnLose", OnLose);
    }

    IEnumerator FadeInMenuBackground(float duration)
    {
        float elapsed = 0;
        Color currentColor = _mainMenuBackground.color;
        currentColor.a = 0;
        _mainMenuBackground.color = currentColor;
        while (elapsed < duration)
        {
            Color c = _mainMenuBackground.color;
            c.a = Mathf.Lerp(0, 0.7f, elapsed / duration);
            _mainMenuBackground.color = c;
            
            // Advances by TimeKeeper's AnimationTime instead of Time.deltaTime, which is 0 while
            // the pause holds timeScale at 0; alpha climbs toward 0.7.
            elapsed += TimeKeeper.Instance().AnimationTime();
            yield return null;
        }
    }

    /// <summary>
    /// Defaults to 1, so an unpause before any pause restores normal speed.
    /// </summary>
    private float pausedTimeScale = 1;
}
