/*
 * Drives the in-game menu: a main panel, an options panel and one shared sub-panel that hosts
 * instructions, languages, about or reset content, sliding panels 1440 units sideways with
 * DOTween. subState records which screen is open so Escape in Update can close the right one, and
 * closing a screen schedules resetSubstateAfterDelay to step back one level once the slide ends.
 * Option actions write PlayerController.Data, switch audio through GameController, reapply
 * localized labels through LanguageManager, then save. The background object is shown on enable
 * and moved off-screen on disable unless the exit dialog is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SmartLocalization;

public class MenuController : MonoBehaviour
{

    public GameObject mainMenu, optionsMenu, subMenu, Instructions, Languages, ResetGame, about, background;

    /// <summary>
    /// Indexed by language id, so the list order must match the ids handled in OnChangeLanguage.
    /// </summary>
    public List<AnimationScriptItem> langButtonsList;

    public GameObject musicButton, soundsButton;
    private AnimationScriptItem animMusic, animSounds;

    public ScrollRect instructionsScroll;

    public int subState;
    /// <summary>
    /// 0 is the main menu; single-digit states open from the main panel, while the 20s open from
    /// options and fall back to OPTIONS when closed.
    /// </summary>
    const int INSTRUCTIONS = 1, OPTIONS = 2, LANGUAGES = 21, ABOUT = 22, RESET = 23;

    /// <summary>
    /// Slide durations in seconds; the incoming panel also waits 0.1 s before moving.
    /// </summary>
    float SHOW_TIME = 0.2f, HIDE_TIME = 0.15f;

    void Awake()
    {
        // Awake runs before the first OnEnable, so an initially active menu turns the background
        // straight back on there.
        background.SetActive(false);
    }
    void Start()
    {
        animMusic = musicButton.GetComponent<AnimationScriptItem>();
        animSounds = soundsButton.GetComponent<AnimationScriptItem>();

        subState = 0;

        // Button labels and the language highlight are applied 0.3 s after Start, not immediately.
        StartCoroutine("lateInitAudioTexts");
    }

    void OnEnable()
    {
        background.SetActive(true);

        // A zero duration makes the move take effect at once, snapping the background to the
        // origin.
        background.transform.DOLocalMove(new Vector3(0, 0, 0), 0).SetEase(Ease.Linear);
    }

    void OnDisable()
    {
        // While the exit dialog flag set in OnExitClicked is up, the background stays in place and
        // active.
        if(!GameController.Game.exitGameDialogVisible){
            // Zero-duration move to y 1920 parks the background above the view before OnComplete
            // deactivates it.
            background.transform.DOLocalMove(new Vector3(0, 1920, 0), 0).SetEase(Ease.Linear).OnComplete(delegate
        {
            background.SetActive(false);
        });    
        }
    }

    IEnumerator lateInitAudioTexts()
    {
        yield return new WaitForSeconds(0.3f);
        initAudioButtonTexts();
        changeActiveLangSprite();
    }

    #region MAIN MENU ACTIONS

    public void OnResumeClicked()
    {
        GetComponent<AnimationSubscreen>().HidePaylines(false);
    }

    public void OnExitClicked()
    {
        GameController.Game.exitGameDialogVisible = true;
        GetComponent<AnimationSubscreen>().HidePaylines(true);
        GameController.Game.exitGameWindow.SetActive(true);
    }
    #endregion

    #region RESET MENU ACTIONS

    public void resetClicked(bool yes)
    {
        if (yes)
        {
            // Confirming resets player data, closes both panels and sets subState to 0 directly,
            // without the delayed fallback.
            PlayerController.Player.resetPlayerData(true);
            hideReset();
            hideOptions();
            GetComponent<AnimationSubscreen>().HidePaylines(false);

            subState = 0;
        }
        else
        {
            hideReset();
            // Declining closes only the reset screen; the delayed reset captures RESET and falls
            // back to OPTIONS.
            StartCoroutine("resetSubstateAfterDelay");
        }
    }
    #endregion

    #region OPTIONS MENU ACTIONS

    public void OnOptionsBackClicked()
    {
        hideOptions();
        StartCoroutine("resetSubstateAfterDelay");
    }

    public void OnInstructionClicked()
    {
        showInstructions();
    }

    public void OnOptionsClicked()
    {
        showOptions();
    }

    public void OnLanguagesClicked()
    {
        showLanguages();
    }

    public void OnChangeLanguage(int id)
    {
        // The stored id also drives the button highlight, so it must be an index into
        // langButtonsList.
        PlayerController.Data.lang = id;
        // Ids outside 0 to 5 are still stored but leave the active language unchanged.
        switch (id)
        {
            case 0:
                LanguageManager.Instance.ChangeLanguage("en");
                break;
            case 1:
                LanguageManager.Instance.ChangeLanguage("de");
                break;
            case 2:
                LanguageManager.Instance.ChangeLanguage("es");
                break;
            case 3:
                LanguageManager.Instance.ChangeLanguage("fr");
                break;
            case 4:
                LanguageManager.Instance.ChangeLanguage("it");
                break;
            case 5:
                LanguageManager.Instance.ChangeLanguage("pt-BR");
                break;
        }

        // After the language switch, highlight, audio labels and coin texts are redrawn so they
        // pick up the new strings, then data is saved.
        changeActiveLangSprite();
        initAudioButtonTexts();
        TextController.Texts.reloadCoinsValues();

        PlayerController.Save();

        hideLanguages();
    }

    void changeActiveLangSprite()
    {
        // Example: with lang 2 and six buttons, only the third button is fully opaque and the rest
        // drop to 0.6 alpha.
        for (int i = 0; i < langButtonsList.Count; i++)
        {
            if (PlayerController.Data.lang == i)
            {
                langButtonsList[i].image.color = new Color(1, 1, 1, 1);
            }
            else
            {
                langButtonsList[i].image.color = new Color(1, 1, 1, 0.6f);

            }
        }
    }

    public void OnMusicClicked()
    {
        // Branches on the stored flag; this method does not write it, so Save persists whatever
        // the GameController calls leave in it.
        if (PlayerController.Data.music)
        {
            GameController.Game.stopMusic();
            setMusicOffState();
        }
        else
        {
            GameController.Game.startMusic();
            setMusicOnState();
        }

        PlayerController.Save();
    }

    public void OnSoundsClicked()
    {
        if (PlayerController.Data.sounds)
        {
            setSoundsOffState();
            GameController.Game.stopSounds();
        }
        else
        {
            setSoundsOnState();
            GameController.Game.startSounds();
        }

        PlayerController.Save();
    }


    /// <summary>
    /// Syncs both buttons with stored flags; the sound setters also call PlayerController to enable
    /// or disable sounds, while the music setters change only the button.
    /// </summary>
    void initAudioButtonTexts()
    {
        if (PlayerController.Data.music)
        {
            setMusicOnState();
        }
        else
        {
            setMusicOffState();
        }

        if (PlayerController.Data.sounds)
        {
            setSoundsOnState();
        }
        else
        {
            setSoundsOffState();
        }
    }

    void setMusicOffState()
    {
        animMusic.setOffState();
        // Label joins two localized keys with a space, such as the music word and the off word.
        musicButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("music") + " " + LanguageManager.Instance.GetTextValue("off");
        refreshFont(musicButton.GetComponentInChildren<Text>());
    }
    void setMusicOnState()
    {
        animMusic.setOnState();
        musicButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("music") + " " + LanguageManager.Instance.GetTextValue("on");
        refreshFont(musicButton.GetComponentInChildren<Text>());
    }
    void setSoundsOffState()
    {
        animSounds.setOffState();
        soundsButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("sounds") + " " + LanguageManager.Instance.GetTextValue("off");
        PlayerController.Player.disableSounds();
        refreshFont(soundsButton.GetComponentInChildren<Text>());
    }
    void setSoundsOnState()
    {
        animSounds.setOnState();
        soundsButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("sounds") + " " + LanguageManager.Instance.GetTextValue("on");
        PlayerController.Player.enableSounds();
        refreshFont(soundsButton.GetComponentInChildren<Text>());
    }

    public static void refreshFont(Text textObject)
    {
    }

    public void OnResetClicked()
    {
        showReset();
    }

    public void OnAboutClicked()
    {
        showAbout();
    }
    #endregion


    #region INSTRUCTIONS MENU ACTION

    void showInstructions()
    {
        // Scrolls the instructions back to the top, since 1 is the top for a vertical normalized
        // position.
        instructionsScroll.verticalNormalizedPosition = 1;

        subState = INSTRUCTIONS;
        subMenu.SetActive(true);
        // The main panel slides out left while the sub-panel enters from the right after 0.1 s
        // with an overshoot ease.
        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        // The shared sub-panel is resized per screen, all 953 wide: 1506 tall for instructions,
        // 1071 for languages, 480 for reset and 1110 for about.
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 1506), 0.1f);
        Instructions.SetActive(true);
    }

    public void hideInstructions()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440, HIDE_TIME).SetEase(Ease.Linear);

        // Deactivation waits for OnComplete, so content stays visible until the main panel is
        // back, about 0.25 s.
        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(delegate
        {
            subMenu.SetActive(false);
            Instructions.SetActive(false);
        });

        StartCoroutine("resetSubstateAfterDelay");
    }

    #endregion

    #region OPTIONS MENU ACTIONS

    void showOptions()
    {
        subState = OPTIONS;
        optionsMenu.SetActive(true);
        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440, SHOW_TIME).SetEase(Ease.Linear);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    void hideOptions()
    {
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(1440, HIDE_TIME).SetEase(Ease.Linear);

        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(delegate
        {
            optionsMenu.SetActive(false);
        });
    }

    void showLanguages()
    {
        subState = LANGUAGES;
        subMenu.SetActive(true);
        // Screens opened from options push the options panel out instead, since the main panel is
        // already at -1440.
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 1071), 0.1f);
        Log.l(" " + subMenu.GetComponent<RectTransform>().sizeDelta);
        Languages.SetActive(true);
        // Highlight is refreshed on every open so it reflects the stored language.
        changeActiveLangSprite();
    }

    public void hideLanguages()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440, HIDE_TIME).SetEase(Ease.Linear);

        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(delegate
        {
            Languages.SetActive(false);
            subMenu.SetActive(false);
        });

        StartCoroutine("resetSubstateAfterDelay");
    }

    public void showReset()
    {
        subState = RESET;
        subMenu.SetActive(true);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 480), 0.1f);
        ResetGame.SetActive(true);
    }

    void hideReset()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440, HIDE_TIME).SetEase(Ease.Linear);

        // Unlike the other sub-screen hide methods, this one schedules no substate reset; its
        // callers do.
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(delegate
        {
            ResetGame.SetActive(false);
            subMenu.SetActive(false);
        });
    }

    void showAbout()
    {
        subState = ABOUT;
        subMenu.SetActive(true);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 1110), 0.1f);
        about.SetActive(true);
    }

    public void hideAbout()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440, HIDE_TIME).SetEase(Ease.Linear);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(delegate
        {
            about.SetActive(false);
            subMenu.SetActive(false);
        });

        StartCoroutine("resetSubstateAfterDelay");
    }
    #endregion

    public void Update()
    {
        // Escape acts on key release and only while GameController reports the MENU state.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            switch (GameController.currentState)
            {
                case GameState.MENU:
                    switch (subState)
                    {
                        // At the top level Escape closes the whole menu, as Resume does.
                        case 0:
                            GetComponent<AnimationSubscreen>().HidePaylines(false);
                            break;
                        case INSTRUCTIONS:
                            hideInstructions();
                            break;
                        case LANGUAGES:
                            hideLanguages();
                            break;
                        // hideOptions and hideReset do not schedule the fallback themselves, so
                        // these cases add it; the other hide methods already do.
                        case OPTIONS:
                            hideOptions();
                            StartCoroutine("resetSubstateAfterDelay");
                            break;
                        case RESET:
                            hideReset();
                            StartCoroutine("resetSubstateAfterDelay");
                            break;
                        case ABOUT:
                            hideAbout();
                            break;
                    }
                    break;
            }
        }
    }
    IEnumerator resetSubstateAfterDelay()
    {
        // The 0.5s delay outlasts the hide tween (0.15s plus 0.1s), so a quick second Escape still
        // sees the old state and starts a second reset, which falls back from the same state.
        int hiddenState = subState;
        yield return new WaitForSeconds(0.5f);
        // Example: RESET, 23, falls back to OPTIONS, 2, while OPTIONS or INSTRUCTIONS fall back to
        // 0.
        if (hiddenState == LANGUAGES || hiddenState == ABOUT || hiddenState == RESET)
        {
            subState = OPTIONS;
        }
        else
        {
            subState = 0;
        }
    }
}
