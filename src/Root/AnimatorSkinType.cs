/*
 * Animator skin kinds, with None as the default zero value.
 */
namespace Root
{
	public enum AnimatorSkinType
	{
		None,
		SummaryPopup,
		LocationMarker
	}
}
