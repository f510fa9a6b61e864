/*
 * Level kinds, numbered 0 to 3, with kLevelUnknown last.
 */
namespace obrario
{
	public enum LevelType
	{
		kLevelStory,
		kLevelBonus,
		kLevelChallenge,
		kLevelUnknown
	}
}
