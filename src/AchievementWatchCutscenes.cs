/*
 * Scores one point for each first-time cutscene viewing whose level type is in levelTypes,
 * ignoring the level id and timeline type. The catch-up count combines slot-wide and per-level
 * watch markers.
 */
using UnityEngine;

public class AchievementWatchCutscenes : Achievement {
    
    public string[]levelTypes;

    public override void SubscribeToEvents()
    {
        M.EM.CutsceneWatchedFirstTime += OnCutsceneWatched;
    }

    private void OnCutsceneWatched(string levelID, LevelManager.TimelineType type, string levelType)
    {
        if (IsLevelConsidered(levelType))
            Score();
    }

    /// <summary>
    /// Exact string match against levelTypes; an empty list considers no type.
    /// </summary>
    private bool IsLevelConsidered(string levelType)
    {
        bool considered = false;

        foreach (string consideredType in levelTypes)
        {
            if (levelType == consideredType)
            {
                considered = true;
                break;
            }
        }
        
        return considered;
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CutsceneWatchedFirstTime -= OnCutsceneWatched; 
    }

    /// <summary>
    /// Only the value 2 counts as watched. With "CS" listed, slot intro 2 and outro 1, and one
    /// listed level with intro and outro both 2, the total is 3.
    /// </summary>
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        // When "CS" is listed, the slot's intro and outro add to the count once overall.
        if (IsLevelConsidered("CS"))
        {
            if(M.PP.GetSelectedSlot().introIsWatched == 2)
                expectedValue++;
            if(M.PP.GetSelectedSlot().outroIsWatched == 2)
                expectedValue++;
        }

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            if (level != null && IsLevelConsidered(M.PP.GetLevelType(levelId)))
            {
                if (level.introWatched == 2)
                    expectedValue++;
                if (level.outroWatched == 2)
                    expectedValue++;
            }
        }

        return expectedValue;
    }
}
