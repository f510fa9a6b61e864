/*
 * Central UI hub that holds references to the menus, popups, canvases and camera manager. It
 * switches the visible menu and background when content changes and runs the full-screen black
 * curtain fade. Awake builds the popup arrays and hides all menus. Init then initialises the
 * camera manager and every popup, so it must run after Awake. Skin lookups for sprites, colours
 * and text or button styles go to the SkinableManager on the same object. Losing focus or pausing
 * the application during gameplay opens the settings popup as a pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SkinableManager))]
public class UIManager : MonoBehaviour
{
    #region VARIABLES
    [HideInInspector]
    public List<Popup> openPopups = new List<Popup>();
    /// <summary>
    /// A popup to reopen the next time content of type preservedPopupContent is shown.
    /// ShowBackground uses it up.
    /// </summary>
    public Popup preservedPopup;
    public MainManager.ContentType preservedPopupContent = MainManager.ContentType.MainMenu;
    private bool _hasFocus = true;
    public CameraManager cameraManager;
    System.Action _sceneCameraCallback;
    public bool _useOverdraw;
    public RectTransform gameView;
    /// <summary>
    /// Full-screen black image used for fades. Its alpha is the fade state.
    /// </summary>
    public RawImage curtain;
    /// <summary>
    /// Set by SheetFadeOut. While it is true, plain FadeIn and FadeOut calls are ignored until
    /// SheetFadeIn or UnlockCurtain clears it.
    /// </summary>
    private bool _curtainSheetLock;
    /// <summary>
    /// True only during the FadeIn or FadeOut call made from SheetFadeIn or SheetFadeOut, which
    /// lets that one call pass the lock.
    /// </summary>
    private bool _curtainSheetContext;

    private bool _initialized;

    /// <summary>
    /// Its reference resolution supplies ReferenceWidth and ReferenceHeight.
    /// </summary>
    [SerializeField]
    UnityEngine.UI.CanvasScaler UICanvasScaler;

    // MENUS
    public Menu currentMenu;
    public MainMenu mainMenu;
    public MapMenu mapMenu;
    public LoadingMenu loadingMenu;
    public IngameMenu gamePlayMenu;
    public CollectiblesMenu collectiblesMenu;
    public StoryAchievementsMenu storyAchievementsMenu;
    public PaywallMenu paywallMenu;
    /// <summary>
    /// Backgrounds keyed by content type. AddBackground fills this and Clear empties it.
    /// </summary>
    Dictionary<MainManager.ContentType, MenuBackground> _backgrounds;

    // POPUPS
    public BriefingPopup briefingPopup;
    public SummaryPopup summaryPopup;
    public SettingsPopup settingsPopup;
    public Popup jounalPopup;
    public Popup changeProfilePopup;
    public NewProfilePopup newProfilePopup;
    public ConfirmationPopup confirmationPopup;
    public Popup mapBar;
    public PurchasePopup PurchasePopup;
    public AchievementsPopup achievementsPopup;
    public AchievementsMessagePopup achievementsMessagePopup;
    public EnvironmentPopup enviroPopup;
    public StoryPopup storyPopup500x500;
    public StoryPopup storyPopup1000x750;
    public StoryPopup storyPopup1500x1000;
    public Popup clickToContinuePopup;
    public Popup clickToContinueTutorialPopup;
    public StoryTextPopup storyTextPopup;
    public Popup languagePopup;
    public DownloadManagerPopup downloadPopup;
    public PrivacyPolicyPopup privacyPolicyPopup;
    /// <summary>
    /// Built in Awake. Init initialises these popups and IsAnyPausingPopupOpen checks them.
    /// </summary>
    Popup[] _uiPopups;
    /// <summary>
    /// Story popups of the three sizes, initialised in Init and closed in Clear.
    /// </summary>
    Popup[] _storyPopups;
    Menu[] _menus;

    public BubbleCanvas bubbleCanvas;

    public FlyingCanvas flyingCanvas;

    public ScoreLabelCanvas scoreLabelCanvas;

    public ButtonBlocker buttonBlocker;

    // Popup which appears in the map menu to preview a scene when the operative hoverst over a location or level.
    public ScenePreviewPopup scenePreviewPopup;

    public BubbleCanvas UITutorialBubbleCanvas;

    public bool Initialized
    {
        get { return _initialized; }
    }

    public float ReferenceWidth
    {
        get { return UICanvasScaler.referenceResolution.x; }
    }

    public float ReferenceHeight
    {
        get { return UICanvasScaler.referenceResolution.y; }
    }

    // Skins
    private SkinableManager _skinableManager;
    public SkinableManager SkinableManager
    {
        get { return _skinableManager; }
    }

    // Reference to animation assets
    public List<Sprite> dotSprites
    {
        // Animation frame lists are fetched from the SkinableManager on every access.
        get { return _skinableManager.GetAnimationFrames(Root.AnimationSkinType.dot); }
    }
    public List<Sprite> paymentSprites
    {
        get { return _skinableManager.GetAnimationFrames(Root.AnimationSkinType.cash); }
    }
    public List<Sprite> stockerCounterSprites
    {
        get { return _skinableManager.GetAnimationFrames(Root.AnimationSkinType.stockerCounterStates); }
    }

    // Image variables
    public Sprite exclamationMark
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.IconExclamationMark); }
    }
    // POPUP STARS, CRITTERS AND DIAMONDS PER DIFFICULTY
    public Sprite starSilverSprite
    {
        // Popup stars map silver, gold and rainbow to the easy, normal and hard skin entries.
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupStarEasy); }
    }
    public Sprite starGoldSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupStarNormal); }
    }
    public Sprite starRainbowSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupStarHard); }
    }

    // HUD STARS, CRITTERS AND DIAMONDS PER DIFFICULTY
    public Sprite guiStarSilverSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudStarEasy); }
    }
    public Sprite guiStarGoldSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudStarNormal); }
    }
    public Sprite guiStarRainbowSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudStarHard); }
    }
    public Sprite critterEasySprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupCritterEasy); }
    }
    public Sprite critterNormalSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupCritterNormal); }
    }
    public Sprite critterHardSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupCritterHard); }
    }


    public Sprite guiCritterEasySprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudCritterEasy); }
    }
    public Sprite guiCritterNormalSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudCritterNormal); }
    }
    public Sprite guiCritterHardSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudCritterHard); }
    }

    public Sprite diamondEasySprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupCrownEasy); }
    }
    public Sprite diamondNormalSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupCrownNormal); }
    }
    public Sprite diamondHardSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.PopupCrownHard); }
    }

    public Sprite guiDiamonEasySprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudCrownEasy); }
    }
    public Sprite guiDiamondNormalSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudCrownNormal); }
    }
    public Sprite guiDiamondHardSprite
    {
        get { return _skinableManager.GetImage(Root.ImageSkinType.HudCrownHard); }
    }

    // Reference to animation assets
    public List<Sprite> coinSprites
    {
        get { return _skinableManager.GetAnimationFrames(Root.AnimationSkinType.coin); }
    }

    // related to button custom UI elements
    public Sprite GetButtonSprites(string buttonType, string buttonElement, string buttonState, out bool changeSprite)
    {
        Sprite buttonSprite;

        changeSprite = false;
        // The three strings are joined without separators and parsed as an ImageSkinType, so "A",
        // "B" and "C" look up the name "ABC". changeSprite is whatever the SkinableManager
        // reports.
        buttonSprite = _skinableManager.GetImage(GetImageSkinType(buttonType + buttonElement + buttonState), out changeSprite);

        return buttonSprite;
    }

    public Color GetButtonColors(string buttonType, string buttonElement, string buttonState, out bool changeColor)
    {
        Color buttonColor = Color.white;
        changeColor = false;
        // Uses the same joined name as GetButtonSprites, but through the colour lookup.
        buttonColor = _skinableManager.GetColor(GetImageSkinType(buttonType + buttonElement + buttonState), out changeColor);

        return buttonColor;
    }


    private Root.ImageSkinType GetImageSkinType(string skinName)
    {
        Root.ImageSkinType skinType;
        // The parse ignores case and has no fallback: a name that matches no ImageSkinType makes
        // Enum.Parse throw an ArgumentException.
        skinType = (Root.ImageSkinType)Enum.Parse(typeof(Root.ImageSkinType), skinName, true);
        return skinType;
    }

    public Root.TextSkinType GetTextSkinType(string skinName)
    {
        Root.TextSkinType skinType = Root.TextSkinType.none;
        // IsDefined is case-sensitive, so only names spelled exactly like an enum member are
        // parsed. Anything else returns none.
        if (System.Enum.IsDefined(typeof(Root.TextSkinType), skinName))
        {
            skinType = (Root.TextSkinType)System.Enum.Parse(typeof(Root.TextSkinType), skinName, true);
        }
        return skinType;
    }

    public Root.ButtonSkinType GetButtonSkinType(string skinName)
    {
        Root.ButtonSkinType skinType = Root.ButtonSkinType.none;
        // Same rule as GetTextSkinType: unknown or differently cased names give
        // ButtonSkinType.none.
        if (System.Enum.IsDefined(typeof(Root.ButtonSkinType), skinName))
        {
            skinType = (Root.ButtonSkinType)System.Enum.Parse(typeof(Root.ButtonSkinType), skinName, true);
        }
        return skinType;
    }

    /// <summary>
    /// Difficulty 0, 1 and 2 select the silver, gold and rainbow stars, and hud picks the HUD
    /// variant over the popup one. Any other difficulty returns null.
    /// </summary>
    public Sprite GetDifficultyStarSprite(int difficulty, bool hud = false)
    {
        switch (difficulty)
        {
            case 0:
                {
                    if (!hud)
                    {
                        return starSilverSprite;
                    }
                    else
                    {
                        return guiStarSilverSprite;
                    }
                }
            case 1:
                {
                    if (!hud)
                    {
                        return starGoldSprite;
                    }
                    else
                    {
                        return guiStarGoldSprite;
                    }
                }
            case 2:
                {
                    if (!hud)
                    {
                        return starRainbowSprite;
                    }
                    else
                    {
                        return guiStarRainbowSprite;
                    }
                }
        }
        return null;
    }

    /// <summary>
    /// Same mapping as the stars, applied to the critter images. A difficulty outside 0 to 2 gives
    /// null.
    /// </summary>
    public Sprite GetDifficultyCritterSprite(int difficulty, bool hud = false)
    {
        switch (difficulty)
        {
            case 0:
                {
                    if (!hud)
                    {
                        return critterEasySprite;
                    }
                    else
                    {
                        return guiCritterEasySprite;
                    }
                }
            case 1:
                {
                    if (!hud)
                    {
                        return critterNormalSprite;
                    }
                    else
                    {
                        return guiCritterNormalSprite;
                    }
                }
            case 2:
                {
                    if (!hud)
                    {
                        return critterHardSprite;
                    }
                    else
                    {
                        return guiCritterHardSprite;
                    }
                }
        }
        return null;
    }

    /// <summary>
    /// Same mapping, applied to the crown images exposed as diamond sprites. A difficulty out of
    /// range gives null.
    /// </summary>
    public Sprite GetDifficultyDiamondSprite(int difficulty, bool hud = false)
    {
        switch (difficulty)
        {
            case 0:
                {
                    if (!hud)
                    {
                        return diamondEasySprite;
                    }
                    else
                    {
                        return guiDiamonEasySprite;
                    }
                }
            case 1:
                {
                    if (!hud)
                    {
                        return diamondNormalSprite;
                    }
                    else
                    {
                        return guiDiamondNormalSprite;
                    }
                }
            case 2:
                {
                    if (!hud)
                    {
                        return diamondHardSprite;
                    }
                    else
                    {
                        return guiDiamondHardSprite;
                    }
                }
        }
        return null;
    }


    // Configuration objects to load skins
    public UIConfig gameSkin
    {
        get
        {
            // The getter returns null when no SkinableManager is present. The setter relies on
            // Awake having fetched it.
            if (_skinableManager != null)
            {
                return _skinableManager.gameSkin;
            }
            return null;
        }
        set
        {
            _skinableManager.gameSkin = value;
        }
    }

    public UILocationConfig locationSkin
    {
        get
        {
            if (_skinableManager != null)
            {
                return _skinableManager.locationSkin;
            }
            return null;
        }
        set
        {
            _skinableManager.locationSkin = value;
        }
    }

    [HideInInspector]
    public GroupLocationLevelMenu groupLocationLevelMenu;

    public Transform buttonsAboveButtonBlockerParent;

    public GameObject newItemPopupPrefab;

    public GameObject creditsLinePrefab;

    public GameObject controllerHintUp;
    public GameObject controllerHintDown;
    public GameObject controllerHintRight;
    public GameObject controllerHintLeft;
    public GameObject controllerHintAny;

    public GameObject popupDim;
    public GameObject storyPopupDim;
    #endregion


    /// <summary>
    /// Initialize all UI elements that need a reference to those coming before in the execution sequence
    /// </summary> 
    public void Init()
    {
        // cameraManager must already be set, either in the Inspector or by the lookup in Awake.
        cameraManager.Init();

        // The animator skin bundle loads before the popups initialise, and only when assets come
        // from bundles.
        if (C.IF_LOAD_ASSETS_FROM_BUNDLES)
        {
            M.MM.LoadAnimatorSkinsAssetBundle();
        }

        // Every slot in the arrays built by Awake must be assigned, because each entry is called
        // directly.
        for (int i = 0; i < _uiPopups.Length; ++i)
        {
            _uiPopups[i].Init();
        }
        for (int i = 0; i < _storyPopups.Length; ++i)
        {
            _storyPopups[i].Init();
        }

        buttonBlocker.Init();

        _initialized = true;
    }

    /// <summary>
    /// Grab component references
    /// </summary> 
    void Awake()
    {
        // The curtain starts fully opaque black but hidden, so the first fade starts from alpha 1.
        curtain.color = new Color(0f, 0f, 0f, 1);
        curtain.gameObject.SetActive(false);

        controllerHintUp.SetActive(false);
        controllerHintDown.SetActive(false);
        controllerHintRight.SetActive(false);
        controllerHintLeft.SetActive(false);

        _backgrounds = new Dictionary<MainManager.ContentType, MenuBackground>();
        _skinableManager = GetComponent<SkinableManager>();

        // These arrays must exist before Init, Clear or the pause check runs.
        _uiPopups = new Popup[] { briefingPopup, summaryPopup, settingsPopup, jounalPopup, mapBar, changeProfilePopup, newProfilePopup, confirmationPopup, PurchasePopup, achievementsPopup, achievementsMessagePopup, clickToContinuePopup, clickToContinueTutorialPopup, enviroPopup, storyTextPopup, scenePreviewPopup, languagePopup, downloadPopup, privacyPolicyPopup };
        _storyPopups = new Popup[] { storyPopup500x500, storyPopup1000x750, storyPopup1500x1000 };
        _menus = new Menu[] { mainMenu, mapMenu, gamePlayMenu, loadingMenu, collectiblesMenu, paywallMenu, storyAchievementsMenu };

        // Fallback for an empty Inspector field. Init depends on the camera manager being found
        // here.
        if (cameraManager == null)
        {
            cameraManager = GetComponentInChildren<CameraManager>();
        }

        // Every menu starts disabled, and currentMenu stays cleared until ShowMenu picks one.
        HideMenus();
    }

    /// <summary>
    /// Clear variables - this script is not destroyed between reloads, so we need to do this manually to keep things clean 
    /// </summary>
    public void Clear()
    {
        // Backgrounds are forgotten but not destroyed here. The next content registers its own
        // through AddBackground.
        _backgrounds.Clear();

        // Story popups are closed with Close(true), and the children of the bubble and flying
        // canvases are destroyed, so none of them carries over to the next content.
        for (int i = 0; i < _storyPopups.Length; ++i)
        {
            _storyPopups[i].Close(true);
        }

        C.DestroyChildrenInParent(bubbleCanvas.transform);
        C.DestroyChildrenInParent(flyingCanvas.transform);
    }


    #region SHOW / HIDE UI
    /// <summary>
    /// iTween calls this by name through the onUpdate argument, so renaming it breaks the fades.
    /// </summary>
    private void ChangeCurtainAlpha(float value)
    {
        curtain.color = new Color(0f, 0f, 0f, value);
    }

    /// <summary>
    /// Named as FadeIn's oncomplete callback, so the curtain is switched off only after it is fully
    /// transparent.
    /// </summary>
    private void DeactivateCurtain()
    {
        curtain.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the lock and sets the context flag, so this fade-in passes even after a sheet
    /// fade-out has locked the curtain.
    /// </summary>
    public void SheetFadeIn(float duration = 0.5f)
    {
        _curtainSheetLock = false;
        _curtainSheetContext = true;
        FadeIn(duration);
        _curtainSheetContext = false;
    }
    /// <summary>
    /// Fades alpha from its current value to 0 and then hides the curtain. A zero duration does
    /// both at once.
    /// </summary>
    public void FadeIn(float duration = 0.5f)
    {
        if (_curtainSheetLock && !_curtainSheetContext) // don't fade in if lock is used without context (don't lock cutscenes as they don't go through the manager)
        {
            return;
        }

        if (duration == 0)
        {
            ChangeCurtainAlpha(0f);
            DeactivateCurtain();
        }
        else
        {
            curtain.gameObject.SetActive(true);

            // Stops any value tween running on this object, so a fade-out still in progress does
            // not fight this one.
            iTween.Stop(gameObject, "value");
            iTween.ValueTo(gameObject, iTween.Hash("from", curtain.color.a, "to", 0f, "time", duration, "onUpdate", "ChangeCurtainAlpha", "oncomplete", "DeactivateCurtain"));
        }
    }

    /// <summary>
    /// Fades out and leaves the lock on. Later plain FadeIn and FadeOut calls are ignored until
    /// SheetFadeIn or UnlockCurtain.
    /// </summary>
    public void SheetFadeOut(float duration = 0.5f)
    {
        _curtainSheetLock = true;
        _curtainSheetContext = true;
        FadeOut(duration);
        _curtainSheetContext = false;
    }
    /// <summary>
    /// Fades alpha to 1 and leaves the curtain active and opaque. Here the running tween is stopped
    /// before both branches.
    /// </summary>
    public void FadeOut(float duration = 0.5f)
    {
        if (_curtainSheetLock && !_curtainSheetContext) // don't fade out if lock is used without context (don't lock cutscenes as they don't go through the manager)
        {
            return;
        }
        curtain.gameObject.SetActive(true);

        iTween.Stop(gameObject, "value");
        // A zero duration sets full black at once. FadeOut(0) followed by FadeIn(0.5) then fades
        // from alpha 1.
        if (duration == 0)
        {
            ChangeCurtainAlpha(1f);
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", curtain.color.a, "to", 1f, "time", duration, "onUpdate", "ChangeCurtainAlpha"));
        }
    }

    /// <summary>
    /// Disables each of the seven menus with a null argument and clears currentMenu through M.UI.
    /// </summary>
    public void HideMenus()
    {
        mainMenu.Disable(null);
        mapMenu.Disable(null);
        gamePlayMenu.Disable(null);
        loadingMenu.Disable(null);
        collectiblesMenu.Disable(null);
        paywallMenu.Disable(null);
        storyAchievementsMenu.Disable(null);
        M.UI.currentMenu = null;
    }

    /// <summary>
    /// Both click-to-continue popups are closed with Close(true) when game content loads.
    /// </summary>
    public void OnLoadGameContent()
    {
        clickToContinuePopup.Close(true);
        clickToContinueTutorialPopup.Close(true);
    }

    /// <summary>
    /// Show the main menu according to the current content we're loading <br/>
    /// Enable this menu's components and disable the rest to avoid input conflicts <br/>
    /// Call the event manager's OnMenuShown to decide which components need to be re-enabled
    /// (since a menus components are disabled this pretty much has to happen outside the menu's control)
    /// </summary>
    /// <param name="contentType">Content type we're loading, has an impact on which menu we choose to display etc.</param>
    /// <param name="sourceContent">The content type that was loaded before we got to this one, may hold further information</param>
    public void ShowMenu(MainManager.ContentType contentType, MainManager.ContentType sourceContent)
    {
        // All menus are hidden first, so at most one is enabled afterwards.
        HideMenus();

        switch (contentType)
        {
            case MainManager.ContentType.MapMenu:
                currentMenu = mapMenu;
                break;
            case MainManager.ContentType.MainMenu:
                currentMenu = mainMenu;
                break;
            // Gameplay and all three cutscene types share the in-game menu.
            case MainManager.ContentType.GamePlay:
            case MainManager.ContentType.CutsceneIntro:
            case MainManager.ContentType.CutsceneOutro:
            case MainManager.ContentType.CutsceneCredits:
                currentMenu = gamePlayMenu;
                break;
            case MainManager.ContentType.Collectibles:
                currentMenu = collectiblesMenu;
                break;
            case MainManager.ContentType.StoryAchievements:
                currentMenu = storyAchievementsMenu;
                break;
            case MainManager.ContentType.Paywall:
                currentMenu = paywallMenu;
                break;
            // Unmapped types log and return, leaving every menu hidden and currentMenu null.
            default:
                M.DM.Log("content type to load not set or menu not found");
                return;
        }

        currentMenu.Enable();

        M.EM.OnMenuShown(currentMenu, contentType);
    }

    /// <summary>
    /// Stores the popup together with the content type active now, so ShowBackground can reopen it
    /// when that content is shown again.
    /// </summary>
    public void PreservePopup(Popup popup)
    {
        preservedPopup = popup;
        preservedPopupContent = M.MM.GetContentType;
    }

    public void ShowBackground(MainManager.ContentType contentType, MainManager.ContentType sourceContent)
    {
        // Only the background registered for contentType is activated and initialised with the
        // source content. Every other background is hidden.
        foreach (KeyValuePair<MainManager.ContentType, MenuBackground> pair in _backgrounds)
        {
            if (pair.Key == contentType)
            {
                pair.Value.gameObject.SetActive(true);
                pair.Value.Init(sourceContent);

                M.EM.OnMenuBackgroundShown(pair.Value, contentType, sourceContent);
            }
            else
            {
                pair.Value.gameObject.SetActive(false);
            }
        }

        // A preserved popup reopens once when its content type is reached and is then cleared, so
        // it does not open again.
        if (contentType == preservedPopupContent && preservedPopup != null)
        {
            preservedPopup.Open();
            preservedPopup = null;
        }
    }
    #endregion


    public void AddBackground(MainManager.ContentType contentType, MenuBackground background)
    {
        // Assigning through the indexer replaces any background already registered for this
        // content type.
        this._backgrounds[contentType] = background;
    }


    public Camera GetStoryPopupCamera(StoryPopup storyPopup)
    {
        Camera storyCamera = null;
        // A popup type not listed here leaves the camera null.
        switch (storyPopup.type)
        {
            case StoryPopup.PopupType.Popup500x500:
                storyCamera = cameraManager.storyPopupCamera500x500;
                break;
            case StoryPopup.PopupType.Popup1000x750:
                storyCamera = cameraManager.storyPopupCamera1000x750;
                break;
            case StoryPopup.PopupType.Popup1500x1000:
                storyCamera = cameraManager.storyPopupCamera1500x1000;
                break;
        }

        return storyCamera;
    }

    /// <summary>
    /// Clears the sheet lock without fading, so plain FadeIn and FadeOut work again.
    /// </summary>
    public void UnlockCurtain()
    {
        _curtainSheetLock = false;
    }

    #region CLEAR CLOSE FOCUS
    /// <summary>
    /// Only popups in _uiPopups are checked, so story popups never count as pausing.
    /// </summary>
    bool IsAnyPausingPopupOpen()
    {
        for (int i = 0; i < _uiPopups.Length; ++i)
        {
            if (_uiPopups[i].isOpen && _uiPopups[i].pauseGame)
            {
                return true;
            }
        }
        return false;
    }

    void PauseGame()
    {
        // Pauses only outside the Editor and during gameplay, and only when settings is not half
        // open, no pausing popup is open and no scene is loading.
        if (!Application.isEditor && M.MM.GetContentType == MainManager.ContentType.GamePlay && (!settingsPopup.IsHalfOpen && !IsAnyPausingPopupOpen() && !M.MM.IsLoadingScene))
        {
            M.DM.Log("PauseGame");
            settingsPopup.Open();
        }
    }

    /// <summary>
    /// Unity callback. Only losing focus triggers the pause; regaining focus does nothing.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            M.DM.Log("OnApplicationFocus " + hasFocus);
            PauseGame();
        }
    }

    /// <summary>
    /// Unity callback. Only the change into the paused state opens settings.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            M.DM.Log("OnApplicationPause " + pause);
            PauseGame();
        }
    }

    public void RegisterOpenPopup(Popup popup)
    {
        // Keeps the list free of duplicates.
        if (!openPopups.Contains(popup))
        {
            openPopups.Add(popup);
        }
    }

    public void CloseOpenPopups()
    {
        // Walks backwards so that removing destroyed entries does not skip the next item. Unity's
        // null comparison catches destroyed popups.
        for (int i = openPopups.Count - 1; i >= 0; i--)
        {
            Popup popup = openPopups[i];
            if (popup == null)
            {
                openPopups.RemoveAt(i);
                continue;
            }
            popup.Close();
        }
    }
    #endregion
}
