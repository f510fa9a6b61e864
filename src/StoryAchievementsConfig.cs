/*
 * Gathers the StoryAchievement components on its own object, initializes them, reports whether all
 * are complete, and restores each one's progress and seen flag from saved player data. Init must
 * run before the other methods, because it fills storyAchievements and sets Initialized.
 */
using UnityEngine;

public class StoryAchievementsConfig : MonoBehaviour
{
    public StoryAchievement[] storyAchievements;
    private bool _initialized;
    
    public bool Initialized => _initialized;

    public void Init()
    {
        storyAchievements = GetComponents<StoryAchievement>();
        for (int i = 0; i < storyAchievements.Length; i++)
        {
            storyAchievements[i].Init();
        }

        _initialized = true;
    }

    public bool AllStoryAchievementsUnlocked()
    {

        // With no achievements the loop is skipped and the result is true.
        for (int i = 0; i < storyAchievements.Length; i++)
        {
            if (!storyAchievements[i].Complete)
            {
                return false;
            }
        }
        return true;
    }

    public void LoadAchievements()
    {
        var progress = M.PP.GetAchievements();
        var seenAchievements = M.PP.GetSeenAchievements(true);
        for (int i = 0; i < storyAchievements.Length; i++)
        {
            // An achievement missing from saved progress loads with 0.
            int progressAmount = 0;
            var achievement = storyAchievements[i];
            if (progress.ContainsKey(achievement.Type))
            {
                progressAmount = progress[achievement.Type];
            }
            var seenState = seenAchievements.Contains(achievement.Type);
            achievement.LoadState(progressAmount, seenState);
        }
    }
}
