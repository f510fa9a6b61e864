/// <summary>
/// Named UI sound cues, numbered from 1 (buttonClick) to 18 (summaryLevelComplete), so the value
/// zero names no cue.
/// </summary>
public enum UISoundMarker
{
	buttonClick = 1,
	buttonHover,
	popupShow,
	popupHide,
	bubblePopUp,
	summaryStar1,
	summaryStar2,
	summaryStar3,
	summaryDiamond,
	summaryCritter,
	summaryCoin,
	levelButtonUnlock,
	sideObjectivePopupToggle,
	locationPopupStar,
	locationPopupCritter,
	locationPopupDiamond,
	lastCustomer,
	summaryLevelComplete
}
