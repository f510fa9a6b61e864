/*
 * Adds one point to the first story achievement whose title matches the title parameter, passing
 * whether the "pop" flag is present; Skip calls Play, so skipping still scores.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventSTORYACHIEVEMENT : TimelineEvent
{
	private string _achievementTitle;
	private Dictionary<string, string> achievementParams = new Dictionary<string, string>();

    public void Init(string achievementTitle)
    {
        achievementParams = C.GetTimelineParams(achievementTitle, "title");
        _achievementTitle = achievementParams["title"];
    }

    public override void Play()
	{
		base.Play();

		foreach (StoryAchievement achievement in M.CFG.storyAchievementsConfig.storyAchievements)
		{
			if (achievement.title == _achievementTitle)
			{
				achievement.Score(1, achievementParams.ContainsKey("pop"));
				break;
			}
		}

		Finish();
	}

	public override void Skip()
	{
		Play();
	}
}
