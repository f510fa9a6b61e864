using UnityEngine;
using Xunit;

/// <summary>
/// The minigame and tutorial events of a level's timeline, on the few objects of its scene that
/// each needs (a minigame's objects are in the level's scene, which is not in this repository).
/// </summary>
public class TimelineEventTests
{
    [Fact]
    public void MinigameHiddenAtTheLevelsStartGetsItsButtonsWhenItsEventPlays()
    {
        using (LevelScene level = new LevelScene())
        {
            MinigameClickButton minigame = level.Add<MinigameClickButton>("leverGame");
            GameObject lever = level.Add(minigame.gameObject, "lever", typeof(ClickCallback), typeof(MinigameElementButton));
            level.PlayGameplay();
            Assert.False(minigame.gameObject.activeSelf);

            TimelineEventMINIGAME minigameEvent = MinigameEvent(minigame);
            minigameEvent.Play();
            M.IN.CallMouseEvent(lever, InputManager.ActionButtonEventType.ButtonUp);

            Assert.True(minigameEvent.finished);
        }
    }

    [Fact]
    public void SkippedGoToMinigameBringsTheOperativeToItsTarget()
    {
        using (LevelScene level = new LevelScene())
        {
            MinigameGoTo minigame = level.Add<MinigameGoTo>("goToWell");
            GameObject button = level.Add(minigame.gameObject, "wellButton", typeof(ClickCallback), typeof(MinigameElementButton));
            OperativeTarget well = level.Add<OperativeTarget>("well");
            well.node = level.Node("well");
            minigame.targets = new[] { new MinigameGoTo.Target { button = button.GetComponent<MinigameElementButton>(), operativeTarget = well, bubbleText = "" } };
            Operative chef = level.PlayGameplay();
            int finishes = 0;
            minigame.onSuccess.AddListener(() => finishes++);

            // What skipping the timeline does to a minigame event.
            TimelineEventMINIGAME minigameEvent = MinigameEvent(minigame);
            minigameEvent.Skip();
            Host.Frames(2);

            Assert.True(minigameEvent.finished);
            Assert.Equal(1, finishes);
            Assert.False(button.activeSelf);
            Assert.Same(well.node, chef.Current);
            Assert.False(chef.targetLock);
        }
    }

    [Fact]
    public void TutorialAnsweredInOneLevelIsNotAskedAgainAndKeepsItsLines()
    {
        BootedGame.ToMainMenu();
        GameObject go = new GameObject("tutorialTimeline");
        Timeline timeline = go.AddComponent<Timeline>();
        try
        {
            // The answer yes, as the question's bubble gives it (the bubble's art is not here).
            Tutorial(timeline).Finish(true);

            // The next level's TUTORIAL row.
            TimelineEventTUTORIAL next = Tutorial(timeline);
            next.Play();

            Assert.True(next.finished);
            Assert.Equal(0, timeline.CurrentEventIndex);
        }
        finally
        {
            Object.Destroy(go);
            M.PP.GetSelectedSlot().showTutorial = false;
            M.PP.GetSelectedSlot().showTutorialAnswered = false;
            BootedGame.ToMainMenu();
        }
    }

    /// <summary>
    /// A MINIGAME row's event for that minigame, as the timeline makes it.
    /// </summary>
    private static TimelineEventMINIGAME MinigameEvent(Minigame minigame)
    {
        TimelineEventMINIGAME minigameEvent = M.LM.gameObject.AddComponent<TimelineEventMINIGAME>();
        minigameEvent.Init(minigame, new string[0], "", "");
        return minigameEvent;
    }

    /// <summary>
    /// A TUTORIAL row's event whose "no" skips the next three lines, as the timeline makes it.
    /// </summary>
    private static TimelineEventTUTORIAL Tutorial(Timeline timeline)
    {
        TimelineEventTUTORIAL tutorial = timeline.gameObject.AddComponent<TimelineEventTUTORIAL>();
        tutorial.Init("", timeline, "3", "");
        return tutorial;
    }
}
