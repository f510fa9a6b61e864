/*
 * Scores one point per M.EM.DiamondEarned event, whatever level it names; Fix uses the base
 * expected value of 0.
 */
using UnityEngine;

public class AchievementGetDiamonds : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.DiamondEarned += OnDiamondEarned;
    }

    void OnDiamondEarned(string levelID)
    {
        Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.DiamondEarned -= OnDiamondEarned;
    }
}
