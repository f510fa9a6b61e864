/*
 * Tests of a level's timeline events: minigames, tutorials, spawns, teleports, clickable actors,
 * acts, orders and actor animation. Most tests build the objects they need inside a LevelScene,
 * whose using block disposes the scene when the test ends. The tutorial and actor-animation tests
 * start from BootedGame.ToMainMenu instead and undo their changes in a finally block. Sheet,
 * MinigameEvent and Tutorial build events the way the timeline does, and the tests reach shared
 * managers through the static M.
 */
using System.Collections.Generic;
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
            // This pins the starting state, so the later finish shows that the lever click worked
            // after Play rather than on an object that was never hidden.
            Assert.False(minigame.gameObject.activeSelf);

            TimelineEventMINIGAME minigameEvent = MinigameEvent(minigame);
            // The click comes after Play, so finished being true ties the lever's ButtonUp to the
            // event that is playing.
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
            // Only one target, with an empty bubble text, so the skip has a single button to hide
            // and a single place to send the chef.
            minigame.targets = new[] { new MinigameGoTo.Target { button = button.GetComponent<MinigameElementButton>(), operativeTarget = well, bubbleText = "" } };
            Operative chef = level.PlayGameplay();
            int finishes = 0;
            // Counting onSuccess calls lets the assertion below check that the skip finishes the
            // minigame exactly once.
            minigame.onSuccess.AddListener(() => finishes++);

            // What skipping the timeline does to a minigame event.
            TimelineEventMINIGAME minigameEvent = MinigameEvent(minigame);
            minigameEvent.Skip();
            // Two frames pass before the checks, so any work the skip leaves to the following
            // frames has run.
            Host.Frames(2);

            Assert.True(minigameEvent.finished);
            Assert.Equal(1, finishes);
            Assert.False(button.activeSelf);
            // The chef must stand on the well's node with its target lock released, as if it had
            // walked there.
            Assert.Same(well.node, chef.Current);
            Assert.False(chef.targetLock);
        }
    }

    [Fact]
    public void StoryPopupsCloseButtonFinishesOnlyTheMinigameShown()
    {
        using (LevelScene level = new LevelScene())
        {
            UnityEngine.UI.Button close = level.StoryPopup().closeButton[0];
            MinigamePopup letter = level.Add<MinigamePopup>("letter");
            MinigamePopup note = level.Add<MinigamePopup>("note");
            // Both popups are made closable, so the popup's X button applies to whichever one is
            // shown.
            BootedGame.SetField(letter, "closable", true);
            BootedGame.SetField(note, "closable", true);
            level.PlayGameplay();
            int finishes = 0;
            // Only the letter is listened to, so a count of 1 means the note's close did not
            // finish the letter a second time.
            letter.onSuccess.AddListener(() => finishes++);

            // The letter, closed by its X, then the note on the same popup.
            MinigameEvent(letter).Play();
            // The same close button is pressed twice, once while each minigame is shown.
            close.onClick.Invoke();
            TimelineEventMINIGAME noteEvent = MinigameEvent(note);
            noteEvent.Play();
            close.onClick.Invoke();

            Assert.True(noteEvent.finished);
            Assert.Equal(1, finishes);
        }
    }

    [Fact]
    public void RotatePuzzleDraggedBackUprightFinishes()
    {
        using (LevelScene level = new LevelScene())
        {
            level.StoryPopup();
            MinigameRotatePuzzle minigame = level.Add<MinigameRotatePuzzle>("rotateGame");
            GameObject piece = level.Add(minigame.gameObject, "piece", typeof(ClickCallback), typeof(MinigameElementButton));
            minigame.elementButtons = new[] { piece.GetComponent<MinigameElementButton>() };
            level.PlayGameplay();
            TimelineEventMINIGAME minigameEvent = MinigameEvent(minigame);
            minigameEvent.Play();
            // The piece as its random start may leave it, 30 degrees clockwise of upright.
            piece.transform.rotation = Quaternion.Euler(0f, 0f, 330f);

            // A drag on the piece of a little more than 30 degrees counter-clockwise.
            ClickCallback drag = piece.GetComponent<ClickCallback>();
            // The drag runs from +x to +x turned 31 degrees about z, a 31 degree counter-clockwise
            // sweep: 330 plus 31 gives 361, one degree past upright.
            drag.Click(InputManager.ActionButtonEventType.ButtonDown, Vector3.right);
            drag.Click(InputManager.ActionButtonEventType.ButtonHold, Quaternion.Euler(0f, 0f, 31f) * Vector3.right);
            drag.Click(InputManager.ActionButtonEventType.ButtonUp, Quaternion.Euler(0f, 0f, 31f) * Vector3.right);

            // The test passes 60 as RunUntil's limit for this wait, and the assertion needs
            // RunUntil to report true.
            Assert.True(BootedGame.RunUntil(() => minigameEvent.finished, 60));
        }
    }

    [Fact]
    public void TutorialAnsweredInOneLevelIsNotAskedAgainAndKeepsItsLines()
    {
        // This test runs outside a LevelScene, so it starts from the main menu and its finally
        // block resets the slot and returns there.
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
            // An index still at 0 shows that the answered tutorial did not skip the three lines
            // the helper gives it.
            Assert.Equal(0, timeline.CurrentEventIndex);
        }
        finally
        {
            Object.Destroy(go);
            // Both tutorial flags on the selected slot are cleared, so later tests do not inherit
            // this answer.
            M.PP.GetSelectedSlot().showTutorial = false;
            M.PP.GetSelectedSlot().showTutorialAnswered = false;
            BootedGame.ToMainMenu();
        }
    }

    [Fact]
    public void SpawnRowWithTwoActorsSpawnsBoth()
    {
        using (LevelScene level = new LevelScene())
        {
            level.PlayGameplay();
            // The actors are added after PlayGameplay, and the SPAWN row names both of them in one
            // #actor cell, separated by a space.
            level.Add(null, "cat", typeof(Actor));
            level.Add(null, "dog", typeof(Actor));
            Timeline timeline = Sheet(level, new[] { "SPAWN", "0", "cat dog", "", "" });
            timeline.Play();
            // One frame plays the row, and the pause then holds the timeline there for the checks.
            Host.Frames(1);
            timeline.Pause();

            Assert.True(M.LM.spawnedActors.ContainsKey("cat"));
            Assert.True(M.LM.spawnedActors.ContainsKey("dog"));
        }
    }

    [Fact]
    public void TutorialSkippedUpToABreakGoesOnAfterIt()
    {
        using (LevelScene level = new LevelScene())
        {
            level.PlayGameplay();
            // The player said no to the tutorials in an earlier level.
            M.PP.SetCurrentShowTutorial(false);
            // Rows 0 to 3 are TUTORIAL, TEXT, BREAK and ENDLEVEL. With tutorials declined and a
            // count of 2, TEXT and BREAK are passed over, so the expected index is 3, the ENDLEVEL
            // row.
            Timeline timeline = Sheet(level,
                new[] { "TUTORIAL", "0", "", "", "2" },
                new[] { "TEXT", "0", "", "", "" },
                new[] { "BREAK", "0", "", "", "" },
                new[] { "ENDLEVEL", "0", "", "", "" });
            timeline.Play();
            // The pause right after two frames keeps the index where the assertion reads it.
            Host.Frames(2);
            timeline.Pause();

            Assert.Equal(3, timeline.CurrentEventIndex);
        }
    }

    [Fact]
    public void TutorialRowWithoutItsLineCountBuilds()
    {
        using (LevelScene level = new LevelScene())
        {
            // The TUTORIAL row leaves #arg empty, and Record.Exception returns null only when
            // building the timeline throws nothing.
            Assert.Null(Record.Exception(() => Sheet(level, new[] { "TUTORIAL", "0", "", "", "" })));
        }
    }

    [Fact]
    public void TeleportOfAnActorNeverSpawnedFinishes()
    {
        using (LevelScene level = new LevelScene())
        {
            TimelineEventTELEPORT teleport = level.root.AddComponent<TimelineEventTELEPORT>();
            // No actor named "ghost" is ever registered, so the event must finish without one.
            teleport.Init("ghost", Vector3.zero, "");
            teleport.Play();

            Assert.True(teleport.finished);
        }
    }

    [Fact]
    public void ClickableActorNeverSpawnedFinishes()
    {
        using (LevelScene level = new LevelScene())
        {
            TimelineEventCLICKABLEACTOR clickable = level.root.AddComponent<TimelineEventCLICKABLEACTOR>();
            // As with the teleport, "ghost" has no entry in the spawned actors.
            clickable.Init("ghost", "", false);
            clickable.Play();

            Assert.True(clickable.finished);
        }
    }

    [Fact]
    public void SkippedActOfAnActorNeverSpawnedIsOnlyLogged()
    {
        using (LevelScene level = new LevelScene())
        {
            TimelineEventACT act = level.root.AddComponent<TimelineEventACT>();
            // Every queue and string is empty, so only the missing actor is under test.
            act.Init("ghost", new Queue<TimelineEventACT.ActTarget>(), "", new Queue<string>(), 0f, new Queue<string>(), "", "");

            // Skip is called without Play, and the test passes only when it throws nothing.
            Assert.Null(Record.Exception(() => act.Skip()));
        }
    }

    [Fact]
    public void ActorStandingOnItsFirstPlaceWalksOnToTheNext()
    {
        using (LevelScene level = new LevelScene())
        {
            level.PlayGameplay();
            level.Add<StoryGrid>("storyGrid");
            GameObject cat = level.Add(null, "cat", typeof(Actor), typeof(Movement));
            // The actor is registered by hand under the name the ACT row uses, as a SPAWN row
            // would register it.
            M.LM.spawnedActors["cat"] = cat;
            Queue<TimelineEventACT.ActTarget> places = new Queue<TimelineEventACT.ActTarget>();
            // A new GameObject starts at the origin, so the first place is where the cat already
            // stands and the second is one unit along x.
            places.Enqueue(new TimelineEventACT.ActTarget(Vector3.zero));
            places.Enqueue(new TimelineEventACT.ActTarget(new Vector3(1f, 0f, 0f)));
            TimelineEventACT act = level.root.AddComponent<TimelineEventACT>();
            act.Init("cat", places, "", new Queue<string>(), 0f, new Queue<string>(), "walk", "");
            act.Play();

            Assert.True(BootedGame.RunUntil(() => act.finished));
            Assert.Equal(new Vector3(1f, 0f, 0f), cat.transform.position);
        }
    }

    /// <summary>
    /// A timeline of those rows (#event, #delay, #actor, #place, #arg) in the level, as the level's
    /// sheet gives them.
    /// </summary>
    private static Timeline Sheet(LevelScene level, params string[][] rows)
    {
        TimelineSheet sheet = new TimelineSheet();
        // The five column names match the five cells of each row, which are added in the order
        // given.
        sheet.SetColumnNames(new object[] { "#event", "#delay", "#actor", "#place", "#arg" });
        foreach (string[] row in rows)
        {
            sheet.AddRow(row);
        }
        Timeline timeline = level.Add<Timeline>("timeline");
        timeline.Init(sheet);
        return timeline;
    }

    [Fact]
    public void OrderWithEveryTableLockedStillBringsItsCustomerIn()
    {
        using (LevelScene level = new LevelScene())
        {
            level.Add<Item>("coffee");
            // The only table is locked, and a spawn point tagged Spawn gives the customer
            // somewhere to come from.
            level.Add<OrderTargetTable>("Table1").locked = true;
            level.Add<CustomerTarget>("spawn").gameObject.tag = "Spawn";
            level.PlayGameplay();
            // The woman is registered after PlayGameplay, under the name the ORDER row uses.
            M.LM.spawnedActors["woman"] = level.Add(null, "woman", typeof(Actor));
            TimelineEventORDER order = M.LM.currentTimeline.gameObject.AddComponent<TimelineEventORDER>();
            // The order targets "TABLE", has no extra options and asks for a single coffee.
            order.Init("woman", "TABLE", new List<string>(), new Queue<string>(new[] { "coffee" }), "");

            order.Play();

            Assert.True(order.finished);
        }
    }

    /// <summary>
    /// An actor as its prefab holds it, with only a default skeleton: its first clip's start is
    /// reported once.
    /// </summary>
    [Fact]
    public void ActorReportsAClipStartOnce()
    {
        BootedGame.ToMainMenu();
        // The skeleton data is built in code with a single one-second "ambient" clip.
        Spine.Unity.SkeletonDataAsset skeleton = new Spine.Unity.SkeletonDataAsset();
        skeleton.GetSkeletonData(true).Animations.Add(new Spine.Animation("ambient", 1f));
        GameObject go = new GameObject("actorUnderTest", typeof(Spine.Unity.SkeletonAnimation), typeof(Actor));
        Actor actor = go.GetComponent<Actor>();
        BootedGame.SetField(actor, "defaultSkeleton", skeleton);
        int starts = 0;
        // Only starts from this actor are counted, so starts raised by other actors do not change
        // the total.
        System.Action<Actor, Spine.TrackEntry> started = (a, entry) => starts += a == actor ? 1 : 0;
        M.EM.AnimationStarted += started;
        try
        {
            actor.Init();

            Assert.Equal(1, starts);
        }
        finally
        {
            // The handler is removed before the object is destroyed, so it does not outlive the
            // test.
            M.EM.AnimationStarted -= started;
            Object.Destroy(go);
        }
    }

    [Fact]
    public void SequenceTurningTheActorPlaysEveryClipItTimes()
    {
        BootedGame.ToMainMenu();
        Spine.Unity.SkeletonDataAsset front = new Spine.Unity.SkeletonDataAsset();
        front.GetSkeletonData(true).Animations.Add(new Spine.Animation("ambient", 1f));
        Spine.Unity.SkeletonDataAsset east = new Spine.Unity.SkeletonDataAsset();
        // The east skeleton holds a two-second "wave" and a one-second "ambient".
        east.GetSkeletonData(true).Animations.Add(new Spine.Animation("wave", 2f));
        east.GetSkeletonData(true).Animations.Add(new Spine.Animation("ambient", 1f));
        GameObject go = new GameObject("actorUnderTest", typeof(Spine.Unity.SkeletonAnimation), typeof(Actor));
        Actor actor = go.GetComponent<Actor>();
        BootedGame.SetField(actor, "defaultSkeleton", front);
        BootedGame.SetField(actor, "skeletonE", east);
        try
        {
            actor.Init();
            // An ACT row's emotes: a wave turned east, then the ambient pose.
            float duration;
            // The queue plays "wave" on the east skeleton and then "ambient", so the reported
            // duration is 2 plus 1, or 3 seconds.
            actor.PlaySequence(new Queue<string>(new[] { "wave(skl=e)", "ambient" }), out duration, true);

            Assert.Equal(3f, duration);
            // Track 0 must still be playing the first clip of the sequence.
            Assert.Equal("wave", go.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name);
        }
        finally
        {
            Object.Destroy(go);
        }
    }

    /// <summary>
    /// A MINIGAME row's event for that minigame, as the timeline makes it.
    /// </summary>
    private static TimelineEventMINIGAME MinigameEvent(Minigame minigame)
    {
        // The event is attached to the level manager's object and given no arguments.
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
        // "3" is the count of lines that a "no" answer skips.
        tutorial.Init("", timeline, "3", "");
        return tutorial;
    }
}
