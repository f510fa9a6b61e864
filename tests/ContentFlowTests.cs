using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ContentFlowTests
{
    [Fact]
    public void EpilogueEndsInTheGameEndCreditsWhichFinishWhenLeft()
    {
        BootedGame.ToMainMenu();
        List<string> credits = new List<string>();
        System.Action<bool> started = end => credits.Add("started " + end);
        System.Action finished = () => credits.Add("finished");
        M.EM.CreditsStarted += started;
        M.EM.CreditsFinished += finished;
        try
        {
            // What the last level's end does.
            M.MM.PlayContent(MainManager.ContentType.CutsceneOutro, MainManager.ContentType.GamePlay);

            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.CutsceneCredits));
            Assert.Equal("0_2", M.MM.LevelID);
            Assert.Equal(MainManager.ContentType.CutsceneOutro, M.MM.GetSourceContentType);
            BootedGame.ToMainMenu();
            Assert.Equal(new[] { "started True", "finished" }, credits);
        }
        finally
        {
            M.EM.CreditsStarted -= started;
            M.EM.CreditsFinished -= finished;
        }
    }

    [Fact]
    public void LevelIdsSplitIntoLocationAndLevelAndMergeBack()
    {
        int location;
        int level;
        MainManager.SplitLevelID("12_3", out location, out level);
        Assert.Equal(new[] { 12, 3 }, new[] { location, level });
        Assert.Equal("12_3", MainManager.MergeLevelID(location, level));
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
        Assert.Equal("sep=;", lines[0]);
        Assert.EndsWith(";Warning;test warning;", lines[lines.Length - 1]);
    }
}
