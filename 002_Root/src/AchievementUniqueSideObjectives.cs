using UnityEngine;

public class AchievementUniqueSideObjectives : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    void OnLevelComplete(string levelID, bool firstComplete, bool[] diamondsArray)
    {
        // Scores when entry 4 of the level result flags is set; the array must hold at least five
        // entries.
        if (diamondsArray[4])
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete; 
    }
    
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            // Skips "ML" levels; a level counts once when diamond is zero or more.
            if (level != null && M.PP.GetLevelType(levelId) != "ML" && level.diamond >= 0)
            {
                expectedValue++;
            }
        }
        
        return expectedValue;
    }
}
