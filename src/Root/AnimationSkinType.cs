/*
 * Animation skin kinds, numbered from 1 (coin) to 6 (stockerCounterStates).
 */
namespace Root
{
	public enum AnimationSkinType
	{
		coin = 1,
		dot,
		cash,
		objectivesProgressFrames,
		summaryCoins,
		stockerCounterStates
	}
}
