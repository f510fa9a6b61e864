using UnityEngine;
using Root;
using UnityEngine.SceneManagement;

// Class storing configuration for whole app.
// Sets values from config spreadsheet into DebugModeManager.
public class MainConfig : MonoBehaviour
{
    #region Build Config
    [HeaderAttribute("Build Config")]
    public string mainDocument = "";
    public string mainWorksheet = "Main";
    public string levelsWorksheet = "Levels";
    public string balanceWorksheet = "Balance";
    #endregion

    public bool debugMode; // Is debug mode on?
    public bool onlineMode;
    public bool useAccessToken; // Is OAuth neccessary?
    public string accessToken; // Used by google API

    [SerializeField] private bool showSplashScreen = true; // Is splash screen with baits shown before start?
    [SerializeField] private bool showEnvironment = true; // For debugging the game without waiting for environments to load.
    [SerializeField] private bool _enableAchievements = true; // Are achievements active?
    [SerializeField] private bool _enableCollectibles = true; // Are collectibles active?
    [SerializeField] private bool _enableScenePreview = true;
    [SerializeField] private string _collectiblesRequiredLevel; // Required level to unlock ability of collecting collectibles.
    [SerializeField] private bool showMissingTranslationSign = true; // Show sign around unfound translation terms?
    [SerializeField] private bool showTranslationSign = false; // Show character between terms fetched from translation database for testing purposes?
    [SerializeField] private string missingTranslationSign = "#"; // Sign to suround unfound translation terms.
    [SerializeField] private string translationSign = "%"; // Sign to surround translated term for testing purposes.
    /// <summary>
    /// In seconds; read through OutroDelay and not copied into C.
    /// </summary>
    [SerializeField] private float _outroDelay = 3f; // Delay between last dialog and closing contract.
    /// <summary>
    /// In seconds; copied into C.LOADING_SCREEN_MIN_TIME by Init.
    /// </summary>
    [SerializeField] private float loadingScreenMinTime = 3f; // If loading happens too fast, orderPopup panel is showing bad management pretending that it is transition panel.
    
    public string[] projectLoadingScreenHints; // Hints in project loading screen
    public HowToPlayPanel.HowToPlayHint[] howToPlayHints; // Hints in How to play panel.
    public bool useController;
    [SerializeField] private bool _disableHintsAfterCertainLevel;
    [SerializeField] private string _lastLevelWithHints;
    #region Asset Bundle Download Config
    [HeaderAttribute("Asset Bundle Download Config")]
    [SerializeField] private string _versionNumberString;
    [SerializeField] private string _externalBundleHostURL;
    [SerializeField] private bool _requireDemoDownload;
    [SerializeField] private string _sampleContentThresholdLevel;
    /// <summary>
    /// Sizes are in bytes and unsigned, so they cannot be negative.
    /// </summary>
    [SerializeField] private ulong _demoDownloadByteSize;
    [SerializeField] private bool _requireFullDownload;
    [SerializeField] private string _demoContentThresholdLevel;
    [SerializeField] private ulong _fullDownloadByteSize;
    #endregion

    #region  Properties
    public float OutroDelay => _outroDelay;
    public bool DisableHintsAfterCertainLevel => _disableHintsAfterCertainLevel;
    public string LastLevelWithHints => _lastLevelWithHints;
    public string VersionString => _versionNumberString;
    public string ExternalBundleHostURL => _externalBundleHostURL;
    public bool RequireDemoDownload => _requireDemoDownload;
    public string SampleContentThresholdLevel => _sampleContentThresholdLevel;

    public ulong DemoDownloadSize => _demoDownloadByteSize;
    public bool RequireFullDownload => _requireFullDownload;
    public string DemoContentThresholdLevel => _demoContentThresholdLevel;
    public ulong FullDownloadSize => _fullDownloadByteSize;
    #endregion

// Initializes debug manager with values from config spreadsheet.
    public void Init()
    {
        // Without the manager object the app was not started from its first scene, so scene 0 is
        // reloaded and nothing below runs.
        if (M.MM == null)
        {
            SceneManager.LoadScene(0);
            return;
        }

        // initialize static instance of config handler
        MainManager.Config = this;

        // set values to debug manager
        C.IF_DEBUG_MODE = debugMode;
        C.IF_ONLINE_MODE = onlineMode;
        C.IF_ENABLE_ACHIEVEMENTS = _enableAchievements;
        C.IF_ENABLE_COLLECTIBLES = _enableCollectibles;
        C.IF_ENABLE_SCENE_PREVIEW = _enableScenePreview;
        C.COLLECTIBLES_REQUIRED_LEVEL = _collectiblesRequiredLevel;
        C.IF_SHOW_SPLASHSCREEN = showSplashScreen;
        C.IF_SHOW_ENVIRONMENT = showEnvironment;
        C.IF_SHOW_TRANSLATION = showTranslationSign;
        C.IF_SHOW_MISSING_TRANSLATION = showMissingTranslationSign;
        C.MISSING_TRANSLATION_SIGN = missingTranslationSign;
        C.TRANSLATION_SIGN = translationSign;
        C.LOADING_SCREEN_MIN_TIME = loadingScreenMinTime;

        // Runs last, so the debug manager starts with every flag above already set.
        M.DM.Init();
    }
}
