/*
 * On each story-achievement unlock, scores one point only if the config reports all of them
 * unlocked; the title passed in is not checked.
 */
using UnityEngine;

public class AchievementUnlockAllStoryAchievements : Achievement
{
    public override void SubscribeToEvents()
    {
        M.EM.StoryAchievementUnlocked += OnStoryAchievementUnlocked;
    }

    private void OnStoryAchievementUnlocked(string title)
    {
        if (M.CFG.storyAchievementsConfig.AllStoryAchievementsUnlocked())
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.StoryAchievementUnlocked -= OnStoryAchievementUnlocked;
    }
}
