/*
 * Starts the game in one coroutine and then switches between contents. InitCoroutine brings up the
 * managers in a fixed order, reads the main and translation sheets, waits out the splash screen
 * and hands over to the privacy content or to PlayNextContent. Menus and credits go through
 * PlayContent and ShowContent. Levels and cutscenes go through PlayLevel, which loads the level's
 * sheets, actor prefabs and additive scenes before it calls ShowContent and LevelManager.Init. The
 * current and source content, the level id and numbers, and the lists of loaded scenes and bundles
 * are shared by these paths, and EndLevel empties those lists. Time.timeScale comes from two pause
 * flags and a debug factor together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game: brings up every manager, reads the main, translation and level sheets, loads
/// the asset bundles and plays each content (menus, levels, cutscenes, credits).
/// </summary>
public class MainManager : MonoBehaviour
{
    #region Enums

    /// <summary>
    /// ContentTypeIndex casts a member to int, so the position of each member is its index and
    /// reordering them changes that index.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Also stands for "no source given" in PlayContent, and is _content's value before the
        /// first content is shown.
        /// </summary>
        None,
        SplashScreen,
        MainMenu,
        MapMenu,
        GamePlay,
        CutsceneIntro,
        CutsceneOutro,
        CutsceneCredits,
        Collectibles,
        StoryAchievements,
        Paywall
    }

    #endregion

    #region Constants

    // Worksheets of a level's story document and gameplay document.
    private const string INTRO_WORKSHEET = "Intro";
    private const string GAMEPLAY_WORKSHEET = "Gameplay";
    private const string OUTRO_WORKSHEET = "Outro";
    private const string ORDERS_WORKSHEET = "Orders";
    private const string CUSTOMERS_WORKSHEET = "Customers";
    private const string ORDER_TARGETS_WORKSHEET = "OrderTargets";
    private const string LEVEL_MODIFIERS_WORKSHEET = "LevelModifiers";
    private const string CRITTERS_WORKSHEET = "Critters";

    // Asset bundles in C.ASSET_BUNDLES_PATH; an actor's bundle is the prefix plus its prefab name.
    private const string LANGUAGE_BUNDLE_PREFIX = C.ASSET_BUNDLE_PREFIX + "language_";
    private const string FONTS_BUNDLE = C.ASSET_BUNDLE_PREFIX + "fonts";
    private const string ANIMATOR_SKINS_BUNDLE = C.ASSET_BUNDLE_PREFIX + "animator_skins";
    private const string LEVEL_MINIATURES_BUNDLE = C.ASSET_BUNDLE_PREFIX + "level_miniatures";
    private const string LOADING_CHARACTER_BUNDLE = C.ASSET_BUNDLE_PREFIX + "loading_character";
    private const string LANGUAGE_RESOURCES_FOLDER = "Localization";

    // Cutscene levels that open and close the story.
    private const string PROLOGUE_LEVEL_ID = "0_1";
    private const string EPILOGUE_LEVEL_ID = "0_2";

    #endregion

    #region Static Members

    /// <summary>
    /// LoadMainSheets reads its documents and worksheet names from here without a null check, so it
    /// must be set before Start runs.
    /// </summary>
    public static MainConfig Config;
    // Level id ("3_1") to start with; set by Root when a level scene is opened directly.
    public static string SceneName = "";
    public static bool splashAssetsReady;
    /// <summary>
    /// While the splash screen is shown, InitCoroutine checks this once per frame and goes on only
    /// when it is true.
    /// </summary>
    public static bool splashScreensDone;

    #endregion

    #region Public Members

    public SplashScreenMenu splashScreenMenu;
    public GameObject levelObject;
    /// <summary>
    /// Unloaded once the splash screens are done; UnloadAssetBundle also sets the field to null.
    /// </summary>
    public AssetBundle splashScreenAssetBundle;
    /// <summary>
    /// Bundles opened for actor prefabs that Resources does not have; the next level load unloads
    /// them before it loads its own actors.
    /// </summary>
    public List<AssetBundle> ActorsAssetBundles = new List<AssetBundle>();

    #endregion

    #region Private Members

    private ContentType _content = ContentType.None;
    /// <summary>
    /// The content shown before _content; ShowContent and SetContentType both set it.
    /// </summary>
    private ContentType _sourceContent = ContentType.None;

    private bool _gameplayPaused;
    private bool _tutorialPaused;
    private float _debugTimeScale = 1f;

    private AssetBundle _languageAssetBundle;
    private AssetBundle _fontAssetBundle;
    private AssetBundle _animatorSkinsAssetBundle;
    private AssetBundle _levelMiniaturesAssetBundle;

    /// <summary>
    /// Only scenes whose additive load finished are listed, so EndLevel unloads just those.
    /// </summary>
    private readonly List<string> _levelScenes = new List<string>();
    private List<AssetBundle> _levelSceneAssetBundles = new List<AssetBundle>();

    #endregion

    #region Properties

    public ContentType GetContentType { get { return _content; } }
    public ContentType GetSourceContentType { get { return _sourceContent; } }
    /// <summary>
    /// Write-only: the current content moves into the source, and no menu or event is touched.
    /// Setting GamePlay while on MapMenu leaves source MapMenu and content GamePlay.
    /// </summary>
    public ContentType SetContentType
    {
        set
        {
            _sourceContent = _content;
            _content = value;
        }
    }
    /// <summary>
    /// MapMenu gives 3, GamePlay 4.
    /// </summary>
    public int ContentTypeIndex { get { return (int)_content; } }

    /// <summary>
    /// True from the start of PlayLevelCoroutine until LevelManager.Init has returned.
    /// </summary>
    public bool IsLoadingScene { get; private set; }
    /// <summary>
    /// Reflects the gameplay pause only; a tutorial pause also stops time but does not show here.
    /// </summary>
    public bool IsPaused { get { return _gameplayPaused; } }

    /// <summary>
    /// Stays empty until a level starts or the credits fill it with the current level.
    /// </summary>
    public string LevelID { get; private set; } = "";
    public int LevelNo { get; private set; }
    public int LocationNo { get; private set; }

    public Resolution OriginalResolution { get; private set; }

    /// <summary>
    /// Its row keys are level ids, and PlayLevel compares their order to find levels past the demo.
    /// </summary>
    public LevelSheet LevelSheet { get; private set; }
    public BalanceSheet BalanceSheet { get; private set; }
    /// <summary>
    /// This sheet and the ones below are replaced each time a level loads.
    /// </summary>
    public TimelineSheet IntroSheet { get; private set; }
    public TimelineSheet GameplaySheet { get; private set; }
    public TimelineSheet OutroSheet { get; private set; }
    public ChanceSheet OrderSheet { get; private set; }
    public ChanceSheet CustomerSheet { get; private set; }
    public OrderTargetsSheet OrderTargetsSheet { get; private set; }
    public LevelModifiersSheet LevelModifiersSheet { get; private set; }
    public CritterSheet CritterSheet { get; private set; }

    #endregion

    #region Level Id Helpers

    /// <summary>
    /// Location 3 and level 1 give "3_1"; SplitLevelID turns it back.
    /// </summary>
    public static string MergeLevelID(int location, int level)
    {
        return location + "_" + level;
    }

    /// <summary>
    /// "3_1" gives location 3 and level 1. Parts after the second are ignored. Text with no
    /// underscore, or with parts that are not numbers, throws.
    /// </summary>
    public static void SplitLevelID(string levelId, out int location, out int level)
    {
        string[] parts = levelId.Split('_');
        location = int.Parse(parts[0]);
        level = int.Parse(parts[1]);
    }

    /// <summary>
    /// Only the part before the first underscore is parsed: "2_x" gives 2.
    /// </summary>
    public static void SplitLocationName(string locationName, out int location)
    {
        location = int.Parse(locationName.Split('_')[0]);
    }

    #endregion

    #region Start-up

    private void Start()
    {
        // A coroutine, so the start-up can wait frames for other objects, the splash screen and
        // downloads.
        StartCoroutine(InitCoroutine());
    }

    private IEnumerator InitCoroutine()
    {
        // The first scene's objects start first: the managers' Init hides the popups and menus.
        yield return null;
        // Named after the local start time to the second, so each run normally gets its own log
        // file.
        C.LOG_FILE_NAME = "log_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".csv";
        OriginalResolution = Screen.currentResolution;

        // The config manager comes before the other managers, since the publishing, language and
        // animator settings are read from it later on.
        M.EM.Init();
        M.CFG.Init();

        LoadMainSheets();
        // The log reads LevelSheet, so the main sheets must already have been read here.
        Debug.Log("MainManager: main sheets read, " + LevelSheet.rows.Count + " levels");

        // LanguageManager.Init sets C.LANGUAGE to the installed language, which also overwrites
        // the saved choice, so the choice is read before and applied after it.
        string savedLanguage = PlayerPrefs.GetString(C.LANGUAGE_KEY, "");
        M.LGM.Init();
        // Example: saved "French" while the installed language is English. C.LANGUAGE becomes
        // French, and LoadLangSheets then reads the French worksheet. An empty or equal saved
        // value leaves the installed language.
        if (savedLanguage != "" && savedLanguage != C.GetLanguageName(C.LANGUAGE))
        {
            C.LANGUAGE = C.GetLanguageByName(savedLanguage);
        }
        yield return LoadLangSheets();
        Debug.Log("MainManager: language " + C.LANGUAGE);

        // Managers start only after the translations are read, so texts they set can already be
        // translated.
        M.AM.Init();
        M.UI.Init();
        M.IN.Init();
        M.CM.Init();
        M.VFX.Init();
        M.BM.Init();
        // The download manager's Init is a coroutine, and start-up waits for it to end.
        yield return M.DWM.Init();
        Debug.Log("MainManager: managers initialised");

        // Without the consent it needs, the publishing manager is not started here.
        if (C.PRIVACY_POLICY_ACCEPTED || !M.CFG.publishingManager.IfRequirePrivacyPolicy)
        {
            M.CFG.publishingManager.Init();
        }
        M.EM.OnApplicationStarted();

        if (C.IF_SHOW_SPLASHSCREEN)
        {
            Debug.Log("MainManager: splash screen");
            PlayContent(ContentType.SplashScreen);
            splashScreenMenu.gameObject.SetActive(true);
            while (!splashScreensDone)
            {
                yield return null;
            }
            splashScreenMenu.gameObject.SetActive(false);
            // Assets already taken from the splash bundle stay loaded.
            UnloadAssetBundle(ref splashScreenAssetBundle);
        }

        // Without consent the publisher's privacy content comes first; accepting it plays the
        // next content.
        ContentType privacyPolicyContent = M.CFG.publishingManager.GetPrivacyPolicyContent();
        if (!C.PRIVACY_POLICY_ACCEPTED && privacyPolicyContent != ContentType.None)
        {
            PlayContent(privacyPolicyContent);
        }
        else
        {
            PlayNextContent();
        }
    }

    #endregion

    #region Content

    public void PlayNextContent()
    {
        // A level named by Root goes first, then a level left by a restart, then the main menu.
        if (SceneName != "")
        {
            // Root's level is played once.
            string levelId = SceneName;
            SceneName = "";
            PlayLevel(levelId, LevelManager.TimelineType.Summary);
        }
        else if (PlayerPrefs.GetInt(C.CONTINUE_AFTER_RESTART_KEY, 0) == 1)
        {
            // PlayLevelCoroutine stores each level it starts under this key. If none was stored,
            // the player's current level is played.
            PlayLevel(PlayerPrefs.GetString(C.CONTINUE_SCENE_NAME_KEY, M.PP.GetCurrentLevel()), LevelManager.TimelineType.Summary);
        }
        else
        {
            PlayContent(ContentType.MainMenu);
        }
    }

    /// <summary>
    /// A source of None means the content shown now. The intro and outro cutscenes are played as
    /// the prologue and epilogue levels.
    /// </summary>
    public void PlayContent(ContentType content, ContentType source = ContentType.None, bool closePopups = false)
    {
        if (closePopups)
        {
            M.UI.CloseOpenPopups();
        }

        if (source == ContentType.None)
        {
            source = _content;
        }

        // The intro and outro go through PlayLevel, so the source passed here is not used for
        // them; the level load later passes its own source.
        switch (content)
        {
            case ContentType.CutsceneIntro:
                PlayLevel(PROLOGUE_LEVEL_ID, LevelManager.TimelineType.Summary);
                break;
            case ContentType.CutsceneOutro:
                PlayLevel(EPILOGUE_LEVEL_ID, LevelManager.TimelineType.Summary);
                break;
            default:
                ShowContent(content, source);
                break;
        }
    }

    private void ShowContent(ContentType content, ContentType source)
    {
        // A content change away from a level ends the level first.
        if (IsLevelContent(_content) && !IsLevelContent(content))
        {
            EndLevel();
        }
        // The gameplay menu shows over the credits and reads the level: before any level has
        // played, the player's current one.
        if (content == ContentType.CutsceneCredits && LevelID == "")
        {
            LevelID = M.PP.GetCurrentLevel();
        }

        // Fires before the new content is set; OnCreditsStarted below fires after it.
        if (_content == ContentType.CutsceneCredits && content != ContentType.CutsceneCredits)
        {
            M.EM.OnCreditsFinished();
        }

        _sourceContent = source;
        _content = content;

        M.UI.ShowMenu(content, source);
        M.UI.ShowBackground(content, source);
        // Location and level numbers stay those of the last level played, menus included.
        M.TM.SetCurrentTheme(content, LocationNo, LevelNo);

        if (content == ContentType.CutsceneCredits)
        {
            M.EM.OnCreditsStarted(IsGameEnd(source));
        }

        // A level's timeline lifts the curtain itself.
        if (!IsLevelContent(content))
        {
            M.UI.UnlockCurtain();
            M.UI.FadeIn();
        }

        M.EM.OnContentLoaded(content, source, LevelID);
    }

    /// <summary>
    /// The contents played inside loaded level scenes.
    /// </summary>
    private static bool IsLevelContent(ContentType content)
    {
        return content == ContentType.GamePlay || content == ContentType.CutsceneIntro || content == ContentType.CutsceneOutro;
    }

    /// <summary>
    /// The credits after the epilogue or the paywall end the game.
    /// </summary>
    private static bool IsGameEnd(ContentType creditsSource)
    {
        return creditsSource == ContentType.CutsceneOutro || creditsSource == ContentType.Paywall;
    }

    /// <summary>
    /// A level is reloaded with the same finish point; any other content is shown again with its
    /// old source.
    /// </summary>
    public void ReplayContent()
    {
        if (IsLevelContent(_content))
        {
            PlayActiveLevel();
        }
        else
        {
            PlayContent(_content, _sourceContent);
        }
    }

    public void ReplayWithReload()
    {
        StartCoroutine(ReplayWithReloadCoroutine());
    }

    /// <summary>
    /// Re-reads the main and translation sheets. A level's own sheets are read again when the level
    /// reloads.
    /// </summary>
    private IEnumerator ReplayWithReloadCoroutine()
    {
        LoadMainSheets();
        yield return LoadLangSheets();
        M.BM.Init();
        ReplayContent();
    }

    public void PlayCurrentLevel()
    {
        PlayLevel(M.PP.GetCurrentLevel(), LevelManager.TimelineType.Summary);
    }

    public void PlayActiveLevel()
    {
        // Uses the finish point of the last run, so a replay stops where the previous run was set
        // to stop.
        PlayLevel(LevelID, M.LM.timelineTypeToFinishAfter);
    }

    public void PlayNewProfile()
    {
        // A level sheet without the prologue row sends a new profile straight to the map.
        if (LevelSheet.rows.ContainsKey(PROLOGUE_LEVEL_ID))
        {
            PlayContent(ContentType.CutsceneIntro, _content, true);
        }
        else
        {
            PlayContent(ContentType.MapMenu, _content, true);
        }
    }

    /// <summary>
    /// After a level played through: the demo's last level ends the demo, the last level leads to
    /// the epilogue, any other goes back to the map.
    /// </summary>
    public void PlayContentAfterLevel()
    {
        IPublishingManager publishingManager = M.CFG.publishingManager;
        // Only the Summary finish point counts as a level played through. Any other value goes
        // back to the map.
        bool playedThrough = M.LM.timelineTypeToFinishAfter == LevelManager.TimelineType.Summary;

        if (playedThrough && publishingManager.IsDemo && LevelID == publishingManager.DemoLastLevel)
        {
            publishingManager.HandleDemoEnd(ContentType.GamePlay);
        }
        else if (playedThrough && LevelID == M.PP.GetLastLevel() && LevelSheet.rows.ContainsKey(EPILOGUE_LEVEL_ID))
        {
            PlayContent(ContentType.CutsceneOutro, ContentType.GamePlay);
        }
        else
        {
            PlayContent(ContentType.MapMenu, ContentType.GamePlay);
        }
    }

    public void PlayContentAfterCutscene()
    {
        bool playedThrough = M.LM.timelineTypeToFinishAfter == LevelManager.TimelineType.Summary;

        // The credits follow the epilogue only when it was played through; any other cutscene ends
        // on the map.
        if (playedThrough && LevelID == EPILOGUE_LEVEL_ID)
        {
            PlayContent(ContentType.CutsceneCredits, _content);
        }
        else
        {
            PlayContent(ContentType.MapMenu, _content);
        }
    }

    /// <summary>
    /// After the credits' last cutscene: the game-end credits lead back to the map, the others to
    /// the main menu.
    /// </summary>
    public void PlayContentAfterCredits()
    {
        // Credits reached from the epilogue lead to the map; credits opened from the main menu
        // lead back to it.
        PlayContent(IsGameEnd(_sourceContent) ? ContentType.MapMenu : ContentType.MainMenu, ContentType.CutsceneCredits, true);
    }

    #endregion

    #region Level

    /// <summary>
    /// Under a demo, a level past its last one ends the demo instead; cutscenes play.
    /// </summary>
    public void PlayLevel(string levelId, LevelManager.TimelineType finishAfter)
    {
        IPublishingManager publishingManager = M.CFG.publishingManager;
        List<string> levels = new List<string>(LevelSheet.rows.Keys);

        // Positions come from the level sheet's key order. With keys 0_1, 1_1, 1_2 and 2_1 and a
        // last demo level of 1_2, level 2_1 (index 3, above 2) ends the demo. When the last demo
        // level is not among the keys, its index is -1, so every level except cutscenes ends the
        // demo.
        if (publishingManager.IsDemo && LevelSheet.rows[levelId].type != "CS" && levels.IndexOf(levelId) > levels.IndexOf(publishingManager.DemoLastLevel))
        {
            publishingManager.HandleDemoEnd(_content);
            return;
        }
        StartCoroutine(PlayLevelCoroutine(levelId, finishAfter));
    }

    /// <summary>
    /// Stops the level's timelines and actors and unloads its scenes.
    /// </summary>
    private void EndLevel()
    {
        // The level manager's coroutines are stopped before its data is cleared, so no timeline
        // step runs on a cleared level.
        M.LM.StopAllCoroutines();
        M.LM.Clear();
        for (int i = 0; i < _levelScenes.Count; i++)
        {
            // The unloads are not awaited; the next load starts while they run.
            SceneManager.UnloadSceneAsync(_levelScenes[i]);
        }
        _levelScenes.Clear();
        UnloadAssetBundlesFromList(ref _levelSceneAssetBundles);
    }

    private IEnumerator PlayLevelCoroutine(string levelId, LevelManager.TimelineType finishAfter)
    {
        // Set first so callers see the load from its first frame.
        IsLoadingScene = true;
        Debug.Log("PlayLevel " + levelId);
        M.UI.CloseOpenPopups();
        // A level that is still running is ended before the new one replaces its scenes and
        // sheets.
        if (IsLevelContent(_content))
        {
            EndLevel();
        }

        LevelSheet.LevelSheetData levelData = LevelSheet.rows[levelId];
        int location;
        int level;
        SplitLevelID(levelId, out location, out level);
        LevelID = levelId;
        LocationNo = location;
        LevelNo = level;
        // Read by PlayNextContent when the game continues after a restart.
        PlayerPrefs.SetString(C.CONTINUE_SCENE_NAME_KEY, levelId);
        M.LM.timelineTypeToFinishAfter = finishAfter;

        LoadingMenu loadingMenu = M.UI.loadingMenu;
        M.UI.HideMenus();
        loadingMenu.Enable();
        loadingMenu.ResetProgress();
        loadingMenu.ShowLoadingVisuals();
        // Lets the loading menu draw one frame before the sheets are read without yielding.
        yield return null;

        LoadLevelSheets(levelData);
        // One step for the sheets plus one per actor. With 3 actors there are 4 steps: the bar
        // shows 0.25 after the sheets, 0.5 after the first actor and 1 after the last.
        int steps = levelData.actors.Length + 1;
        loadingMenu.SetProgress(1f / steps);
        yield return null;

        // Previous actors' bundles are closed first; prefabs already taken from them stay loaded.
        UnloadAssetBundlesFromList(ref ActorsAssetBundles);
        Dictionary<string, GameObject> actors = new Dictionary<string, GameObject>();
        for (int i = 0; i < levelData.actors.Length; i++)
        {
            string prefabName = C.GetActorPrefabName(levelData.actors[i]);
            // Actors that share a prefab name load it once, but each still moves the bar one step.
            if (!actors.ContainsKey(prefabName))
            {
                GameObject prefab = LoadActorPrefab(prefabName);
                if (prefab != null)
                {
                    actors.Add(prefabName, prefab);
                }
                else
                {
                    // The level goes on, and the level manager gets no prefab for this name.
                    M.DM.LogWarning("Actor prefab not found: " + prefabName);
                }
            }
            loadingMenu.SetProgress((i + 2f) / steps);
            yield return null;
        }

        // The level's scenes, added to the first one; from their bundles when assets come from
        // bundles. A scene that is not there is reported and the level goes on without it.
        foreach (string scene in levelData.locations)
        {
            if (C.IF_LOAD_ASSETS_FROM_BUNDLES)
            {
                // The scene's bundle is awaited before the scene is loaded. A missing bundle is
                // not kept in the list, but the scene load is still tried.
                yield return M.DWM.RequestAssetBundle((C.ASSET_BUNDLE_SCENE_PREFIX + scene).ToLowerInvariant(), bundle =>
                {
                    if (bundle != null)
                    {
                        _levelSceneAssetBundles.Add(bundle);
                    }
                });
            }
            AsyncOperation loading = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            // A null operation means the scene cannot be loaded; it is then left out of
            // _levelScenes.
            if (loading != null)
            {
                yield return loading;
                _levelScenes.Add(scene);
            }
        }

        // The first Root found in any loaded scene becomes the level object.
        Root.Root levelRoot = FindObjectOfType<Root.Root>();
        levelObject = levelRoot != null ? levelRoot.gameObject : null;
        ClipSet levelClipSet = levelObject != null ? levelObject.GetComponentInChildren<ClipSet>() : null;
        if (levelClipSet != null)
        {
            levelClipSet.Init();
        }

        // The bar fills over C.LOADING_SCREEN_MIN_TIME at least.
        while (loadingMenu.LoadingBarInProgress)
        {
            yield return null;
        }

        // The actors go to the level manager before the content is shown. Its Init comes after
        // ShowContent, so the content and its source are set when the timelines start.
        M.LM.UpdateData(actors);
        M.UI.OnLoadGameContent();
        ContentType content = ContentType.GamePlay;
        if (levelData.type == "CS")
        {
            content = levelId == EPILOGUE_LEVEL_ID ? ContentType.CutsceneOutro : ContentType.CutsceneIntro;
        }
        // The content shown before the load, such as MapMenu, becomes the source.
        ShowContent(content, _content);
        M.LM.Init(levelData);
        IsLoadingScene = false;
    }

    private GameObject LoadActorPrefab(string prefabName)
    {
        // Resources come first. Otherwise a bundle named the prefix plus the prefab name in lower
        // case is opened, and the asset is loaded by the prefab name as it stands.
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            AssetBundle bundle = LoadAssetBundle((C.ASSET_BUNDLE_PREFIX + prefabName).ToLowerInvariant());
            if (bundle != null)
            {
                ActorsAssetBundles.Add(bundle);
                prefab = bundle.LoadAsset<GameObject>(prefabName);
            }
        }
        return prefab;
    }

    #endregion

    #region Sheets

    /// <summary>
    /// An absent worksheet gives an empty text, which the sheet classes read as an empty sheet.
    /// </summary>
    private static string ReadWorksheet(string document, string worksheet)
    {
        CustomWWW www = SheetReader.GetWWW(document, worksheet);
        string text = www.getData();
        // Disposed once its text is read.
        www.Dispose();
        return text;
    }

    private void LoadMainSheets()
    {
        // The main sheet is used only to name the balance worksheet.
        MainSheet mainSheet = new MainSheet(ReadWorksheet(Config.mainDocument, Config.mainWorksheet), Config.mainWorksheet);
        LevelSheet = new LevelSheet(ReadWorksheet(Config.mainDocument, Config.levelsWorksheet), Config.levelsWorksheet);

        // An empty name in the main sheet falls back to the config's balance worksheet.
        string balanceWorksheet = string.IsNullOrEmpty(mainSheet.BalanceSheetName) ? Config.balanceWorksheet : mainSheet.BalanceSheetName;
        BalanceSheet = new BalanceSheet(ReadWorksheet(Config.mainDocument, balanceWorksheet), balanceWorksheet);
    }

    private static TimelineSheet ReadTimelineSheet(string document, string worksheet)
    {
        TimelineSheet sheet = new TimelineSheet();
        SheetReader.LoadSheet(ReadWorksheet(document, worksheet), sheet);
        return sheet;
    }

    private void LoadLevelSheets(LevelSheet.LevelSheetData levelData)
    {
        // Passed to the gameplay sheets with their text.
        string levelId = levelData.level;

        // The three timelines come from the story document and the other sheets from the gameplay
        // document.
        IntroSheet = ReadTimelineSheet(levelData.storyDoc, INTRO_WORKSHEET);
        GameplaySheet = ReadTimelineSheet(levelData.storyDoc, GAMEPLAY_WORKSHEET);
        OutroSheet = ReadTimelineSheet(levelData.storyDoc, OUTRO_WORKSHEET);

        OrderSheet = new ChanceSheet(ReadWorksheet(levelData.gameplayDoc, ORDERS_WORKSHEET), levelId, ORDERS_WORKSHEET);
        CustomerSheet = new ChanceSheet(ReadWorksheet(levelData.gameplayDoc, CUSTOMERS_WORKSHEET), levelId, CUSTOMERS_WORKSHEET);
        OrderTargetsSheet = new OrderTargetsSheet(ReadWorksheet(levelData.gameplayDoc, ORDER_TARGETS_WORKSHEET), levelId);
        LevelModifiersSheet = new LevelModifiersSheet(ReadWorksheet(levelData.gameplayDoc, LEVEL_MODIFIERS_WORKSHEET), levelId);
        CritterSheet = new CritterSheet(ReadWorksheet(levelData.gameplayDoc, CRITTERS_WORKSHEET), levelId);
    }

    /// <summary>
    /// The worksheet of the current language in the level and common translation documents.
    /// </summary>
    public IEnumerator LoadLangSheets()
    {
        // The worksheet is named like the language enum member.
        string worksheet = C.LANGUAGE.ToString();
        LanguageConfig languageConfig = M.CFG.languageConfig;

        // Both tables are replaced together. The coroutine ends at once, so the callers that yield
        // on it wait no frames.
        M.LANG.Translations = new Sheet(ReadWorksheet(languageConfig.langDocument, worksheet), worksheet).rows;
        M.LANG.CommonTranslations = new Sheet(ReadWorksheet(languageConfig.commonLangDocument, worksheet), worksheet).rows;
        yield break;
    }

    #endregion

    #region Time Scale

    /// <summary>
    /// The two pause flags and the debug factor are kept apart. Either pause gives 0; with both off
    /// the debug factor applies. With a factor of 2, a tutorial pause gives 0, and lifting it gives
    /// 2 again.
    /// </summary>
    public void TimeScaleGameplayPause(bool pause)
    {
        _gameplayPaused = pause;
        UpdateTimeScale();
    }

    public void TimeScaleTutorial(bool pause)
    {
        _tutorialPaused = pause;
        UpdateTimeScale();
    }

    public void TimeScaleDebugSet(float timeScale)
    {
        _debugTimeScale = timeScale;
        UpdateTimeScale();
    }

    public void TimeScaleDebugMultiply(float factor)
    {
        // Factors add up: 1 multiplied by 0.5 twice gives 0.25, until TimeScaleDebugSet sets it
        // again.
        _debugTimeScale *= factor;
        UpdateTimeScale();
    }

    private void UpdateTimeScale()
    {
        Time.timeScale = _gameplayPaused || _tutorialPaused ? 0f : _debugTimeScale;
    }

    #endregion

    #region Asset Bundles

    /// <summary>
    /// Gives null when the bundle file is absent.
    /// </summary>
    private static AssetBundle LoadAssetBundle(string bundleName)
    {
        return AssetBundle.LoadFromFile(Path.Combine(C.ASSET_BUNDLES_PATH, bundleName));
    }

    /// <summary>
    /// Assets already taken from the bundle stay loaded.
    /// </summary>
    private static void UnloadAssetBundle(ref AssetBundle bundle)
    {
        if (bundle != null)
        {
            // Through ref, the caller's field is also set to null, so a second call does nothing.
            bundle.Unload(false);
            bundle = null;
        }
    }

    public void UnloadAssetBundlesFromList(ref List<AssetBundle> bundles)
    {
        // Each entry is unloaded through a local copy, so the list keeps its references until
        // Clear empties it.
        for (int i = 0; i < bundles.Count; i++)
        {
            AssetBundle bundle = bundles[i];
            UnloadAssetBundle(ref bundle);
        }
        bundles.Clear();
    }

    /// <summary>
    /// Gives the first GameObject in the bundle, or null when the bundle is missing or holds none.
    /// The bundle is closed at once, but the prefab taken from it stays usable.
    /// </summary>
    public IEnumerator GetLoadingCharacterPrefab(Action<GameObject> prefabSetter)
    {
        GameObject prefab = null;
        AssetBundle bundle = LoadAssetBundle(LOADING_CHARACTER_BUNDLE);
        if (bundle != null)
        {
            GameObject[] prefabs = bundle.LoadAllAssets<GameObject>();
            if (prefabs.Length > 0)
            {
                prefab = prefabs[0];
            }
            UnloadAssetBundle(ref bundle);
        }
        prefabSetter(prefab);
        yield break;
    }

    public IEnumerator LoadLevelMiniaturesCoroutine(Action<Sprite[]> spritesSetter)
    {
        // Any bundle still open from an earlier call is closed first. The new bundle stays open
        // until UnloadLevelMiniaturesAssetBundle.
        UnloadLevelMiniaturesAssetBundle();
        _levelMiniaturesAssetBundle = LoadAssetBundle(LEVEL_MINIATURES_BUNDLE);
        Sprite[] sprites = _levelMiniaturesAssetBundle != null ? _levelMiniaturesAssetBundle.LoadAllAssets<Sprite>() : new Sprite[0];
        spritesSetter(sprites);
        yield break;
    }

    public IEnumerator GetLanguageSpritesCoroutine(string languageName, Action<Sprite[]> spritesSetter)
    {
        // Sprites in Resources, under the Localization folder and then the language name, come
        // first; the bundle is opened only when none are there. Without either the setter gets an
        // empty array.
        Sprite[] sprites = Resources.LoadAll<Sprite>(Path.Combine(LANGUAGE_RESOURCES_FOLDER, languageName));
        if (sprites.Length == 0)
        {
            UnloadLanguageAssetBundle();
            _languageAssetBundle = LoadAssetBundle(LANGUAGE_BUNDLE_PREFIX + languageName);
            if (_languageAssetBundle != null)
            {
                sprites = _languageAssetBundle.LoadAllAssets<Sprite>();
            }
        }
        spritesSetter(sprites);
        yield break;
    }

    /// <summary>
    /// The fonts bundle is reopened on each call and left open. An empty font name, or a missing
    /// bundle, gives a null font.
    /// </summary>
    public IEnumerator GetLanguageFontCoroutine(C.SupportedLanguages language, Action<Font> fontSetter)
    {
        Font font = null;
        string fontName = M.CFG.languageConfig.GetFontNameByLanguage(language);
        UnloadFontAssetBundle();
        _fontAssetBundle = LoadAssetBundle(FONTS_BUNDLE);
        if (_fontAssetBundle != null && fontName != "")
        {
            font = _fontAssetBundle.LoadAsset<Font>(fontName);
        }
        fontSetter(font);
        yield break;
    }

    public void LoadAnimatorSkinsAssetBundle()
    {
        // Opened once; later calls leave the open bundle as it is.
        if (_animatorSkinsAssetBundle == null)
        {
            _animatorSkinsAssetBundle = LoadAssetBundle(ANIMATOR_SKINS_BUNDLE);
        }
    }

    /// <summary>
    /// Looks up the config's resource path in Resources first, then in the skins bundle.
    /// </summary>
    public RuntimeAnimatorController GetAnimatorController(Root.AnimatorSkinType skinType)
    {
        // In the bundle, the controller is looked up by the last part of the path, so "Skins/Chef"
        // is found as "Chef".
        string resourcePath = M.CFG.animatorConfig.animatorSkins[skinType];
        RuntimeAnimatorController controller = Resources.Load<RuntimeAnimatorController>(resourcePath);
        if (controller == null && _animatorSkinsAssetBundle != null)
        {
            controller = _animatorSkinsAssetBundle.LoadAsset<RuntimeAnimatorController>(Path.GetFileName(resourcePath));
        }
        return controller;
    }

    /// <summary>
    /// The sprites already handed out stay loaded after the unload.
    /// </summary>
    public void UnloadLevelMiniaturesAssetBundle()
    {
        UnloadAssetBundle(ref _levelMiniaturesAssetBundle);
    }

    public void UnloadLanguageAssetBundle()
    {
        UnloadAssetBundle(ref _languageAssetBundle);
    }

    public void UnloadFontAssetBundle()
    {
        UnloadAssetBundle(ref _fontAssetBundle);
    }

    #endregion
}
