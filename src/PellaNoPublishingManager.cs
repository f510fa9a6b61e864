/*
 * Turns game events into AppsFlyer rich events and obrario promotion triggers, runs the demo
 * paywall, and sets up Firebase Crashlytics. InitCoroutine runs setup in a fixed order: it waits
 * for GlobalIdListener, then sets the AppsFlyer key, starts Crashlytics and subscribes to M.EM
 * events, then waits for OnTrackerInitialized, then for ads, and finally sends app_opened. The
 * event handlers all share GetEpisode, GetLevelNumber and GetCutscenePosition, which read level
 * sheet rows to build the episode, level and position values. The paywall path sets _paywallClosed
 * and the static _paywallSourceContent, and Update reads both to decide where the game goes once
 * the paywall closes.
 */
using System.Collections;
using System.Collections.Generic;
using AOT;
using Unity;
using UnityEngine;

/// <summary>
/// Publishing layer that turns game events into AppsFlyer events and PellaNo promotions, and runs
/// the demo paywall. Each dictionary key is added only once per event, so Add never meets a
/// duplicate key.
/// </summary>
public class PellaNoPublishingManager : MonoBehaviour, IPublishingManager
{
    /// <summary>
    /// Set by _payWallClosedCallback and read and cleared by Update, so the close is handled on the
    /// next frame and only once.
    /// </summary>
    private bool _paywallClosed;

    /// <summary>
    /// The attribute lets this method be handed to the PellaNo SDK as a native callback. Its only
    /// effect is to release InitCoroutine from its first wait.
    /// </summary>
    [MonoPInvokeCallback(typeof(obrario.PellaNoSdk.GlobalIdListener))]
    protected void GlobalIdListener(string globalId)
    {
        this._globalIdFetched = true;
    }

    /// <summary>
    /// One instance is reused for every 0.1 second poll in InitCoroutine, so no new wait object is
    /// made per yield.
    /// </summary>
    private WaitForSeconds _initWaitForSeconds = new WaitForSeconds(0.1f);

    /// <summary>
    /// Besides releasing InitCoroutine, this flag is required for ShowPayWall to show the offline
    /// popup.
    /// </summary>
    private bool _globalIdFetched;

    public void Init()
    {
        M.DM.LogWarning("PellaNo SDK is not supported on this platform");
    }

    private void InitAppsFlyer()
    {
        AppsFlyer.setAppsFlyerKey(APPSFLYER_DEVKEY);
    }

    /// <summary>
    /// Each while loop polls its flag every 0.1 seconds, so each step starts only after the one
    /// before it has reported ready.
    /// </summary>
    private IEnumerator InitCoroutine()
    {
        while (!_globalIdFetched)
        {
            yield return _initWaitForSeconds;
        }

        InitAppsFlyer();
        InitializeCrashlytics();
        SubscribeToEvents();

        // This flag is set only by OnTrackerInitialized, so setup stays here until an outside
        // caller invokes that method.
        while (!appsflyerInitialized)
        {
            yield return _initWaitForSeconds;
        }

        InitializeAds();

        // InitializeAds sets _adsInitialized synchronously, so this loop finds it true on the
        // first check and does not yield.
        while (!_adsInitialized)
        {
            yield return _initWaitForSeconds;
        }

        // Sent last, so app_opened goes out only after AppsFlyer and ads both report ready.
        OnInit();
    }
    private bool _adsInitialized;
    private void InitializeAds()
    {
        OnAdManagerInitialize();
    }

    private void OnAdManagerInitialize()
    {
        _adsInitialized = true;
    }

    /// <summary>
    /// Must be positive: GetEpisode divides by it, and SendNormalLevelFinishTriggerpoint takes a
    /// modulus by it, which throws on zero.
    /// </summary>
    [SerializeField] private int levelsPerEpisode = 12;
    [SerializeField] private string firstRateLevel = "ML2";
    [SerializeField] private string secondRateLevel = "22";

    [SerializeField] private string _defaultDemoLastLevel;
    [SerializeField] private bool _isDemo;
    [SerializeField] private bool _forceFullContent;

    /// <summary>
    /// Demo players get the configured _defaultDemoLastLevel. When full content is forced or the
    /// full game is unlocked, the value comes from M.PP.GetLastLevel instead.
    /// </summary>
    public string DemoLastLevel => !_forceFullContent && !M.DM.ifFullGameUnlocked ?
        _defaultDemoLastLevel :
        M.PP.GetLastLevel();

    public bool IfHideFullContentInDemo => false;

    /// <summary>
    /// True only when _isDemo is set, full content is not forced and M.DM.ifFullGameUnlocked is
    /// false.
    /// </summary>
    public bool IsDemo => !_forceFullContent && !M.DM.ifFullGameUnlocked && _isDemo;

    public bool ShowServicesButton => true;

    public bool ShowFacebookButton => true;

    /// <summary>
    /// The support button follows C.PRIVACY_POLICY_ACCEPTED.
    /// </summary>
    public bool ShowSupportButton => C.PRIVACY_POLICY_ACCEPTED;

    public bool IfRequirePrivacyPolicy => true;

    public bool IfReplaceBriefingForDemoLastLevel => false;

    public bool ShowRestoreButton => false;

    /// <summary>
    /// Uses +=, so a second call would register every handler again and send each event twice.
    /// </summary>
    private void SubscribeToEvents()
    {
        M.EM.ContentLoaded += OnContentLoaded;
        M.EM.CreditsStarted += OnCreditsStarted;
        M.EM.CreditsFinished += OnCreditsFinished;
        M.EM.PlayerProfileSelected += OnPlayerProfileSelected;
        M.EM.PopupShow += OnPopupShow;
        M.EM.ScenePlayedFromPreviewPopup += OnScenePlayedFromPreviewPopup;
        M.EM.TimelineFinished += OnTimelineFinished;
        M.EM.TutorialFinished += OnTutorialFinished;
        M.EM.LevelStarted += OnLevelStarted;
        M.EM.LevelFinished += OnLevelFinished;
        M.EM.AchievementUnlocked += OnAchievementUnlocked;
        M.EM.LanguageChanged += OnLanguageChanged;
        M.EM.CollectiblePurchased += OnCollectiblePurchased;
        M.EM.HowToPlayClicked += OnHowToPlayClicked;
        M.EM.TimelineSkipped += OnTimelineSkipped;
        M.EM.DownloadPopupClosed += OnDownloadPopupClosed;
    }

    private void OnDownloadPopupClosed(string popupType, DownloadManager.DownloadType packageName, string connectionType, bool canceled)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("type", popupType);
        // ToString on the enum sends the member name as the package name.
        eventValues.Add("package_name", packageName.ToString());
        eventValues.Add("connection_type", connectionType);
        eventValues.Add("canceled", canceled.ToString());

        AppsFlyer.trackRichEvent("download_popup_closed", eventValues);
    }

    private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string levelID)
    {
        if (type == MainManager.ContentType.MainMenu)
        {
            obrario.Promotion.enforce(  obrario.PromotionEvent.MainMenu() );
        }
    }

    private void OnHowToPlayClicked()
    {
        var eventValues = new Dictionary<string, string>();

        AppsFlyer.trackRichEvent("how_to_play", eventValues);
    }

    private bool _endgameCredits;

    /// <summary>
    /// The flag is kept so OnCreditsFinished sends the post-credits promotion only when these were
    /// end-game credits.
    /// </summary>
    private void OnCreditsStarted(bool gameEndCredits)
    {
        _endgameCredits = gameEndCredits;

        if (_endgameCredits)
        {
            obrario.Promotion.enforce( obrario.PromotionEvent.GameEndPreCredits() );
        }
    }

    private void OnCreditsFinished()
    {
        if (_endgameCredits)
        {
            obrario.Promotion.enforce( obrario.PromotionEvent.GameEndPostCredits() );
        }
    }

    private void OnInit()
    {
        var eventValues = new Dictionary<string, string>();

        AppsFlyer.trackRichEvent("app_opened", eventValues);
    }

    private void OnLanguageChanged(C.SupportedLanguages oldLanguage, C.SupportedLanguages newLanguage)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("old", oldLanguage.ToString());
        eventValues.Add("new", newLanguage.ToString());

        AppsFlyer.trackRichEvent("set_language", eventValues);
    }

    private void OnPlayerProfileSelected(string playerName)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("player_name", playerName);

        AppsFlyer.trackRichEvent("player_Name", eventValues);
    }

    /// <summary>
    /// The check compares references, so only M.UI.scenePreviewPopup sends story_menu; every other
    /// popup sends nothing.
    /// </summary>
    private void OnPopupShow(Popup popup)
    {
        if (popup == M.UI.scenePreviewPopup)
        {
            var eventValues = new Dictionary<string, string>();

            AppsFlyer.trackRichEvent("story_menu", eventValues);
        }
    }

    /// <summary>
    /// The position is "before" for an intro and "after" otherwise, as computed in
    /// GetCutscenePosition.
    /// </summary>
    private void OnScenePlayedFromPreviewPopup(string levelName, LevelManager.TimelineType timelineType)
    {
        LevelSheet.LevelSheetData levelSheetData = M.MM.LevelSheet.rows[levelName];

        string levelNumber = "";
        levelNumber = GetLevelNumber(levelSheetData);

        string position = GetCutscenePosition(levelName, timelineType);
        string episode = GetEpisode(levelSheetData);
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("level", levelNumber);
        eventValues.Add("position", position);

        AppsFlyer.trackRichEvent("story_clicked", eventValues);
    }

    private void OnTutorialFinished(bool skipped)
    {
        // The level comes from M.LM.LevelID, the level currently loaded, because the event passes
        // no level name.
        LevelSheet.LevelSheetData levelSheetData = M.MM.LevelSheet.rows[M.LM.LevelID];

        string episode = GetEpisode(levelSheetData);

        string levelNumber = GetLevelNumber(levelSheetData);
        // Sent in lowercase, unlike the capitalized "True"/"False" that bool.ToString gives in
        // other events.
        string skippedString = skipped ? "true" : "false";
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("level", levelNumber);
        eventValues.Add("skipped", skippedString);

        AppsFlyer.trackRichEvent("tutorial_finished", eventValues);
    }

    private void OnAchievementUnlocked(Achievement achievement)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("achievement_name", achievement.title);

        AppsFlyer.trackRichEvent("achievement_unlocked", eventValues);
    }

    private void OnCollectiblePurchased(Collectible collectible, bool allPurchased)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("item", collectible.CollectibleName);

        AppsFlyer.trackRichEvent("metagame_purchase", eventValues);
    }

    private void OnLevelStarted(string levelName)
    {
        // Episode and level number are computed before the type check. For a type that is not
        // "TM", "" or "ML", they are computed but nothing is sent.
        LevelSheet.LevelSheetData levelSheetData = M.MM.LevelSheet.rows[levelName];

        string episode = GetEpisode(levelSheetData);
        string levelNumber = GetLevelNumber(levelSheetData);
        // Rows with an empty type are treated like "TM" and reported as a regular level.
        if (levelSheetData.type == "TM" || levelSheetData.type == "")
        {
            SendNormalLevelStartEvent(episode, levelNumber, "regular");
        }
        else if (levelSheetData.type == "ML")
        {
            SendCutsceneLevelStartEvent(episode, levelNumber);
        }
    }

    private void OnLevelFinished(string levelID)
    {
        // Same type split as OnLevelStarted, but each branch sends both an AppsFlyer event and a
        // promotion trigger.
        LevelSheet.LevelSheetData levelSheetData = M.MM.LevelSheet.rows[levelID];

        string episode = GetEpisode(levelSheetData);
        string levelNumber = GetLevelNumber(levelSheetData);

        if (levelSheetData.type == "TM" || levelSheetData.type == "")
        {
            SendNormalLevelFinishEvent(episode, levelNumber);
            // Send Triggerpoint Level End Event
            SendNormalLevelFinishTriggerpoint(episode, levelNumber);
        }
        else if (levelSheetData.type == "ML")
        {
            SendCutsceneLevelFinishEvent(episode, levelNumber);
            SendCutsceneLevelFinishTriggerpoint(episode, levelNumber);
        }
    }

    private void OnTimelineFinished(LevelManager.TimelineType tlt, Timeline tl, bool lastStepSkipped)
    {
        // Only Intro and Outro timelines are reported; any other timeline type sends nothing from
        // either handler.
        if (tlt == LevelManager.TimelineType.Intro || tlt == LevelManager.TimelineType.Outro)
        {
            // When the last step was skipped, nothing is sent from here. Only OnTimelineSkipped
            // reports a skip, with the step number it receives.
            if (!lastStepSkipped)
            {
                HandleStoryEvent(tlt, tl.CurrentStepNumber, false);
            }
        }
    }

    private void OnTimelineSkipped(LevelManager.TimelineType tlt, Timeline tl, int currentStepNumber)
    {
        if (tlt == LevelManager.TimelineType.Intro || tlt == LevelManager.TimelineType.Outro)
        {
            HandleStoryEvent(tlt, currentStepNumber, true);
        }
    }

    /// <summary>
    /// The level comes from M.LM.LevelID, not from the timeline. Rows of type "CS" send
    /// cinematic_finished, and every other type sends story_finished, with the same fields.
    /// </summary>
    private void HandleStoryEvent(LevelManager.TimelineType tlt, int stepNumber, bool ifSkipped)
    {
        string levelName = M.LM.LevelID;
        LevelSheet.LevelSheetData levelSheetData = M.MM.LevelSheet.rows[levelName];
        string levelNumber = "";
        levelNumber = GetLevelNumber(levelSheetData);
        string position = GetCutscenePosition(levelName, tlt);
        string episode = GetEpisode(levelSheetData);

        string skipped = ifSkipped ? "true" : "false";
        string storyStep = stepNumber.ToString();

        if(levelSheetData.type == "CS")
        {
            SendCinematicEvent(episode, levelNumber, position, skipped, storyStep);
        }
        else
        {
            SendStoryFinishedEvent(episode, levelNumber, position, skipped, storyStep);
        }
    }


    /// <summary>
    /// Outcomes are read from M.GM at finish time. The bool fields are sent as capitalized strings,
    /// such as "True".
    /// </summary>
    private void SendNormalLevelFinishEvent(string episode, string levelNumber)
    {
        bool hasEvent = M.GM.currentSideObjective != null;
        // The && short-circuit keeps Success from being read when there is no side objective;
        // has_event and event_achieved are then both False.
        bool eventAchieved = hasEvent && M.GM.currentSideObjective.Success;
        bool mouseFound = M.GM.CritterFound;
        int score = M.GM.score;

        int starsAchieved = M.GM.starsReached;
        // A level counts as won with at least one star, so 0 stars sends won=False.
        bool won = starsAchieved > 0;

        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("event_achieved", eventAchieved.ToString());
        eventValues.Add("has_event", hasEvent.ToString());
        eventValues.Add("level", levelNumber);
        eventValues.Add("level_type", "regular");
        eventValues.Add("mouse_found", mouseFound.ToString());
        eventValues.Add("score", score.ToString());
        eventValues.Add("stars_achieved", starsAchieved.ToString());
        eventValues.Add("won", won.ToString());

        AppsFlyer.trackRichEvent("level_played", eventValues);
    }

    /// <summary>
    /// Converts the global level number into a level within its episode. For example, "13" gives 13
    /// % 12 = 1, and "24" gives 0, which becomes 12.
    /// </summary>
    private void SendNormalLevelFinishTriggerpoint(string episode, string levelNumber)
    {
        int episodeValue = 1;
        // When parsing fails, int.TryParse writes 0 over the initial 1.
        int.TryParse(episode, out episodeValue);

        int levelValue = 1;
        int.TryParse(levelNumber, out levelValue);

        int levelWithinEpisode = levelValue % levelsPerEpisode;

        // Without this, the last level of every episode would map to 0 instead of
        // levelsPerEpisode.
        if (levelWithinEpisode == 0)
            levelWithinEpisode = levelsPerEpisode;

        var type = obrario.LevelType.kLevelStory;
        var ghLevel = new obrario.Level(episodeValue, levelWithinEpisode, type);

        // we track event for each level (beginning from 1 in it's world ) and world (beginning from 1) e.g. world 1 level 12 is the final level of the first episode
        if (M.GM.starsReached > 0)
        {
            obrario.Promotion.enforce(obrario.PromotionEvent.LevelEndWon(ghLevel));
        }
        else
        {
            obrario.Promotion.enforce(obrario.PromotionEvent.LevelEndLost(ghLevel));
        }
    }

    /// <summary>
    /// Unlike normal levels, the number is used as is, with no modulus. A cutscene level always
    /// sends LevelEndWon with the challenge type.
    /// </summary>
    private void SendCutsceneLevelFinishTriggerpoint(string episode, string levelNumber)
    {
        int episodeValue = 1;
        int.TryParse(episode, out episodeValue);

        int levelValue = 1;
        // GetLevelNumber always prefixes "ML" for this row type, so two characters are removed.
        // For example, "ML2" becomes "2", which parses to 2.
        levelNumber = levelNumber.Substring(2); //remove ML from id e.g. ML2
        int.TryParse(levelNumber, out levelValue);

        var type = obrario.LevelType.kLevelChallenge;
        obrario.Promotion.enforce(obrario.PromotionEvent.LevelEndWon(new obrario.Level(episodeValue, levelValue, type)));
    }

    private void SendCutsceneLevelFinishEvent(string episode, string levelNumber)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("level", levelNumber);

        AppsFlyer.trackRichEvent("interactive_cutscene_played", eventValues);
    }

    private void SendNormalLevelStartEvent(string episode, string levelNumber, string type)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("level", levelNumber);
        eventValues.Add("level_type", type);

        AppsFlyer.trackRichEvent("level_started", eventValues);
    }

    private void SendCutsceneLevelStartEvent(string episode, string levelNumber)
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("level", levelNumber);

        AppsFlyer.trackRichEvent("interactive_cutscene_started", eventValues);
    }

    private void SendStoryFinishedEvent(string episode, string levelNumber, string position, string skipped, string storyStep = "1")
    {
        SendCutsceneFinishedEvent("story_finished", episode, levelNumber, position, skipped, storyStep);
    }

    private void SendCinematicEvent(string episode, string levelNumber, string position, string skipped, string storyStep = "1")
    {
        SendCutsceneFinishedEvent("cinematic_finished", episode, levelNumber, position, skipped, storyStep);
    }

    /// <summary>
    /// Shared by the story and cinematic wrappers, which differ only in eventName. storyStep
    /// defaults to "1" when not given.
    /// </summary>
    private void SendCutsceneFinishedEvent(string eventName, string episode, string levelNumber, string position, string skipped, string storyStep = "1")
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("episode", episode);
        eventValues.Add("level", levelNumber);
        eventValues.Add("position", position);
        eventValues.Add("skipped", skipped);
        eventValues.Add("story_step", storyStep);

        AppsFlyer.trackRichEvent(eventName, eventValues);
    }

    /// <summary>
    /// Starts from levelOrder. "ML" rows get an "ML" prefix, so order 5 gives "ML5". "CS" rows
    /// named "0_1" give "0". Those named "0_2" take the levelOrder of the row named by
    /// M.PP.GetLastLevel. Other "CS" rows keep their own order.
    /// </summary>
    private string GetLevelNumber(LevelSheet.LevelSheetData levelSheetData)
    {
        string levelNumber = levelSheetData.levelOrder.ToString();

        if (levelSheetData.type == "ML")
        {
            levelNumber = "ML" + levelNumber;
        }
        else if (levelSheetData.type == "CS")
        {
            if (levelSheetData.level == "0_1")
            {
                levelNumber = "0";
            }
            else if (levelSheetData.level == "0_2")
            {
                // The level name from M.PP.GetLastLevel must be a key in the level sheet rows for
                // this lookup.
                string lastLevelName = M.PP.GetLastLevel();
                levelNumber = M.MM.LevelSheet.rows[lastLevelName].levelOrder.ToString();
            }
        }

        return levelNumber;
    }

    /// <summary>
    /// An Intro returns "before", except for level "0_2", which always returns "after", as does
    /// every Outro.
    /// </summary>
    private string GetCutscenePosition(string levelName, LevelManager.TimelineType timelineType)
    {
        bool isFinalLevel = levelName == "0_2"; //just in case if there will be final level intro in player data;

        if (timelineType == LevelManager.TimelineType.Intro && !isFinalLevel)
            return "before";
        else
            return "after";
    }

    /// <summary>
    /// The episode is levelOrder divided by levelsPerEpisode, rounded up. With 12 per episode,
    /// order 12 gives 1, order 13 gives 2 and order 0 gives 0.
    /// </summary>
    private string GetEpisode(LevelSheet.LevelSheetData levelSheetData)
    {
        int levelOrder = levelSheetData.levelOrder;
        // An "ML" row takes the order of the level named by M.PP.GetPreviousLevel, so it falls in
        // the same episode as that level.
        if (levelSheetData.type == "ML")
        {
            string previousLevelName = M.PP.GetPreviousLevel(levelSheetData.level);
            levelOrder = M.MM.LevelSheet.rows[previousLevelName].levelOrder;
        }

        int episode = Mathf.CeilToInt((float)levelOrder / (float)levelsPerEpisode);

        return episode.ToString();
    }

    public void HandleDemoEnd(MainManager.ContentType sourceContentType)
    {
        ShowPayWall(sourceContentType);
    }

    /// <summary>
    /// The texts come from M.LANG keys. The retry and cancel actions are passed through to the
    /// confirmation popup unchanged.
    /// </summary>
    private void ShowOfflinePopup(System.Action retryCallback, System.Action cancelCallback)
    {
        string title = M.LANG["ui_download_error_header"];
        string message = M.LANG["ui_download_error_noconnection"];
        var okButtonText = M.LANG["ui_retry"];
        var cancelButtonText = M.LANG["CANCEL"];

        M.UI.confirmationPopup.Open(retryCallback, cancelCallback, title, message, okButtonText, cancelButtonText);
    }

    /// <summary>
    /// Static, so it is shared by all instances. Update and the offline cancel action read it after
    /// the paywall or popup closes.
    /// </summary>
    private static MainManager.ContentType _paywallSourceContent = MainManager.ContentType.MainMenu;
    private void ShowPayWall(MainManager.ContentType sourceContentType)
    {
        _paywallSourceContent = sourceContentType;

        // The offline popup appears only after the global id has been fetched. Retry calls
        // ShowPayWall again with the same source, and cancel plays the map menu.
        if (DownloadManager.NoConnectionDetected && _globalIdFetched)
        {
            ShowOfflinePopup(() => ShowPayWall(sourceContentType), () => M.MM.PlayContent(MainManager.ContentType.MapMenu, _paywallSourceContent, true));
            return;
        }

        string paywallFrom = "";
        // Maps the source to the "from" value. GamePlay gives "level", MapMenu gives "map_scene",
        // and MainMenu or any other value gives "main_menu".
        switch (sourceContentType)
        {
            case MainManager.ContentType.MainMenu:
                paywallFrom = "main_menu";
                break;
            case MainManager.ContentType.MapMenu:
                paywallFrom = "map_scene";
                break;
            case MainManager.ContentType.GamePlay:
                paywallFrom = "level";
                break;
            default:
                paywallFrom = "main_menu";
                break;
        }

        // The paywall_shown event below is sent right after this call returns, without waiting for
        // the close callback.
        obrario.Vending.showPayWall(_payWallClosedCallback);

        var eventValues = new Dictionary<string, string>();
        eventValues.Add("from", paywallFrom);

        AppsFlyer.trackRichEvent("paywall_shown", eventValues);
    }

    /// <summary>
    /// Only a canceled paywall triggers the PayWallCancel promotion. Every close, canceled or not,
    /// sets _paywallClosed so Update can act on it.
    /// </summary>
    void _payWallClosedCallback(bool canceled)
    {
        if (canceled)
        {
            // Update promotion state when pay wall is canceled
            var callback = new obrario.Promotion.ClosedCallbackDelegate(_promotionClosedCallback);
            obrario.Promotion.enforce( obrario.PromotionEvent.PayWallCancel(), callback );
        }

        _paywallClosed = true;
    }

    void _promotionClosedCallback()
    {
    }

    public void OpenSupport()
    {
    }

    public void HandleServicesButtonClick()
    {
    }

    bool _GHOSAppOpened;
    /// <summary>
    /// Calls OpenGHOSPage only while _GHOSAppOpened is false, then yields once.
    /// </summary>
    private IEnumerator TryOpenGHOSApp()
    {
        if (!_GHOSAppOpened)
        {
            OpenGHOSPage();
        }

        yield return null;
    }

    private void OpenGHOSPage()
    {
        // Enforces a LevelEndWon promotion for a fixed bonus-type level, not for a level from the
        // sheet.
        obrario.Promotion.enforce(obrario.PromotionEvent.LevelEndWon(new obrario.Level(50, 50, obrario.LevelType.kLevelBonus)));
    }

    private const string FACEBOOK_URL = "https://www.facebook.com/ExampleStudioPage/";

    public void OpenFacebook()
    {
        Application.OpenURL(FACEBOOK_URL);
    }

    private const string APPSFLYER_DEVKEY = "YOUR_APPSFLYER_DEV_KEY";

    public MainManager.ContentType GetPrivacyPolicyContent()
    {
        return MainManager.ContentType.MainMenu;
    }

    [SerializeField] private PrivacyPolicyPopup.LinkButtonParams[] privacyPolicyParams;

    public PrivacyPolicyPopup.LinkButtonParams[] GetPrivacyPolicyPopupParams()
    {
        return privacyPolicyParams;
    }

    /// <summary>
    /// Holds UnavailableOther until the dependency check finishes and overwrites it.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    [SerializeField] private string crashlyticsVersion;
    [SerializeField] private bool sendTestCrashEventsOnInit;
    private bool appsflyerInitialized;

    /// <summary>
    /// ContinueWithOnMainThread runs the continuation on Unity's main thread, so the Firebase setup
    /// and any logging happen there.
    /// </summary>
    private void InitializeCrashlytics()
    {
        // Check that Firebase dependencies have been resolved.
        Firebase.Extensions.TaskExtension.ContinueWithOnMainThread(Firebase.FirebaseApp.CheckAndFixDependenciesAsync(), task =>
        {
            // task.Result holds the status that CheckAndFixDependenciesAsync finished with. Only
            // Available goes on to set up Firebase.
            dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                // Initialize Firebase to start the Crashlytics SDK.
                InitializeFirebase();

                // Perform all Crashlytics actions (as a test)
                if (sendTestCrashEventsOnInit)
                {
                    PerformCrashActions();
                }
            }
            else
            {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
    }

    bool firebaseInitialized;
    private void InitializeFirebase()
    {
        // Reading DefaultInstance makes the default FirebaseApp if it does not exist yet, which
        // starts Crashlytics.
        var app = Firebase.FirebaseApp.DefaultInstance;

        // Set a flag here to indicate whether Firebase is ready to use by your app.
        firebaseInitialized = true;
    }

    /// <summary>
    /// Order matters: the log, key and user id are recorded first, because ThrowUncaughtException
    /// ends the method with an exception.
    /// </summary>
    void PerformCrashActions()
    {
        WriteCustomLog("This is a log message.");
        SetCustomKey("MyKey", "TheValue");
        SetUserID("SomeUserId");
        LogCaughtException();
        ThrowUncaughtException();
    }

    public void WriteCustomLog(string s)
    {
        Firebase.Crashlytics.Crashlytics.Log(s);
    }

    public void SetCustomKey(string key, string value)
    {
        Firebase.Crashlytics.Crashlytics.SetCustomKey(key, value);
    }

    public void SetUserID(string id)
    {
        Firebase.Crashlytics.Crashlytics.SetUserId(id);
    }

    /// <summary>
    /// The exception is thrown and caught so it carries a stack trace when Crashlytics records it
    /// as a non-fatal error.
    /// </summary>
    public void LogCaughtException()
    {
        try
        {
            throw new System.InvalidOperationException("This exception should be caught");
        }
        catch (System.Exception e)
        {
            Firebase.Crashlytics.Crashlytics.LogException(e);
        }
    }

    public void ThrowUncaughtException()
    {
        throw new System.InvalidOperationException("Uncaught exception created from UI.");
    }

    /// <summary>
    /// Reports the serialized crashlyticsVersion under the key "version".
    /// </summary>
    private void SendCrashlyticsEvent()
    {
        var eventValues = new Dictionary<string, string>();
        eventValues.Add("version", crashlyticsVersion);

        AppsFlyer.trackRichEvent("firebase_crashlytics_initialized", eventValues);
    }

    public void RestorePurchases()
    {
        obrario.Vending.restorePurchases();
    }

    /// <summary>
    /// Runs every frame but does nothing until a paywall close has been flagged.
    /// </summary>
    private void Update()
    {
        if (!_paywallClosed)
            return;

        // Paywalls opened from gameplay go to the map menu. From any other source, only the
        // curtain is hidden.
        if(_paywallSourceContent == MainManager.ContentType.GamePlay)
        {
            M.MM.PlayContent(MainManager.ContentType.MapMenu, _paywallSourceContent, true);
        }
        else
        {
            M.UI.curtain.gameObject.SetActive(false);
        }

        // Cleared after handling, so one paywall close leads to one transition.
        _paywallClosed = false;
    }

    /// <summary>
    /// Sets the flag that InitCoroutine waits on before it initializes ads.
    /// </summary>
    public void OnTrackerInitialized()
    {
        appsflyerInitialized = true;
    }
}
