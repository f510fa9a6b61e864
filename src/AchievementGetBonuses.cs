/*
 * Scores one point per M.EM.BonusEarned event whose type equals bonusType; the bonus value is
 * ignored.
 */
using UnityEngine;

public class AchievementGetBonuses : Achievement
{
    public GameplayManager.BonusType bonusType;

    public override void SubscribeToEvents()
    {
        M.EM.BonusEarned += OnBonusEarned;
    }

    void OnBonusEarned(GameplayManager.BonusType type, int bonusValue)
    {
        if (bonusType == type)
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.BonusEarned -= OnBonusEarned;
    }
}
