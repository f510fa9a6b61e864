using System.Collections.Generic;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootReachesTheMainMenuWithTheSheetsRead()
    {
        BootedGame.Boot();

        Assert.Equal(MainManager.ContentType.MainMenu, BootedGame.FirstContent);
        Assert.Equal(new[] { "0_1", "1_1", "1_2", "0_2" }, new List<string>(M.MM.LevelSheet.rows.Keys));
        Assert.NotNull(M.MM.BalanceSheet);
        Assert.Equal("OK", M.LANG["ui_ok"]);
    }

    /// <summary>
    /// In a process of its own, as the program runs: without art the level stalls at INIT_PC, and
    /// the shared game must not keep a stalled level.
    /// </summary>
    [Fact]
    public void TypedInputPlaysTheFirstLevelFromTheMapToItsGameplayTimeline()
    {
        string output = BootedGame.RunStart(BootedGame.NewFolder(),
            "text UIManager/newProfilePopup/nameInput Anna",
            "click UIManager/newProfilePopup/acceptButton",
            "send UIManager/mainMenu OnClickPlay",
            "send UIManager/mapMenu/locationPopup ShowBriefingPopup 1_1",
            "click UIManager/briefingPopup/playButton",
            "frames 600");

        Assert.Contains("PopupShow briefingPopup", output);
        Assert.Contains("ContentLoaded GamePlay 1_1", output);
        Assert.Contains("TimelineEvent TimelineEventOBJECTIVE", output);
    }

    /// <summary>
    /// In a process of its own: no level has played yet.
    /// </summary>
    [Fact]
    public void FirstClickOpensTheSettingsWhoseCreditsEndInTheMainMenuAndABadKeyIsReported()
    {
        string output = BootedGame.RunStart(BootedGame.NewFolder(),
            "click UIManager/mainMenu/settingsButton",
            "click UIManager/settingsPopup/creditsButton",
            "key NotAKey",
            "frames 1");

        Assert.Matches("ContentLoaded CutsceneCredits[^>]*ContentLoaded MainMenu", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Unknown input: key NotAKey", output);
    }

    [Fact]
    public void DebugModeSettingTurnsTheDebugToolsOn()
    {
        System.Environment.SetEnvironmentVariable("GAME_DEBUG_MODE", "1");
        try
        {
            string output = BootedGame.RunStart(BootedGame.NewFolder(), "key BackQuote");

            Assert.Matches(@"> key BackQuote\s+PopupShow", output);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_DEBUG_MODE", null);
        }
    }
}
