/*
 * Panel skin kinds grouped per screen, each group on its own hundred base with members counting up
 * from it; None is 0.
 */
namespace Root
{
	public enum PanelSkinType
	{
		None = 0,

		//regular popup
		PopupBackground = 100,
		PopupContent,
		PopupScore,
		PopupHeader,
		PopupCoins,

		//briefing
		BriefingBackground = 200,
		BriefingContent,
		BriefingScore,
		BriefingHeader,

		//summary
		SummaryBackground = 300,
		SummaryContent,
		SummaryScore,
		SummaryHeader,
		SummaryCoins,

		//hud
		HudBackgroundHorizontal = 400,
		HudBackgroundVertical,
		HudInventoryHorizontal,
		HudInventoryVertical,
		HudScoreHorizontal,
		HudScoreVertical,
		HudLevel,

		//achievements
		AchievementPlateBackground = 500,
		AchievementPlateContent,
		AchievementPopupBackground,
		AchievementPopupContent,
		AchievementPopupHeader,
		AchievementMessagePlateBackground,

		//settings
		SettingsBackground = 600,
		SettingsContent,
		/// <summary>
		/// Set to 603 rather than following SettingsContent at 601, so no member has 602.
		/// </summary>
		SettingsPauseBackground = 603,

		//collectibles
		CollectiblesCoinsBackground = 701,
		CollectiblesCoinsContent,
		CollectiblesPopupBackground,
		CollectiblesPopupContent,
		CollectiblesPopupHeader,
		CollectiblesPopupImage,
		CollectiblesPopupCoins,

		//objective panel
		ObjectiveDescription = 801,
		ObjectiveCounter,

		//navgation-bar
		NavigationBar = 900,

		//confirmation popup
		ConfirmationPopupBackground = 1000,
		ConfirmationPopupHeader,

		//input popup
		InputPopupBackground = 1100,
		InputPopupHeader,
		InputPopupField,

		//change profile screen
		ChangeProfileBackground = 1200,
		ChangeProfileHeader,

		//environment fixer problem label
		EnviroFrameLabel = 1300,

		//paywall
		PaywallScreenshots = 1400,
		PaywallDescription,
		PaywallPriceTag,

		//load screen
		LoadingScreenProgress = 1500,
		LoadingScreenCharacter,
		LoadingScreenTextBar
	}
}
