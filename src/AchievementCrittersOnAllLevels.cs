using UnityEngine;

public class AchievementCrittersOnAllLevels : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.LevelComplete += OnLevelComplete;
    }

    private void OnLevelComplete(string levelID, bool firstComplete, bool[] diamondsArray)
    {
        // Scores only when the level's critter diamond is set; the array must hold at least four
        // entries.
        if (diamondsArray[GameplayManager.CRITTER_DIAMOND_INDEX])
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.LevelComplete -= OnLevelComplete; 
    }
}
