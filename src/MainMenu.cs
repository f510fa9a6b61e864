using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine;
using Spine.Unity;

/// <summary>
/// Main menu displaying profile, play, settings and publishing buttons
/// </summary>
public class MainMenu : Menu
{

#pragma warning disable 0649

        /// <summary>
        /// Welcome text label
        /// </summary>
        public Text welcomeText;

        /// <summary>
        /// Player name text label
        /// </summary>
        public Text playerName;

        /// <summary>
        /// Logo image
        /// </summary>
        public GameObject logo;

		/// <summary>
        /// Button changes player profile
        /// </summary>
        public Button changeProfileButton;

        /// <summary>
        /// Button enters Location page
        /// </summary>
        public Button playButton;

        /// <summary>
        /// Button opens settings pop-up
        /// </summary>
        public Button settingsButton;

        /// <summary>
        /// Purchase CTA button (activated for demo version)
        /// </summary>
        public Button purchaseButton;

		/// <summary>
        /// Button opens Change language popup (deprecated)
        /// </summary>
        public Button languageButton;

    /// <summary>
    /// Button opens publisher's other apps page
    /// </summary>
    public Button publisherServicesButton;

#pragma warning restore 0649

    /// <summary>
    /// Butttons actions initialisation
    /// </summary>
    void Start()
	{
		// Listeners are added once in Start, not in Init, because Init runs again on every Enable.
		changeProfileButton.onClick.AddListener(M.UI.changeProfilePopup.Open);
		settingsButton.onClick.AddListener(M.UI.settingsPopup.Open);
		purchaseButton.onClick.AddListener(() => 
		{
			M.CFG.publishingManager.HandleDemoEnd(MainManager.ContentType.MainMenu);
		});
        publisherServicesButton.onClick.AddListener(M.CFG.publishingManager.HandleServicesButtonClick);
	}

	/// <summary>
	/// Initialisation
	/// </summary>
	public override void Init()
    {
	    UpdateProfile();
        // Until privacy consent is given, only the logo and settings stay reachable and the
        // consent popup opens.
        playButton.gameObject.SetActive(C.PRIVACY_POLICY_ACCEPTED);
        changeProfileButton.gameObject.SetActive(C.PRIVACY_POLICY_ACCEPTED);
        welcomeText.gameObject.SetActive(C.PRIVACY_POLICY_ACCEPTED);
        playerName.gameObject.SetActive(C.PRIVACY_POLICY_ACCEPTED);
        // The language button is always hidden here.
        languageButton.gameObject.SetActive (false);
        publisherServicesButton.gameObject.SetActive(C.PRIVACY_POLICY_ACCEPTED && M.CFG.publishingManager.ShowServicesButton);
        purchaseButton.gameObject.SetActive(C.PRIVACY_POLICY_ACCEPTED && M.CFG.publishingManager.IsDemo);
        logo.gameObject.SetActive(true);
        if (!C.PRIVACY_POLICY_ACCEPTED)
        {
            M.UI.privacyPolicyPopup.Open(M.CFG.publishingManager.GetPrivacyPolicyPopupParams());
        }
    }

    /// <summary>
    /// Choose different profile click event handler
    /// </summary>
    public void OnClickOpenProfile()
    {
        M.UI.changeProfilePopup.Open();
    }

    /// <summary>
    /// Create another profile click event handler
    /// </summary>
    public void OnClickNewProfile()
    {
        M.UI.newProfilePopup.Open();
    }

    /// <summary>
    /// Refresh player profile label
    /// </summary>
    public void UpdateProfile()
    {
	    string currentName = M.PP.GetCurrentName ();
	    // "#blank_slot_name" marks an unnamed slot; a translated default name is shown in its
	    // place.
	    if (currentName == "#blank_slot_name") {
		    currentName = M.LANG ["default_player_name"];
	    }
	    playerName.text = M.LANG.ReplaceInTranslation("ui_name", "[name]", currentName);
    }

    /// <summary>
    /// Open settings click event handler
    /// </summary>
    public void OnClickOpenSettings()
    {
        M.UI.settingsPopup.Open();
    }

    /// <summary>
    /// Enter locations handler
    /// </summary>
    public void OnClickPlay()
    {
        StartCoroutine(PlayTransition());
    }

    /// <summary>
    /// Plays transition animation from the main menu to the map
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayTransition()
    {
        GameObject animationObject = GameObject.Find("MainMenuAnimation");
        if (animationObject != null)
        {
            SkeletonAnimation skele = animationObject.GetComponent<SkeletonAnimation>();
            // The transition length comes from the Spine animation so the menu switch waits
            // exactly for it; the lookup expects a "signToCity" animation to exist.
            Spine.Animation transition = skele.skeletonDataAsset.GetSkeletonData(true).Animations.Find((Spine.Animation a) => a.Name == "signToCity");
            float animDuration = transition.Duration;
            skele.AnimationState.SetAnimation(0, transition, false);

            // Menu controls are hidden while the animation plays so they cannot be clicked
            // mid-transition.
            playButton.gameObject.SetActive(false);
            changeProfileButton.gameObject.SetActive(false);
            welcomeText.gameObject.SetActive(false);
            playerName.gameObject.SetActive(false);
            logo.gameObject.SetActive(false);
            languageButton.gameObject.SetActive(false);
            publisherServicesButton.gameObject.SetActive(false);
            purchaseButton.gameObject.SetActive(false);

            Animator backgroundAnimator = null;
            MenuBackground backgroundScript = FindObjectOfType<MenuBackground>();
            if (backgroundScript != null)
            {
                backgroundAnimator = backgroundScript.transitionAnimator;
            }
            if (backgroundAnimator != null)
            {
                backgroundAnimator.SetTrigger("transition_trigger");
            }

            yield return new WaitForSeconds(animDuration);
        }
        // With no "MainMenuAnimation" object the switch to the map happens at once.
        M.MM.SetContentType = MainManager.ContentType.MapMenu;
        M.UI.ShowMenu(MainManager.ContentType.MapMenu, MainManager.ContentType.MainMenu);
        M.UI.ShowBackground(MainManager.ContentType.MapMenu, MainManager.ContentType.MainMenu);
    }

    public override void Enable()
    {
        base.Enable();
        // A consented player with an unnamed slot is made to name it, opened in first-profile mode
        // so no new-profile content starts.
        if (C.PRIVACY_POLICY_ACCEPTED && M.PP.GetCurrentName() == "#blank_slot_name")
        {
            M.UI.newProfilePopup.Open(true);
        }
    }
}
