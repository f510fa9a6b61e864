/*
 * Follows how one piece of content leads to the next: the epilogue's outro goes to the credits and
 * then the map, the epilogue intro is replayed from the map's preview, and a level's location
 * scene cannot be loaded and is replaced by an object the test builds. Two tests need no play at
 * all: the level ID helpers and the log file. Each test that plays starts and ends at the main
 * menu and removes its event handlers in finally. This leaves the booted game, which every test
 * shares, as it was found.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ContentFlowTests
{
    [Fact]
    public void EpilogueEndsInTheGameEndCreditsWhichEndOnTheMap()
    {
        BootedGame.ToMainMenu();
        List<string> credits = new List<string>();
        // Records the flag that CreditsStarted passes; these credits are expected to report True.
        System.Action<bool> started = end => credits.Add("started " + end);
        System.Action finished = () => credits.Add("finished");
        M.EM.CreditsStarted += started;
        M.EM.CreditsFinished += finished;
        try
        {
            // What the last level's end does.
            M.MM.PlayContent(MainManager.ContentType.CutsceneOutro, MainManager.ContentType.GamePlay);

            // Waits up to BootedGame's default of 1500 frames for the credits to load.
            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.CutsceneCredits));
            // The credits run under the epilogue's level ID and name the outro as the content they
            // came from.
            Assert.Equal("0_2", M.MM.LevelID);
            Assert.Equal(MainManager.ContentType.CutsceneOutro, M.MM.GetSourceContentType);
            // One more frame is enough for the credits to finish and the map to load.
            Host.Frames(1);
            Assert.Equal(MainManager.ContentType.MapMenu, M.MM.GetContentType);
            Assert.Equal(new[] { "started True", "finished" }, credits);
        }
        finally
        {
            M.EM.CreditsStarted -= started;
            M.EM.CreditsFinished -= finished;
            BootedGame.ToMainMenu();
        }
    }

    [Fact]
    public void EpiloguesIntroReplayedFromThePreviewReturnsToTheMapWithThePreview()
    {
        BootedGame.ToMainMenu();
        M.MM.PlayContent(MainManager.ContentType.MapMenu);
        try
        {
            // What a scene preview slot does for the epilogue's intro.
            M.UI.PreservePopup(M.UI.scenePreviewPopup);
            // The target timeline is set before PlayLevel, so the level plays only as far as its
            // intro.
            M.LM.targetTimelineType = LevelManager.TimelineType.Intro;
            M.MM.PlayLevel("0_2", LevelManager.TimelineType.Intro);

            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.CutsceneOutro));
            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.MapMenu));
            Assert.Equal(MainManager.ContentType.CutsceneOutro, M.MM.GetSourceContentType);
            Assert.True(M.UI.scenePreviewPopup.isOpen);
        }
        finally
        {
            // Leaves the finishing timeline at Summary for the later tests, which play levels in
            // the same game.
            M.LM.timelineTypeToFinishAfter = LevelManager.TimelineType.Summary;
            BootedGame.ToMainMenu();
        }
    }

    /// <summary>
    /// The level's scene is not written, so the test holds its Root with the level's sounds.
    /// </summary>
    [Fact]
    public void LevelLoadsItsScenesAndSoundsAndLeavingItEndsIt()
    {
        BootedGame.ToMainMenu();
        // The object takes the location scene's name. Level 1_1 has location 1, the same number
        // SplitLocationName reads from "01_village", so this object becomes the level object when
        // the real scene fails to load.
        GameObject location = new GameObject("01_village", typeof(Root.Root), typeof(ClipSet));
        AudioClip door = new AudioClip { name = "door" };
        location.GetComponent<ClipSet>().clips = new[] { door };
        List<string> events = new List<string>();
        System.Action<TimelineEvent> started = timelineEvent => events.Add(timelineEvent.GetType().Name);
        // The console is captured so the scene-load failure message can be checked. The original
        // writer is restored in finally.
        TextWriter console = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            // What Root does when the level's scene is opened directly.
            MainManager.SceneName = "1_1";
            M.MM.PlayNextContent();

            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.GamePlay));
            Assert.Contains("Scene '01_village' couldn't be loaded", output.ToString());
            Assert.Same(location, M.MM.levelObject);
            Assert.Same(door, location.GetComponent<ClipSet>().GetAudio("door"));

            // What the settings' map button confirms.
            M.MM.PlayContent(MainManager.ContentType.MapMenu, MainManager.ContentType.GamePlay, true);
            // The handler is subscribed only after leaving for the map, so any timeline event in
            // the next 300 frames would mean the level was still running.
            M.EM.TimelineEventStarted += started;
            Host.Frames(300);
            Assert.Empty(events);
            // Root's level plays once; the next content is the main menu.
            M.MM.PlayNextContent();
            Assert.Equal(MainManager.ContentType.MainMenu, M.MM.GetContentType);
        }
        finally
        {
            System.Console.SetOut(console);
            M.EM.TimelineEventStarted -= started;
            Object.Destroy(location);
            BootedGame.ToMainMenu();
        }
    }

    [Fact]
    public void LevelIdsSplitIntoLocationAndLevelAndMergeBack()
    {
        int location;
        int level;
        // "12_3" splits at the underscore into location 12 and level 3, and MergeLevelID joins the
        // two numbers back into the same text.
        MainManager.SplitLevelID("12_3", out location, out level);
        Assert.Equal(new[] { 12, 3 }, new[] { location, level });
        Assert.Equal("12_3", MainManager.MergeLevelID(location, level));
        // The leading zero of "03" is dropped, giving location 3.
        MainManager.SplitLocationName("03_village", out location);
        Assert.Equal(3, location);
    }

    [Fact]
    public void GameLogLinesGoToTheLogFileUnderPersistentData()
    {
        BootedGame.Boot();

        M.DM.LogWarning("test warning");

        Assert.Matches(@"^log_.+\.csv$", C.LOG_FILE_NAME);
        string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "log", C.LOG_FILE_NAME));
        // The first line, "sep=;", tells spreadsheet programs that fields are separated by
        // semicolons.
        Assert.Equal("sep=;", lines[0]);
        // Each entry ends with its level and message as semicolon-separated fields, followed by a
        // trailing separator.
        Assert.EndsWith(";Warning;test warning;", lines[lines.Length - 1]);
    }
}
