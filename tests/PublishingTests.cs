/*
 * Checks the publishing layer: the ads binding, which initialises at once and has no ad ready, and
 * the publisher's manager put on the MainConfig object in place of the default one. Console output
 * is captured so the promotion and paywall event lines the manager writes can be matched; finally
 * puts back the console, a new default manager and the main menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using obrario;
using UnityEngine;
using Xunit;

public class PublishingTests
{
    [Fact]
    public void AdsBindingInitialisesAndReportsNoAdReady()
    {
        Assert.False(AdManager.isInitialized());
        int initialised = 0;
        // The callback has run once by the time initialize returns, as the count checked right
        // after shows.
        AdManager.initialize(() => initialised++, "");

        Assert.Equal(1, initialised);
        Assert.True(AdManager.isInitialized());
        Assert.False(AdManager.isInterstitialReady());
        Assert.False(AdManager.isRewardedVideoReady());
        Dictionary<string, string> tracking = new Dictionary<string, string> { { "from", "test" } };
        Assert.Equal(AdResult.NotLoadedYet, AdManager.showInterstitial(tracking, state => { }));
        Assert.Equal(AdResult.NotLoadedYet, AdManager.showRewardedVideo(tracking, state => { }));
    }

    /// <summary>
    /// The publisher's manager on the MainConfig object in place of the default one, with the demo
    /// that the publisher's scene sets, before consent. The paywall stand-in answers cancelled.
    /// </summary>
    [Fact]
    public void PublishersManagerAsksConsentAndItsCancelledPaywallKeepsTheDemo()
    {
        BootedGame.ToMainMenu();
        GameObject config = M.CFG.mainConfig.gameObject;
        // DestroyImmediate removes the default manager now rather than at frame end, so only the
        // publisher's manager is on the object when the main menu starts.
        UnityEngine.Object.DestroyImmediate(config.GetComponent<DefaultPublishingManager>());
        PellaNoPublishingManager publisher = config.AddComponent<PellaNoPublishingManager>();
        // SetField writes private fields: demo mode on, with 1_1 as the demo's last level.
        BootedGame.SetField(publisher, "_isDemo", true);
        BootedGame.SetField(publisher, "_defaultDemoLastLevel", "1_1");
        M.CFG.publishingManager = publisher;
        // Without consent the main menu shows the consent popup and hides the play button.
        C.PRIVACY_POLICY_ACCEPTED = false;
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            BootedGame.ToMainMenu();
            Assert.Contains(M.UI.privacyPolicyPopup, M.UI.openPopups);
            Assert.False(M.UI.mainMenu.playButton.gameObject.activeSelf);
            Host.Execute("click UIManager/privacyPolicyPopup/_acceptButton");
            Assert.True(C.PRIVACY_POLICY_ACCEPTED);
            // The popup's close animation ends and the main menu plays again, now with consent.
            Assert.True(BootedGame.RunUntil(() => M.UI.mainMenu.playButton.gameObject.activeSelf));
            Assert.False(M.UI.privacyPolicyPopup.gameObject.activeSelf);

            // The cancelled paywall leaves the main menu as it was, with its purchase button still
            // shown.
            Host.Execute("click UIManager/mainMenu/purchaseButton");
            Assert.Contains("Promotion: PayWallCancel, none shown\nAppsFlyer: event paywall_shown {from=main_menu}", log.ToString());
            Assert.Equal(MainManager.ContentType.MainMenu, M.MM.GetContentType);
            Assert.True(M.UI.mainMenu.purchaseButton.gameObject.activeSelf);

            // Plays 1_1 from its intro until the map shows, so it is the level just played.
            M.LM.targetTimelineType = LevelManager.TimelineType.Intro;
            M.MM.PlayLevel("1_1", LevelManager.TimelineType.Intro);
            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.MapMenu));
            // The demo's last level played through: what its end does.
            M.LM.timelineTypeToFinishAfter = LevelManager.TimelineType.Summary;
            // After the demo's last level the paywall is offered again, this time from the level;
            // once cancelled, the map loads for 1_1 with GamePlay as its source and the demo stays
            // on.
            M.MM.PlayContentAfterLevel();
            Host.Frames(2);
            Assert.Contains("Promotion: PayWallCancel, none shown\nAppsFlyer: event paywall_shown {from=level}\nContentLoaded MapMenu 1_1", log.ToString());
            Assert.Equal(MainManager.ContentType.GamePlay, M.MM.GetSourceContentType);
            Assert.True(publisher.IsDemo);
        }
        finally
        {
            Console.SetOut(console);
            UnityEngine.Object.DestroyImmediate(publisher);
            M.CFG.publishingManager = config.AddComponent<DefaultPublishingManager>();
            M.CFG.publishingManager.Init();
            BootedGame.ToMainMenu();
        }
    }
}
