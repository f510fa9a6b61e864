/*
 * Finds each config component in the loaded scene with FindObjectOfType, stores it in its field
 * and calls its Init when it is found. mainConfig is looked up first, and publishingManager is
 * taken from the same GameObject. Achievements are initialised only when C.IF_ENABLE_ACHIEVEMENTS
 * is set. languageConfig and balanceConfig are only looked up, not initialised.
 */
using UnityEngine;

public class ConfigManager : MonoBehaviour
{
    public AchievementsConfig achievementConfig;
    public ClipSet            animationSoundConfig;
    public MainConfig         mainConfig;
    public UIConfig           UIConfig;
    public StoryAchievementsConfig storyAchievementsConfig;
    public CameraConfig       cameraConfig;
    public AnimatorConfig     animatorConfig;
    public ThemeConfig themeConfig;
    public UITutorialConfig   uiTutorialConfig;
    public BalanceConfig      balanceConfig;
    public LanguageConfig     languageConfig;
    public IPublishingManager publishingManager;

    /// <summary>
    /// Every field is reassigned here, so values set in the inspector are replaced by scene
    /// lookups, and become null where nothing is found.
    /// </summary>
    public void Init()
    {
        // find config files
        mainConfig = FindObjectOfType<MainConfig>();
        if (mainConfig != null)
        {
            mainConfig.Init();
        }
        // Read as an interface component on mainConfig's GameObject.
        publishingManager = mainConfig.GetComponent<IPublishingManager>();
        languageConfig    = FindObjectOfType<LanguageConfig>();

        achievementConfig = FindObjectOfType<AchievementsConfig>();
        // A found achievements config is left uninitialised while C.IF_ENABLE_ACHIEVEMENTS is off.
        if (achievementConfig != null && C.IF_ENABLE_ACHIEVEMENTS)
        {
            achievementConfig.Init();
        }

        animationSoundConfig = FindObjectOfType<ClipSet>();
        if (animationSoundConfig != null)
        {
            animationSoundConfig.Init();
        }

        UIConfig = FindObjectOfType<UIConfig>();
        if (UIConfig != null)
        {
            UIConfig.Init();
        }

        storyAchievementsConfig = FindObjectOfType<StoryAchievementsConfig>();
        if (storyAchievementsConfig != null)
        {
            storyAchievementsConfig.Init();
        }

        cameraConfig = FindObjectOfType<CameraConfig>();
        if (cameraConfig != null)
        {
            cameraConfig.Init();
        }

        animatorConfig = FindObjectOfType<AnimatorConfig>();
        if (animatorConfig != null)
        {
            animatorConfig.Init();
        }

        themeConfig = FindObjectOfType<ThemeConfig>();
        if (themeConfig != null)
        {
            themeConfig.Init();
        }
        uiTutorialConfig = FindObjectOfType<UITutorialConfig>();
        if (uiTutorialConfig != null)
        {
            uiTutorialConfig.Init();
        }

        // Found but not initialised here.
        balanceConfig = FindObjectOfType<BalanceConfig>();
    }
}
