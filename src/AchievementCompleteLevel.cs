/*
 * Counts level completions that match configured level names or, when no names are set, level
 * types, filtered by whether the completion was the first one, a replay or either. The
 * LevelComplete handler checks the level filter, then the condition, and calls Score at most once
 * per event. The type key appends the joined level types and the condition, and the catch-up count
 * walks every level in M.MM.LevelSheet.
 */
using UnityEngine;

public class AchievementCompleteLevel : Achievement {

    public enum CompleteCondition
    {
        First,
        Replay,
        Any
    }

    public CompleteCondition completeCondition;
    public string[] levelNames = new string[0]; // If this array is specified, level type will be ignored.
    public string[] levelTypes = new string[0];
        
    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    private void OnLevelComplete(string levelID, bool firstComplete, bool[] diamondsArray)
    {
        if (!IsLevelConsidered(levelID))
            return;

        if (completeCondition == CompleteCondition.First && firstComplete)
        {
            Score();
            return;
        }
        
        if (completeCondition == CompleteCondition.Replay && !firstComplete)
        {
            Score();
            return;
        }
        
        if (completeCondition == CompleteCondition.Any)
        {
            Score();
            return;
        }
    }

    private bool IsLevelConsidered(string levelName)
    {
        // A non-empty name list decides on its own; only an empty one falls back to the level type
        // from M.PP.GetLevelType, so with both lists empty no level matches.
        bool considered = IsStringOnList(levelName, levelNames);

        if (levelNames.Length == 0)
        {
            string levelType = M.PP.GetLevelType(levelName);
            considered = IsStringOnList(levelType, levelTypes);
        }
        
        return considered;
    }

    private bool IsStringOnList(string stringToCheck, string[] strings)
    {
        for (int i = 0; i < strings.Length; i++) {
            if (stringToCheck == strings[i])
                return true;
        }
        return false;
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete; 
    }
    
    protected override string GetAchievementType()
    {
        string levelTypeString = "";
        // Types are joined with no separator, so ["AB"] and ["A","B"] yield the same key.
        foreach (string levelType in levelTypes)
        {
            levelTypeString += levelType;
        }

        return base.GetAchievementType() + "_" + levelTypeString + "_" + completeCondition.ToString();
    }
    
    protected override int GetExpectedValue()
    {
        int expectedValue = 0;

        foreach (string levelId in M.MM.LevelSheet.rows.Keys)
        {
            PlayerProfile.LevelData level = M.PP.GetLevelData(levelId);
            if (level != null && level.completed && IsLevelConsidered(levelId))
            {
                // Replay contributes nothing to the expected count; only saved, completed,
                // matching levels add one each.
                if (completeCondition == CompleteCondition.Any || completeCondition == CompleteCondition.First)
                    expectedValue++;
            }
        }

        return expectedValue;
    }
}
