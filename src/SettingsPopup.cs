/*
 * Drives the settings popup used in menus and in gameplay. Init wires the sliders, toggles and
 * buttons once and restores saved volume and fullscreen values from PlayerPrefs. Open and Close
 * move the popup above the button blocker, register or remove it as an open popup, and call
 * M.LM.PauseGame. Open goes through two stages tracked by isHalfOpen and isOpen, and shows only
 * the buttons that fit the current content type. Volume, fullscreen and difficulty changes apply
 * immediately, while player progress is saved on Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : Popup
{
    private bool isHalfOpen = false;
    public bool IsHalfOpen
    {
        get 
        {
            return isHalfOpen;
        }
    }
    public Slider musicSlider;
    public Slider soundSlider;
    public Toggle fullscreenToggle;
    public Toggle showHintToggle;
    ToggleGroup difficultyGroup;
    public Toggle[] difficultyToggles;
    public Button continueButton;
    public Button mapButton;
    public Button mainMenuButton;
    public Button restartButton;
    public Button howToPlayButton;
    public Button settingsButton;
    public Button supportButton;
    public Button creditsButton;
    public Button restoreButton;
    public Button moreStoriesButton;
    public Button facebookButton;
    public Button quitButton;
    [SerializeField]
    private Text _versionLabel;
    [SerializeField]
    private GameObject _settingsContent;
    [SerializeField]
    private HowToPlayPanel _howToPlayPanel;

    Transform _originalParent;
    public override void Init()
    {
        base.Init();
        isHalfOpen = false;
        // Remembered so Close can move the popup back after Open reparents it.
        _originalParent = transform.parent;
        musicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
        soundSlider.onValueChanged.AddListener(OnSoundSliderChanged);
        _howToPlayPanel.Init();
        _versionLabel.text = M.CFG.mainConfig.VersionString;
        fullscreenToggle.gameObject.SetActive(true);
        fullscreenToggle.onValueChanged.AddListener(OnFullScreenChanged);
        // In debug mode the toggle mirrors the current screen state; otherwise it uses the stored
        // preference, which defaults to fullscreen. The listener is already attached, so a change
        // of isOn here also runs OnFullScreenChanged.
        if (C.IF_DEBUG_MODE)
        {
            fullscreenToggle.isOn = Screen.fullScreen;
        }
        else
        {
            fullscreenToggle.isOn = PlayerPrefs.GetInt("FULLSCREEN_KEY", 1) == 1;
        }
        showHintToggle.onValueChanged.AddListener(onShowHintsChanged);

        difficultyGroup = this.gameObject.AddComponent<ToggleGroup>();

        for (int i = 0; i < difficultyToggles.Length; i++)
        {
            Toggle t = difficultyToggles[i];
            // A per-iteration copy, so each lambda reports its own index; capturing i directly
            // would give every toggle the final loop value.
            int diff = i;
            t.onValueChanged.AddListener((bool value) => { onChangeDifficulty(diff, value); });
            t.group = difficultyGroup;
        }
        // Starts with no difficulty selected; Open turns on the current one.
        difficultyGroup.SetAllTogglesOff();

        mapButton.onClick.AddListener(() =>
        {
            M.UI.confirmationPopup.Open(() =>
            {
                // Back to map
                M.MM.PlayContent(MainManager.ContentType.MapMenu, (MainManager.ContentType)M.MM.ContentTypeIndex, true);
            }
            , null, M.LANG["escape_gameplay_title"], M.LANG["escape_gameplay_message"], M.LANG["ui_yes"], M.LANG["ui_no"]);
        });

        mainMenuButton.onClick.AddListener(() =>
        {
            M.MM.PlayContent(MainManager.ContentType.MainMenu, (MainManager.ContentType)M.MM.ContentTypeIndex, true);
        });

        restartButton.onClick.AddListener(() =>
        {
            M.UI.confirmationPopup.Open(
                    () =>
                    {
                        M.LM.Restart();
                    }, null, M.LANG["ui_restart"], M.LANG["ui_try_again"], M.LANG["ui_yes"], M.LANG["ui_no"]);

        });

        howToPlayButton.onClick.AddListener(() =>
        {
            _howToPlayPanel.gameObject.SetActive(true);
            _settingsContent.gameObject.SetActive(false);
            Open();
            M.EM.OnHowToPlayClicked();
        });

        settingsButton.onClick.AddListener(() =>
        {
            _howToPlayPanel.gameObject.SetActive(false);
            _settingsContent.gameObject.SetActive(true);
            Open();
        });

        supportButton.onClick.AddListener(() =>
        {
            M.CFG.publishingManager.OpenSupport();
        });

        // The credits, more stories and restore buttons start hidden; Open sets credits and
        // restore visibility again each time.
        creditsButton.gameObject.SetActive(false);
        creditsButton.onClick.AddListener(() =>
        {
            M.MM.PlayContent(MainManager.ContentType.CutsceneCredits, M.MM.GetContentType, true);
        });

        moreStoriesButton.gameObject.SetActive(false);
        restoreButton.gameObject.SetActive(false);
        restoreButton.onClick.AddListener(() =>
        {
            M.CFG.publishingManager.RestorePurchases();
        });

        facebookButton.gameObject.SetActive(M.CFG.publishingManager.ShowFacebookButton);
        facebookButton.onClick.AddListener(() =>
            {
                M.CFG.publishingManager.OpenFacebook();
            });

        quitButton.onClick.AddListener(() =>
        {
            Close();
            M.UI.confirmationPopup.Open(() =>
            {
                Application.Quit();
            }, null, M.LANG["escape_main_title"], M.LANG["escape_main_message"], M.LANG["ui_yes"], M.LANG["ui_no"]);
        });

        // Set last, after the listeners exist, so restoring saved volumes also pushes them to the
        // audio manager whenever the slider value changes.
        musicSlider.value = PlayerPrefs.GetFloat("MUSIC_VOLUME_KEY", C.DEFAULT_MUSIC_VOLUME);
        soundSlider.value = PlayerPrefs.GetFloat("SOUND_VOLUME_KEY", C.DEFAULT_SOUND_VOLUME);
    }
    public override void Open()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }



        // Difficulty must be 0 to 2; any other value is logged, reset to 1 and stored back.
        int currentDifficulty = M.PP.GetCurrentDifficulty();
        if (currentDifficulty > 2 || currentDifficulty < 0)
        {
            M.DM.Log("Difficulty is " + currentDifficulty + ". This shouldn't happen!");
            currentDifficulty = 1;
            M.PP.SetCurrentDifficulty(currentDifficulty);
        }
        for (int i = 0; i < difficultyToggles.Length; i++)
        {
            // Toggle indices match difficulty values. Changing isOn fires onChangeDifficulty,
            // which stores only the toggle turned on.
            difficultyToggles[i].isOn = (i == currentDifficulty);
        }

        // Two-stage open. From closed, the first call sets isHalfOpen and leaves isOpen false. A
        // second call while half-open sets isOpen as well, and later calls skip this block. The
        // hint toggle, objectives, briefing and InState trigger are only touched on these
        // transitions.
        if (!isHalfOpen || !isOpen)
        {
            showHintToggle.isOn = M.PP.GetCurrentShowHints();
            isOpen = isHalfOpen;
            isHalfOpen = true;
            if (M.UI.gamePlayMenu.objectives.gameObject.activeInHierarchy
                && M.GM.currentSideObjective != null
                && !M.GM.currentSideObjective.IsComplete)
            {
                M.UI.gamePlayMenu.objectives.Open(false);
            }
            if (M.UI.gamePlayMenu.ingameBriefing.gameObject.activeInHierarchy)
            {
                M.UI.gamePlayMenu.ingameBriefing.Open(false);
            }
            gameObject.SetActive(true);
            if (animator != null)
            {
                animator.SetTrigger("InState");
            }
        }
        // Unlike the block above, reparenting, the blocker, registration and pausing run on every
        // call; Close undoes the reparent through _originalParent.
        transform.SetParent(M.UI.buttonsAboveButtonBlockerParent.parent);
        M.UI.buttonBlocker.Show();
        M.UI.RegisterOpenPopup(this);
        M.LM.PauseGame(false);
        _versionLabel.gameObject.SetActive(true);
        // The content type picks the buttons: continue, map and restart appear only in gameplay,
        // main menu only on the map, and quit only in the main menu. Credits and support appear
        // only outside gameplay, and support also depends on the publishing manager.
        creditsButton.gameObject.SetActive(M.MM.GetContentType != MainManager.ContentType.GamePlay);
        continueButton.gameObject.SetActive(M.MM.GetContentType == MainManager.ContentType.GamePlay);
        mainMenuButton.gameObject.SetActive(M.MM.GetContentType == MainManager.ContentType.MapMenu);
        mapButton.gameObject.SetActive(M.MM.GetContentType == MainManager.ContentType.GamePlay);
        quitButton.gameObject.SetActive(M.MM.GetContentType == MainManager.ContentType.MainMenu);
        restartButton.gameObject.SetActive(M.MM.GetContentType == MainManager.ContentType.GamePlay);
        supportButton.gameObject.SetActive(M.MM.GetContentType != MainManager.ContentType.GamePlay && M.CFG.publishingManager.ShowSupportButton);
        restoreButton.gameObject.SetActive(M.CFG.publishingManager.ShowRestoreButton);
    }
    public override void Close()
    {
        // Only an open or half-open popup saves progress, clears both flags and plays the out
        // animation. Hiding the label, reparenting, the blocker, pausing and removal from
        // openPopups run regardless.
        if (isOpen || isHalfOpen)
        {
            M.PP.Save(false);
            isOpen = false;
            isHalfOpen = false;
            if (M.UI.gamePlayMenu.objectives.gameObject.activeInHierarchy)
            {
                M.UI.gamePlayMenu.objectives.Close();
            }
            if (M.UI.gamePlayMenu.ingameBriefing.gameObject.activeInHierarchy)
            {
                M.UI.gamePlayMenu.ingameBriefing.Close();
            }
            if (animator != null)
            {
                animator.SetTrigger("OutState");
            }
        }
        _versionLabel.gameObject.SetActive(false);
        transform.SetParent(_originalParent);
        M.UI.buttonBlocker.Hide();
        M.LM.PauseGame(true);
        M.UI.openPopups.Remove(this);
    }

    public void OnMusicSliderChanged(float value)
    {
        M.AM.SetMusicVolume(value);
        PlayerPrefs.SetFloat("MUSIC_VOLUME_KEY", value);
    }

    public void OnSoundSliderChanged(float value)
    {
        M.AM.SetSoundVolume(value);
        PlayerPrefs.SetFloat("SOUND_VOLUME_KEY", value);
    }

    public void onQuitTouchEnd()
    {
        M.PP.Save(false);
        Application.Quit();
    }
    public void OnFullScreenChanged(bool value)
    {
        Screen.fullScreen = value;
        if (!value)
        {
            // Windowed mode uses 80% of the original resolution, so 1920x1080 becomes 1536x864;
            // fullscreen restores the full size.
            Screen.SetResolution((int)(M.MM.OriginalResolution.width * 0.8f), (int)(M.MM.OriginalResolution.height * 0.8f), value);
        }
        else
        {
            Screen.SetResolution(M.MM.OriginalResolution.width, M.MM.OriginalResolution.height, value);
        }
        PlayerPrefs.SetInt("FULLSCREEN_KEY", value ? 1 : 0);
    }
    public void onShowHintsChanged(bool value)
    {
        M.HM.ToggleHints(value);
    }
    public void onChangeDifficulty(int diff, bool value)
    {
        // A grouped toggle reports both being turned on and off; only the one turned on stores its
        // index.
        if (value)
        {
            M.PP.SetCurrentDifficulty(diff);
        }
    }

    public override void OnClose()
    {
        // Deactivates only when neither flag is set, so a call after Open has run again leaves the
        // popup active.
        if (isOpen == false && isHalfOpen == false)
        {
            this.gameObject.SetActive(false);
        }
    }
}
