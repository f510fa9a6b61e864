/*
 * Scores one point per true entry in the level-complete flag array, calling Score once per level
 * and skipping levels with no flags set.
 */
using UnityEngine;

public class AchievementEarnDiamonds : Achievement {
    
    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    void OnLevelComplete(string levelName, bool success, bool[] coinsArray)
    {
        int coins = 0;
        for (int i = 0; i < coinsArray.Length; i++)
        {
            if (coinsArray[i]) coins++;
        }

        if (coins > 0)
            Score(coins);
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete;
    }
    
    /// <summary>
    /// Each saved non-"ML" level adds one for diamond, critter and each of three star values that
    /// is 0 or more; diamond 0, critter -1 and stars [2, 0, -1] give 3.
    /// </summary>
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            if (level != null && M.PP.GetLevelType(levelId) != "ML")
            {
                if (level.diamond >= 0)
                    expectedValue++;
                if (level.critter >= 0)
                    expectedValue++;
                if (level.stars[0] >= 0)
                    expectedValue++;
                if (level.stars[1] >= 0)
                    expectedValue++;
                if (level.stars[2] >= 0)
                    expectedValue++;
            }
        }
        
        return expectedValue;
    }
}
