using UnityEngine;

public class AchievementCrittersOnAllLevels : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    private void OnLevelComplete(string levelID, bool firstComplete, bool[] diamondsArray)
    {
        // Scores only when entry 3 of the level result flags is set; the array must hold at least
        // four entries.
        if (diamondsArray[3])
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete; 
    }
}
