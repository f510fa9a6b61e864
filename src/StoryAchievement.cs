using UnityEngine;

/// <summary>
/// An achievement that the story scores by title (TimelineEventSTORYACHIEVEMENT). Its type key is
/// its class name and title, so the keys of story achievements start with "StoryAchievement", and
/// its unlock raises the story event in place of the regular one.
/// </summary>
public class StoryAchievement : Achievement
{
    protected override string GetAchievementType()
    {
        return GetType() + "_" + title;
    }

    protected override void SendUnlockEvent()
    {
        M.EM.OnStoryAchievementUnlocked(title);
    }
}
