/*
 * Controls the in-level menu: two HUD layouts, the objective panels, the skip and menu buttons,
 * and which of these show in cutscene and gameplay modes. Init must run before ResizeHUDs does
 * anything, since it captures each HUD's original size and sets Initialized. Visibility is kept as
 * a flag plus the selected HUD. SetVisibleHUD activates at most the selected HUD, and only while
 * the flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameMenu : Menu
{
    public SummaryPopup summaryMenu;

    public HUD hudVertical;
    public HUD hudHorizontal;
    public ObjectivesUI objectives;
    public ObjectivesUI ingameBriefing;
    public HUD currentHUD;
    private bool _currentVisabilityHUD;

    public Popup dayEndPopup;

    public Button skipButton;
    public Button menuButton;

    private bool _initialized;
    public bool Initialized { get { return _initialized; } }

    private void Start() {
        skipButton.onClick.AddListener(() => M.LM.SkipCurrentTimeline(true, false));
        menuButton.onClick.AddListener(() => M.UI.settingsPopup.Open());
    }

    public override void Init()
    {
        hudHorizontal.Init();
        hudVertical.Init();
        
        _currentVisabilityHUD = true;
        currentHUD = hudHorizontal;
        
        base.Init();
        M.UI.summaryPopup.Close(true);

        objectives.Init(null,true, true);
        ingameBriefing.Init(null, true,true);
        dayEndPopup.Init();
        _initialized = true;
    }

    protected override void InitCamera()
    {

    }

    public void StartLevelCutscene(bool instant = true, bool showCutsceneUI = true, bool resetCamera = true)
    {
        // The camera manager gets a callback that hides the HUD. The level cutscene shows both the
        // skip and menu buttons and hides the objectives.
        M.UI.cameraManager.InitCutsceneCalculation(instant, () => SetVisibleHUD(false), resetCamera);
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(true);
        }
        if(menuButton != null)
        {
            menuButton.gameObject.SetActive(true);
        }

        if (objectives != null)
        {
            objectives.Hide();
        }
    }

    public void StartGameplay(bool instant = true)
    {
        // Gameplay shows the HUD at once and hides both buttons. The game cutscene below shows
        // only the skip button, and the mystery location shows both buttons.
        M.UI.cameraManager.InitIngameCalculation(instant, null);
        SetVisibleHUD(true);
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(false);
        }
        if (menuButton != null)
        {
            menuButton.gameObject.SetActive(false);
        }
    }

    public void StartGameCutscene(bool instant = true)
	{
        M.UI.cameraManager.InitCutsceneCalculation(instant, () => SetVisibleHUD(false), true);
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(true);
        }
        if (menuButton != null)
        {
            menuButton.gameObject.SetActive(false);
        }
    }
    
    public void StartMysteryLocation(bool instant = true)
	{
        M.UI.cameraManager.InitCutsceneCalculation(instant, () => SetVisibleHUD(false), true);
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(true);
        }
        if (menuButton != null)
        {
            menuButton.gameObject.SetActive(true);
        }
    }

    public void ShowHudVerticalLeft(int sizeX = 0)
    {
        currentHUD = hudVertical;
        SetVisibleHUD();
    }

    public Vector2 GetHudVerticalSizeForScale()
    {
        return hudVertical.RectTransform.rect.size;
    }

    public void ShowHudHorrizontalBottom(int size_y)
    {
        currentHUD = hudHorizontal;
        SetVisibleHUD();
    }

    public float GetHorrizontalHeight()
    {
        // Takes the horizontal HUD's top offset less 2 units and converts it with the HUD's
        // transform into a world-space height.
        return hudHorizontal.RectTransform.TransformVector(new Vector3(0, hudHorizontal.RectTransform.offsetMax.y - 2, 0)).y;
    }

    public void SetVisibleHUD(bool value)
    {
        _currentVisabilityHUD = value;
        SetVisibleHUD();
    }

    private void SetVisibleHUD()
    {
        hudHorizontal.gameObject.SetActive(_currentVisabilityHUD && currentHUD == hudHorizontal);
        hudVertical.gameObject.SetActive(_currentVisabilityHUD && currentHUD == hudVertical);
    }

    public override void Disable(System.Action onFinish = null)
    {
        base.Disable(onFinish);

       // The briefing panel is hidden after the base disable step.
       ingameBriefing.gameObject.SetActive(false);
    }

    public void ResizeHUDs(int additionalWidth, int additionalHeight)
    {
        if (!Initialized)
        {
            return;
        }

        // A sizeDelta component of 0 keeps that axis equal to the anchored area. So only the
        // vertical HUD's width and the horizontal HUD's height change, each to its original size
        // plus the extra amount.
        hudVertical.RectTransform.sizeDelta = new Vector2(hudVertical.OriginalWidth + additionalWidth, 0);
        hudHorizontal.RectTransform.sizeDelta = new Vector2(0, hudHorizontal.OriginalHeight + additionalHeight);
    }
}
