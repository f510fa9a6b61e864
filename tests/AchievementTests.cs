/*
 * Checks how achievements added at run time to the booted game's configs unlock and count. Each
 * test puts achievement components on a config's object, then lets the configs and profile take
 * them up through Load. It drives progress the way the game does and asserts on the unlock events
 * and the progress the profile keeps. Every finally block unsubscribes its handler and calls
 * Remove, so no added achievement, listener or popup entry stays in the shared game for later
 * tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AchievementTests
{
    [Fact]
    public void StoryAchievementUnlockCompletesTheAllStoryAchievement()
    {
        BootedGame.ToMainMenu();
        // One stage with goal 1, so a single Score of 1 completes it.
        StoryAchievement story = Add<StoryAchievement>(M.CFG.storyAchievementsConfig.gameObject, "met the chef", 1);
        Achievement all = Add<AchievementUnlockAllStoryAchievements>(M.CFG.achievementConfig.gameObject, "whole story", 1);
        List<Achievement> unlocked = new List<Achievement>();
        // Kept in a variable so the finally block removes the same delegate it added.
        Action<Achievement> onUnlocked = unlocked.Add;
        M.EM.AchievementUnlocked += onUnlocked;
        try
        {
            Load();
            // What a STORYACHIEVEMENT timeline event does for its title.
            story.Score(1, false);

            Assert.StartsWith("StoryAchievement", story.Type);
            Assert.True(all.Complete);
            // Only the all-story achievement is expected to raise the unlocked event; the story
            // one stays out of it and out of the list given with false.
            Assert.Equal(new[] { all }, unlocked);
            Assert.Contains(story.Type, M.PP.GetUnlockedAchievements());
            Assert.Contains(all.Type, M.PP.GetUnlockedAchievements(false));
            Assert.DoesNotContain(story.Type, M.PP.GetUnlockedAchievements(false));
        }
        finally
        {
            M.EM.AchievementUnlocked -= onUnlocked;
            Remove(story, all);
        }
    }

    /// <summary>
    /// Stages at 2 and 5 diamonds: one diamond unlocks nothing (progress 1), two unlock the first
    /// stage, and seven unlock both with progress held at 5, not 7.
    /// </summary>
    [Theory]
    [InlineData(1, 0, 1)]
    [InlineData(2, 1, 2)]
    [InlineData(7, 2, 5)]
    public void AchievementUnlocksEachStageOnceAndStopsCountingWhenComplete(int diamonds, int unlocks, int progress)
    {
        BootedGame.ToMainMenu();
        Achievement achievement = Add<AchievementGetDiamonds>(M.CFG.achievementConfig.gameObject, "diamonds " + diamonds, 2, 5);
        int unlocked = 0;
        Action<Achievement> onUnlocked = a => unlocked++;
        M.EM.AchievementUnlocked += onUnlocked;
        try
        {
            Load();
            for (int i = 0; i < diamonds; i++)
            {
                // What the profile raises for each diamond of a level's result.
                M.EM.OnDiamondEarned("1_1");
            }

            Assert.Equal(unlocks, unlocked);
            Assert.Equal(progress, M.PP.GetAchievements()[achievement.Type]);
        }
        finally
        {
            M.EM.AchievementUnlocked -= onUnlocked;
            Remove(achievement);
        }
    }

    [Fact]
    public void CutscenesAchievementCountsTheSlotsIntroAndOutroOnce()
    {
        BootedGame.ToMainMenu();
        AchievementWatchCutscenes cutscenes = Add<AchievementWatchCutscenes>(M.CFG.achievementConfig.gameObject, "every cutscene", 10);
        cutscenes.levelTypes = new[] { "CS" };
        Load();
        PlayerProfile.Slot slot = M.PP.GetSelectedSlot();
        // Saved so the finally block can restore the shared slot.
        int intro = slot.introIsWatched, outro = slot.outroIsWatched;
        try
        {
            // The story's intro and outro, watched to the end.
            slot.introIsWatched = 2;
            slot.outroIsWatched = 2;

            // What opening the achievements popup does first.
            M.CFG.achievementConfig.FixAchievements();

            Assert.Equal(2, M.PP.GetAchievements()[cutscenes.Type]);
        }
        finally
        {
            slot.introIsWatched = intro;
            slot.outroIsWatched = outro;
            Remove(cutscenes);
        }
    }

    /// <summary>
    /// An achievement on its config's object, as a scene holds it, with stages of those goals.
    /// </summary>
    private static T Add<T>(GameObject config, string title, params int[] goals) where T : Achievement
    {
        T achievement = config.AddComponent<T>();
        achievement.title = title;
        achievement.stages = Array.ConvertAll(goals, goal =>
        {
            Achievement.AchievementStage stage = new Achievement.AchievementStage();
            // The goal field is set by reflection, as a scene's serialized data sets it.
            BootedGame.SetField(stage, "goal", goal);
            return stage;
        });
        return achievement;
    }

    /// <summary>
    /// The configs take up their achievements and the profile loads their progress, as at start.
    /// </summary>
    private static void Load()
    {
        M.CFG.achievementConfig.Init();
        M.CFG.storyAchievementsConfig.Init();
        // Saving, then reselecting the current slot, reloads the profile so it holds progress for
        // the newly added achievement types.
        M.PP.Save();
        M.PP.SelectSlot(Array.IndexOf(M.PP.GetSlotsNames(), M.PP.GetCurrentName()));
    }

    private static void Remove(params Achievement[] achievements)
    {
        foreach (Achievement achievement in achievements)
        {
            // Unsubscribed before Destroy so a removed achievement no longer reacts to later
            // events.
            achievement.UnsubscribeFromEvents();
            UnityEngine.Object.Destroy(achievement);
        }
        // One frame lets Destroy take effect before Init runs again, so the configs no longer find
        // the removed components.
        Host.Execute("frames 1");
        M.CFG.achievementConfig.Init();
        M.CFG.storyAchievementsConfig.Init();
        // Unlocks queued for the popup are dropped and the popup is closed, so the next test
        // starts from a clear menu.
        M.UI.achievementsMessagePopup.achievements.Clear();
        M.UI.achievementsMessagePopup.Close(true);
    }
}
