/// <summary>
/// Contract for publisher-dependent behaviour: demo limits and last-level handling, which menu
/// buttons appear, privacy-policy content and popup links, support and Facebook links, purchase
/// restoration, and a tracker-initialized notification.
/// </summary>
public interface IPublishingManager
{
	string DemoLastLevel { get; }
	bool IfHideFullContentInDemo { get; }
	bool IsDemo { get; }
	bool IfReplaceBriefingForDemoLastLevel { get; }
	bool ShowServicesButton { get; }
	bool ShowRestoreButton { get; }
	void HandleServicesButtonClick();
	bool IfRequirePrivacyPolicy { get; }
	bool ShowSupportButton { get; }
	MainManager.ContentType GetPrivacyPolicyContent();
	PrivacyPolicyPopup.LinkButtonParams[] GetPrivacyPolicyPopupParams();
	void Init();
	void HandleDemoEnd(MainManager.ContentType sourceContent);
	void OpenSupport();
	bool ShowFacebookButton { get; }
	void OpenFacebook();
	void RestorePurchases();
	void OnTrackerInitialized();
}
