/*
 * Supplies a publishing setup with most platform features off: the services, support and restore
 * buttons are hidden, no privacy policy is required, and the support, services, restore and
 * tracker calls do nothing. Demo behaviour comes from inspector fields: a non-empty last demo
 * level makes the build a demo, and at demo end the game plays the outro cutscene or, if
 * configured, the paywall.
 */
using UnityEngine;

public class DefaultPublishingManager : MonoBehaviour, IPublishingManager
{
    [SerializeField]
    protected string _demoLastLevel;

    [SerializeField]
    private bool _ifReplaceDemoLastLevelBriefing;

    [SerializeField]
    protected bool _hideFullContentInDemo;

    [SerializeField]
    private bool _showFabookButton;

    [SerializeField]
    private PrivacyPolicyPopup.LinkButtonParams[] privacyPolicyParams;

    [SerializeField]
    private C.DemoEndContentType demoEndContent;

    public bool excludeUnusedScenes;

    public string DemoLastLevel { get { return _demoLastLevel; } }
    public bool IfHideFullContentInDemo { get { return _hideFullContentInDemo; } }
    /// <summary>
    /// An empty or null last-level name means a full build; any other value marks a demo.
    /// </summary>
    public bool IsDemo { get { return !string.IsNullOrEmpty(_demoLastLevel); } }
    public bool ShowServicesButton { get { return false; } }
    public bool ShowFacebookButton { get { return _showFabookButton; } }
    public bool IfRequirePrivacyPolicy { get { return false; } }
    public bool IfReplaceBriefingForDemoLastLevel { get { return _ifReplaceDemoLastLevelBriefing; } }
    public bool ShowSupportButton { get { return false; } }
    public bool ShowRestoreButton { get { return false; } }

    //---init------------------------------------------------------------------------------
    public void Init()
    {
        // Marked accepted at start, in line with IfRequirePrivacyPolicy returning false.
        C.PRIVACY_POLICY_ACCEPTED = true;
    }

    //---demo end API----------------------------------------------------------------------
    public void HandleDemoEnd(MainManager.ContentType sourceContent)
    {
        // The outro is the fallback: a full build, or a demo set to any end content other than
        // Paywall, plays the cutscene.
        MainManager.ContentType content = MainManager.ContentType.CutsceneOutro;

        if (IsDemo && demoEndContent == C.DemoEndContentType.Paywall)
        {
            content = MainManager.ContentType.Paywall;
        }

        M.MM.PlayContent(content, sourceContent, true);
    }

    //---support API------------------------------------------------------------------------
    public void OpenSupport()
    {

    }

    //---services API-----------------------------------------------------------------------
    public void HandleServicesButtonClick()
    {

    }

    //---social media API-------------------------------------------------------------------
    private const string FACEBOOK_URL = "https://www.facebook.com/ExamplePublisherPage/";
    public void OpenFacebook()
    {
        // Opens the fixed page address through the platform's URL handler.
        Application.OpenURL(FACEBOOK_URL);
    }

    //---privacy policy---------------------------------------------------------------------
    public MainManager.ContentType GetPrivacyPolicyContent()
    {
        return MainManager.ContentType.None;
    }

    public PrivacyPolicyPopup.LinkButtonParams[] GetPrivacyPolicyPopupParams()
    {
        // Returns the inspector-configured array as is, even though GetPrivacyPolicyContent
        // requests no content.
        return privacyPolicyParams;
    }

    //---restore purchases------------------------------------------------------------------
    public void RestorePurchases()
    {

    }

    //---trackers---------------------------------------------------------------------------
    public void OnTrackerInitialized()
    {

    }
}
