/*
 * Scrollbar skin kinds; none is 0, the default for unset fields.
 */
namespace Root
{
	public enum ScrollbarSkinType
	{
		none,
		journal
	}
}
