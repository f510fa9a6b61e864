/*
 * Button skin kinds with no explicit values, so none is 0 and each member is one more than the
 * last; inserting a member renumbers all that follow.
 */
namespace Root
{
	public enum ButtonSkinType
	{
		none,
		normal,
		play,
		close,
		arrow,
		profile,
		confirmation,
		cancel,
		debug,
		locationPopupChangePage,
		regular,
		emptyProfile,
		activeProfile,
		/// <summary>
		/// Marker and level-button skins come in per-state sets: current, unlocked, selected.
		/// </summary>
		locationMarkerCurrent,
		locationMarkerUnlocked,
		locationMarkerSelected,
		locationMarkerMysteryCurrent,
		locationMarkerMysteryUnlocked,
		locationMarkerMysterySelected,
		levelButtonCurrent,
		levelButtonUnlocked,
		levelButtonSelected,
		levelButtonLocked,
		arrowMinigameRight,
		arrowMinigameWrong,
		changeProfile,
		arrowObjective,
		arrowNavigation,
		languageSelect,
		GHOS,
		facebook,
		languageSlot,
		icon,
		hudIcon,
		buttonGreen,
		buttonBrown,
		settings
	}
}
