/*
 * Button icon kinds; none is 0, the default for an unset field.
 */
namespace Root
{
	public enum ButtonIconType
	{
		none,
		settings,
		achievement,
		journal,
		close,
		intro,
		outro
	}
}
