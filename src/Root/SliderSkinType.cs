/*
 * Slider skin kinds, numbered from none at 0 to LoadingScreenBar at 9.
 */
namespace Root
{
	public enum SliderSkinType
	{
		none,
		Settings,
		ScoreHorizontal,
		ScoreVertical,
		Clock,
		Minigame,
		ProgressBar,
		MinigameDragLR,
		MinigameDragRL,
		LoadingScreenBar
	}
}
