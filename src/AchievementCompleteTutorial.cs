/*
 * Scores one point when M.EM.TutorialFinished fires with skipped false; skipped runs add nothing.
 */
using UnityEngine;

public class AchievementCompleteTutorial : Achievement
{
    public override void SubscribeToEvents()
    {
        M.EM.TutorialFinished += OnTutorialComplete;
    }

    private void OnTutorialComplete(bool skipped)
    {
        if (!skipped)
            Score(); // Special achievement only for those who completed it
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.TutorialFinished -= OnTutorialComplete;
    }
}
