/*
 * Scores one point per M.EM.CritterFound event for any level. For catch-up, it counts saved levels
 * other than type "ML" whose critter value is 0 or more.
 */
using UnityEngine;

public class AchievementGetCritters : Achievement
{
    public override void SubscribeToEvents()
    {
        M.EM.CritterFound += OnCritterFound;
    }

    void OnCritterFound(string levelID)
    {
        Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CritterFound -= OnCritterFound;
    }
    
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            if (level != null && M.PP.GetLevelType(levelId) != "ML" && level.critter >= 0)
            {
                expectedValue++;
            }
        }
        
        return expectedValue;
    }
}
