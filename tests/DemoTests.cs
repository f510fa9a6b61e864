using Xunit;

public class DemoTests
{
    [Fact]
    public void DemoOffersThePaywallWhoseCancelPlaysTheCredits()
    {
        BootedGame.ToMainMenu();
        Assert.False(M.UI.mainMenu.purchaseButton.gameObject.activeSelf);
        DefaultPublishingManager publishing = (DefaultPublishingManager)M.CFG.publishingManager;
        bool? gameEnd = null;
        System.Action<bool> creditsStarted = end => gameEnd = end;
        M.EM.CreditsStarted += creditsStarted;
        object lastLevel = BootedGame.SetField(publishing, "_demoLastLevel", "1_1");
        object endContent = BootedGame.SetField(publishing, "demoEndContent", C.DemoEndContentType.Paywall);
        try
        {
            BootedGame.ToMainMenu();
            Host.Execute("click UIManager/mainMenu/purchaseButton");
            Assert.Equal(MainManager.ContentType.Paywall, M.MM.GetContentType);

            Host.Execute("click UIManager/paywallMenu/cancelButton");

            Assert.Equal(MainManager.ContentType.CutsceneCredits, M.MM.GetContentType);
            Assert.Equal(MainManager.ContentType.Paywall, M.MM.GetSourceContentType);
            Assert.True(gameEnd);
        }
        finally
        {
            M.EM.CreditsStarted -= creditsStarted;
            BootedGame.SetField(publishing, "_demoLastLevel", lastLevel);
            BootedGame.SetField(publishing, "demoEndContent", endContent);
            BootedGame.ToMainMenu();
        }
    }

    [Fact]
    public void DemosLastLevelPlayedOnlyToItsIntroReturnsToTheMap()
    {
        BootedGame.ToMainMenu();
        DefaultPublishingManager publishing = (DefaultPublishingManager)M.CFG.publishingManager;
        object lastLevel = BootedGame.SetField(publishing, "_demoLastLevel", "1_1");
        object endContent = BootedGame.SetField(publishing, "demoEndContent", C.DemoEndContentType.Paywall);
        try
        {
            // What the scene preview does for a level's intro.
            M.LM.targetTimelineType = LevelManager.TimelineType.Intro;
            M.MM.PlayLevel("1_1", LevelManager.TimelineType.Intro);

            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.MapMenu));
            Assert.Equal(MainManager.ContentType.GamePlay, M.MM.GetSourceContentType);
        }
        finally
        {
            BootedGame.SetField(publishing, "_demoLastLevel", lastLevel);
            BootedGame.SetField(publishing, "demoEndContent", endContent);
            BootedGame.ToMainMenu();
        }
    }
}
