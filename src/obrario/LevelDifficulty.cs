/*
 * Level difficulties, numbered 0 (kLevelEasy) to 2 (kLevelHard).
 */
namespace obrario
{
	public enum LevelDifficulty
	{
		kLevelEasy,
		kLevelMedium,
		kLevelHard
	}
}
