/*
 * Drives the map screen's buttons and popups. Init initialises the level, briefing and location
 * popups, and Start wires the buttons once. Enable runs on each showing: it sets button visibility
 * from feature flags and profile progress and closes leftover popups. Then base Enable reactivates
 * the menu and reruns Init, and the notification badges are refreshed. currentEnviroName is shared
 * with LevelMenuBackground, which reads and writes it.
 */
using UnityEngine.UI;

public class MapMenu : Menu
{
    public Popup levelPopup;
    public BriefingPopup briefingPopup;
    public LocationPopup locationPopup;

    public Button levelPopupButton;
    public Button mainMenuButton;
    public Button collectiblesButton;
    private Notification _collectiblesNotification;
    public Button achievementsButton;
    private Notification _achievementsNotification;
    public Button debugButton;
    public Button scenePreviewButton;

    /// <summary>
    /// Name of the environment GameObject currently shown; resolved by GetCurrentEnviro.
    /// </summary>
    public string currentEnviroName;

    public override void Init()
    {
        levelPopup.Init();
        briefingPopup.Init();
        locationPopup.Init();
    }

    public void Start()
    {
        if (levelPopupButton != null)
        {
            levelPopupButton.onClick.AddListener(levelPopup.Open);
        }

        // The main-menu button opens the settings popup rather than leaving the map.
        mainMenuButton.onClick.AddListener(()=> 
        {
			M.UI.settingsPopup.Open();
        });

        collectiblesButton.onClick.AddListener(() =>
        {
            // Clicking opens the collectibles content and stops its badge.
            M.MM.PlayContent(MainManager.ContentType.Collectibles, MainManager.ContentType.MapMenu, true);
            StopNotification(collectiblesButton, _collectiblesNotification);
        });
        
		achievementsButton.onClick.AddListener(()=>
		{
			// The button toggles the achievements popup.
			if (M.UI.achievementsPopup.isOpen)
			{
                M.UI.achievementsPopup.Close();
			}
			else
			{
				M.UI.achievementsPopup.Open();
			}
            StopNotification(achievementsButton, _achievementsNotification);
		});
        
        scenePreviewButton.onClick.AddListener(() =>
        {
            M.UI.scenePreviewPopup.Open();
        });
	}

	public override void Enable()
    {
        // Shown only when achievements are enabled and at least one is unlocked.
        if(C.IF_ENABLE_ACHIEVEMENTS && M.PP.GetUnlockedAchievements().Count > 0)
        {
            achievementsButton.gameObject.SetActive(true);
        }
        else
        {
            achievementsButton.gameObject.SetActive(false);
        }

        PlayerProfile.LevelData firstLevelData = M.PP.GetLevelData(C.COLLECTIBLES_REQUIRED_LEVEL);
        // A missing profile entry counts as completed, so collectibles then depend only on the
        // feature flag.
        bool firstLevelCompleted = firstLevelData == null || firstLevelData.completed;

        if (C.IF_ENABLE_COLLECTIBLES & firstLevelCompleted)
        {
            collectiblesButton.gameObject.SetActive(true);
        }
        else
        {
            collectiblesButton.gameObject.SetActive(false);
        }
        
        scenePreviewButton.gameObject.SetActive(C.IF_ENABLE_SCENE_PREVIEW && M.DWM.HasCurrentFullAssets());

        debugButton.gameObject.SetActive(C.IF_DEBUG_MODE);
        levelPopupButton.gameObject.SetActive(C.IF_DEBUG_MODE);
        // Popups left open from an earlier visit are closed before the menu is shown again.
        levelPopup.Close(true);
        briefingPopup.Close(true);
        base.Enable();
        // Runs after base Enable so the badges reflect the current profile. Example: 5 unlocked
        // and 3 seen achievements gives 2, which is above 0, so the badge starts.
        HandleNotifications();
    }

    private void HandleNotifications()
    {
        if (C.IF_ENABLE_ACHIEVEMENTS && M.PP.GetUnlockedAchievements().Count > 0)
        {
            HandleButtonNotification(achievementsButton, _achievementsNotification, M.PP.GetUnlockedAchievements(false).Count - M.PP.GetSeenAchievements(false).Count > 0);
        }

        PlayerProfile.LevelData firstLevelData = M.PP.GetLevelData(C.COLLECTIBLES_REQUIRED_LEVEL);
        bool firstLevelCompleted = firstLevelData == null || firstLevelData.completed;

        if (C.IF_ENABLE_COLLECTIBLES & firstLevelCompleted)
        {
            // Example: cheapest price 100 with 120 coins starts the badge; with 80 coins it stops.
            HandleButtonNotification(collectiblesButton, _collectiblesNotification, M.PP.GetCheapestCollectiblePrice() <= M.PP.GetCoins());
        }
    }

    public LevelMenuEnvironment GetCurrentEnviro()
    {
        LevelMenuEnvironment currentEnviro = null;
        // GameObject.Find returns null for inactive or missing objects, so callers must handle
        // null.
        var enviroObject = UnityEngine.GameObject.Find(currentEnviroName);
        if (enviroObject != null)
        {
            currentEnviro = enviroObject.GetComponent < LevelMenuEnvironment>();
        }
        return currentEnviro;
    }

    private void HandleButtonNotification(Button button, Notification notification, bool condition)
    {
        //temporary double check since it looks like notification is actually missing sometimes
        if (notification == null)
        {
            // The component found here stays in the parameter only, so the lookup repeats on every
            // call.
            notification = button.GetComponent<Notification>();
        }

        if (notification == null)
        {
            return;
        }

        if (condition)
        {
            notification.StartNotification();
        }
        else
        {
            notification.StopNotification();
        }
    }

    private void StopNotification(Button button, Notification notification)
    {
        //temporary double check since it looks like notification is actually missing sometimes
        if (notification == null)
        {
            notification = button.GetComponent<Notification>();
        }

        if (notification == null)
        {
            return;
        }

        notification.StopNotification();
    }
}
