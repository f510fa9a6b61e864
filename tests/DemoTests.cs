/*
 * Covers the demo mode of DefaultPublishingManager. Each test uses SetField to end the demo at
 * level "1_1" with the paywall, keeps the values it replaced, and writes them back in finally. The
 * tests check three paths: the main menu's purchase button, whose paywall cancel plays the
 * game-end credits and then the map; a level past the demo, which is sent to the paywall instead;
 * and the demo's last level, which returns to the map after its intro.
 */
using System.Collections.Generic;
using Xunit;

public class DemoTests
{
    [Fact]
    public void DemoOffersThePaywallWhoseCancelPlaysTheCreditsThenTheMap()
    {
        BootedGame.ToMainMenu();
        // This check comes before the demo fields are set: with the scene's own settings, the
        // purchase button is hidden.
        Assert.False(M.UI.mainMenu.purchaseButton.gameObject.activeSelf);
        DefaultPublishingManager publishing = (DefaultPublishingManager)M.CFG.publishingManager;
        bool? gameEnd = null;
        System.Action<bool> creditsStarted = end => gameEnd = end;
        M.EM.CreditsStarted += creditsStarted;
        List<MainManager.ContentType> contents = new List<MainManager.ContentType>();
        System.Action<MainManager.ContentType, MainManager.ContentType, string> loaded = (type, source, level) => contents.Add(type);
        object lastLevel = BootedGame.SetField(publishing, "_demoLastLevel", "1_1");
        object endContent = BootedGame.SetField(publishing, "demoEndContent", C.DemoEndContentType.Paywall);
        try
        {
            // The main menu is reopened so that it reads the demo settings, and the purchase
            // button can then be clicked.
            BootedGame.ToMainMenu();
            Host.Execute("click UIManager/mainMenu/purchaseButton");
            Assert.Equal(MainManager.ContentType.Paywall, M.MM.GetContentType);

            // The handler is subscribed only after the paywall is open, so the list holds just the
            // contents that the cancel click loads.
            M.EM.ContentLoaded += loaded;
            Host.Execute("click UIManager/paywallMenu/cancelButton");

            // The cancel loads the credits and then the map within this one click, and the credits
            // start as game-end credits.
            Assert.Equal(new[] { MainManager.ContentType.CutsceneCredits, MainManager.ContentType.MapMenu }, contents);
            Assert.True(gameEnd);
        }
        finally
        {
            M.EM.CreditsStarted -= creditsStarted;
            M.EM.ContentLoaded -= loaded;
            BootedGame.SetField(publishing, "_demoLastLevel", lastLevel);
            BootedGame.SetField(publishing, "demoEndContent", endContent);
            BootedGame.ToMainMenu();
        }
    }

    [Fact]
    public void ALevelPastTheDemoEndsTheDemoInsteadOfPlaying()
    {
        BootedGame.ToMainMenu();
        M.MM.PlayContent(MainManager.ContentType.MapMenu);
        DefaultPublishingManager publishing = (DefaultPublishingManager)M.CFG.publishingManager;
        object lastLevel = BootedGame.SetField(publishing, "_demoLastLevel", "1_1");
        object endContent = BootedGame.SetField(publishing, "demoEndContent", C.DemoEndContentType.Paywall);
        try
        {
            // What the map's briefing does for 1_2.
            M.MM.PlayLevel("1_2", LevelManager.TimelineType.Summary);
            // Two frames give the redirect time to load the paywall.
            Host.Frames(2);

            Assert.Equal(MainManager.ContentType.Paywall, M.MM.GetContentType);
            // The paywall records the map as its source, and the level ID never switches to "1_2".
            Assert.Equal(MainManager.ContentType.MapMenu, M.MM.GetSourceContentType);
            Assert.NotEqual("1_2", M.MM.LevelID);
        }
        finally
        {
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
            // The map is entered from gameplay, not from the paywall, even though "1_1" is the
            // demo's last level.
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
