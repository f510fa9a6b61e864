using System.Collections.Generic;
using Xunit;

public class StartTests
{
    public StartTests()
    {
        BootedGame.Boot();
    }

    [Fact]
    public void BootReachesTheMainMenuWithTheSheetsRead()
    {
        Assert.Equal(MainManager.ContentType.MainMenu, BootedGame.FirstContent);
        Assert.Equal(new[] { "0_1", "1_1", "1_2", "0_2" }, new List<string>(M.MM.LevelSheet.rows.Keys));
        Assert.NotNull(M.MM.BalanceSheet);
        Assert.Equal("OK", M.LANG["ui_ok"]);
    }

    [Fact]
    public void TypedInputPlaysTheFirstLevelToItsGameplayTimeline()
    {
        List<string> events = new List<string>();
        M.EM.TimelineEventStarted += timelineEvent => events.Add(timelineEvent.GetType().Name);

        foreach (string line in new[]
        {
            "text UIManager/newProfilePopup/nameInput Anna",
            "click UIManager/newProfilePopup/acceptButton",
            "send UIManager/mainMenu OnClickPlay",
            "send UIManager/mapMenu/locationPopup ShowBriefingPopup 1_1",
            "click UIManager/briefingPopup/playButton",
            "frames 600"
        })
        {
            Assert.True(Host.Execute(line));
        }

        Assert.Equal("Anna", M.PP.GetCurrentName());
        Assert.Equal(MainManager.ContentType.GamePlay, M.MM.GetContentType);
        Assert.Equal("1_1", M.MM.LevelID);
        Assert.Contains("TimelineEventOBJECTIVE", events);
    }
}
