/*
 * Scores when the completed level's flag at index requiredStars minus one is set, so requiredStars
 * 3 reads the third entry.
 */
using UnityEngine;

public class AchievementGetStars : Achievement
{
    [Range(1,3)]
    public int requiredStars = 3;

    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    void OnLevelComplete(string levelID, bool first, bool[] coinsArray)
    {
        if (coinsArray[requiredStars-1])
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete;
    }
    
    protected override string GetAchievementType()
    {
        // Appending requiredStars gives achievements that differ only in star count distinct keys.
        return base.GetAchievementType() + "_" + requiredStars;
    }
    
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            // Counts saved non-"ML" levels whose star value for requiredStars is 0 or more.
            if (level != null && M.PP.GetLevelType(levelId) != "ML" && level.stars[requiredStars-1] >= 0)
            {
                expectedValue++;
            }
        }
        
        return expectedValue;
    }
}
