/*
 * Shows queued achievements one at a time in a popup. Open dequeues the next achievement into the
 * single row and shows it as unlocked, with the current stage's goal as the target. When the open
 * animation finishes the popup closes, and OnAnimationFinish calls Open again, so the queue drains
 * entry by entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsMessagePopup : Popup
{
    public Queue<Achievement> achievements = new Queue<Achievement>();
    public AchievementsPopupRow achievementRow;

    public override void Open()
    {
        if (isOpen)
        {
            return;
        }
        
        // An empty queue leaves the popup closed, which ends the open and close cycle.
        if (achievements.Count <= 0)
        {
            return;
        }

        if (!isOpen)
        {
            isOpen = true;
            gameObject.SetActive(true);
            if (animator != null)
            {
                animator.SetTrigger("InState");
            }
        }
        M.EM.OnPopupShow(this);
        M.UI.RegisterOpenPopup(this);

        var achievement = achievements.Dequeue();
        achievementRow.Init(achievement, true);
        achievementRow.UpdateState(true);
    }

    public override void OnOpenAnimationFinish()
    {
        base.OnOpenAnimationFinish();
        Close();
    }

    public override void OnAnimationFinish()
    {
        base.OnAnimationFinish();
        Open();
    }
}
