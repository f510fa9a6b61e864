/*
 * Image skin kinds grouped by screen area, each group on its own round base (100 for hud, 200 for
 * popup, up to 1100 for Switch hints), with members counting up from that base. Appending to a
 * group leaves other values unchanged only while the group stays below the next base. None is 0,
 * the default for an unset field.
 */
namespace Root
{
	public enum ImageSkinType
	{
		None = 0,

		//load screen
		ObsoleteLogo = 0x1,
		ObsoleteLogoBlink = 0x2,
		PellaNoOriginalStoriesLogo = 0x3,

		//hud
		HudInventorySlot = 100,
		HudCritterSlot,
		HudCritterFrame,
		HudCritter,
		HudDiamondFrame,
		HudDiamondSlot,
		HudDiamond,
		HudStarFrame,
		HudStarSlot,
		HudStarEasy,
		HudStarNormal,
		HudStarHard,
		HudCritterEasy,
		HudCritterNormal,
		HudCritterHard,
		HudCrownEasy,
		HudCrownNormal,
		HudCrownHard,
		HudSettingsSelectableFrame,
		HudSelectableFrameButton,

		//popup
		PopupStarFrame = 200,
		PopupStarSlot,
		PopupStarEasy,
		PopupStarNormal,
		PopupStarHard,
		PopupCritterFrame,
		PopupCritterSlot,
		PopupCritter,
		PopupDiamondFrame,
		PopupDiamondSlot,
		PopupDiamond,
		PopupSummaryComet,
		PopupStarGlow,
		PopupStarHighlight,
		PopupCritterHighlight,
		PopupDiamondHighlight,
		PopupStarBgEffect1,
		PopupStarBgEffect2,
		PopupStarFgEffect3,
		PopupStarFgEffect4,
		PopupCritterEasy,
		PopupCritterNormal,
		PopupCritterHard,
		PopupCrownEasy,
		PopupCrownNormal,
		PopupCrownHard,

		//summary
		PopupSummaryCharacterLeft0stars,
		PopupSummaryCharacterLeft1stars,
		PopupSummaryCharacterLeft2stars,
		PopupSummaryCharacterLeft3stars,
		PopupSummaryCharacterRight0stars,
		PopupSummaryCharacterRight1stars,
		PopupSummaryCharacterRight2stars,
		PopupSummaryCharacterRight3stars,
		PopupSummaryDiamondsBackground,
		PopupSummaryDiamondsFrame,
		PopupSummaryDiamondsIcon,
		PopupSummaryDiamondsHighlight,

		//new achievements popup
		PopupAchievementStarEasyBackground,
		PopupAchievementStarEasyFrame,
		PopupAcheivementStarEasyIcon,
		PopupAchievementStarNormalBackground,
		PopupAchievementStarNormalFrame,
		PopupAcheivementStarNormalIcon,
		PopupAchievementStarHardBackground,
		PopupAchievementStarHardFrame,
		PopupAcheivementStarHardIcon,
		PopupScenePreviewWatchedIcon,

		//level complete animation
		LevelComplete = 248,
		LevelCompleteGlow = 294,

		//objective animator animations
		ObjectiveCounterPlateOut = 300,
		ObjectiveCounterPlateIn,
		ObjectiveCounterProgress,

		//independent animations
		MiscCoin = 400,
		MiscLastCustomer,
		MiscNewItem,
		MiscAchievementPlaque,
		MiscSlotBackground,
		MiscFrames,
		MiscPlaySparkles,
		MiscButtonsBling1,
		MiscButtonsBling2,
		MiscSummaryRaysBackground,
		MiscSummaryStarsBackground,
		MiscEnviroTempFix,
		MiscEnviroFrame,
		MiscButtonNotification,
		MiscScenePreviewCurtainTm,
		MiscScenePreviewCurtainMl,
		MiscLoadingScreenProgress,

		//icons for tutorial and such
		IconExclamationMark = 500,
		IconObjectiveSuccess,
		IconObjectiveFailure,
		IconCancelMark,
		IconCheckmark,
		IconMenu,
		IconJournal,
		IconCollectible,
		IconAchievements,
		IconLevelLocked,
		IconLocationCompleted,
		IconMysteryObjective,
		IconJournalIntro,
		IconJournalOutro,
		IconObjectiveSuccessEasy,
		IconObjectiveSuccessNormal,
		IconObjectiveSuccessHard,

		//tutorial arrow
		TutorialArrowBackground = 600,
		TutorialArrowMidtones,
		TutorialArrowShadow,
		TutorialArrowHighlight,

		//hourglass
		HourglassBackground = 700,
		HourglassFrame,
		HourglassUpperSand,
		HourglassLowerSand,
		HourglassSandStream,
		HourglassHighlight,

		//paywall
		PaywallScreenshot1 = 800,
		PaywallScreenshot2,
		PaywallScreenshot3,
		PaywalllScreenshotFrames,
		PaywallLogo,
		PaywallCharacter1,
		PaywallCharacter2,
		PaywallCritter,
		PaywallCoins,
		PaywallPriceTagShine,
		PaywallPriceTagHighliht,

		//hint
		ControllerHintUp = 900,
		ControllerHintDown,
		ControllerHintLeft,
		ControllerHintRight,

		//collectibles
		CollectiblesCostBackgroundCanPurchase = 1000,
		CollectiblesCostBackgroundCannotPurchase,

		//Switch hint
		SwitchIconUp = 1100,
		SwitchIconDown,
		SwitchIconLeft,
		SwitchIconRight,
		SwitchIconCursor,
		SwitchIconAny
	}
}
