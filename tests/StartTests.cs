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
}
