/*
 * Whether something applies before (0) or after (1) a level.
 */
namespace obrario
{
	public enum LevelMoment
	{
		kLevelBefore,
		kLevelAfter
	}
}
