/*
 * Scores from the level-complete flag array at the side-objective index. For catch-up, it counts
 * saved non-"ML" levels with a diamond value of 0 or more.
 */
using UnityEngine;

public class AchievementUniqueSideObjectives : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    void OnLevelComplete(string levelID, bool firstComplete, bool[] diamondsArray)
    {
        // Scores when the level's side objective diamond is set; the array must hold at least five
        // entries.
        if (diamondsArray[GameplayManager.SIDE_OBJECTIVE_DIAMOND_INDEX])
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete; 
    }
    
    /// <summary>
    /// Reads the level's diamond field as its side-objective record and ignores critter and star
    /// values.
    /// </summary>
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            if (level != null && M.PP.GetLevelType(levelId) != "ML" && level.diamond >= 0)
            {
                expectedValue++;
            }
        }
        
        return expectedValue;
    }
}
