/*
 * Checks the program's start: Boot in this process for the sheets, and BootedGame.RunStart for
 * whole runs in a process of their own, each fed input lines and a new persistent folder, whose
 * output log is then matched. Inputs are echoed with a leading > before what they cause.
 * RunStartWith sets environment settings for one run and removes them afterwards, so no later test
 * sees them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootReachesTheMainMenuWithTheSheetsRead()
    {
        BootedGame.Boot();

        Assert.Equal(MainManager.ContentType.MainMenu, BootedGame.FirstContent);
        // Level rows keep the sheet's order, so 0_2 comes after 1_2.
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
        // A new folder has no profile, so the new-profile popup is up first and the name is typed
        // straight into it; 600 frames let the level run to its first OBJECTIVE event.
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

        // [^>]* allows no echoed input between the credits and the main menu, so the credits end
        // in the menu by themselves.
        Assert.Matches("ContentLoaded CutsceneCredits[^>]*ContentLoaded MainMenu", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Unknown input: key NotAKey", output);
    }

    [Fact]
    public void DebugModeSettingTurnsTheDebugToolsOn()
    {
        string output = RunStartWith(new[] { "GAME_DEBUG_MODE=1" }, BootedGame.NewFolder(), "key BackQuote");

        // A popup shows right after the backquote key, with nothing in between.
        Assert.Matches(@"> key BackQuote\s+PopupShow", output);
    }

    /// <summary>
    /// The consent popup's close animation ends, and its accept plays the main menu again.
    /// </summary>
    [Fact]
    public void PublishersManagerSettingAsksConsentFirstAndItsDemoOffersThePurchase()
    {
        string output = RunStartWith(new[] { "GAME_PUBLISHING_MANAGER=PellaNoPublishingManager", "GAME_DEMO_LAST_LEVEL=1_1" }, BootedGame.NewFolder(),
            "click UIManager/privacyPolicyPopup/_acceptButton",
            "text UIManager/newProfilePopup/nameInput Anna",
            "click UIManager/newProfilePopup/acceptButton",
            "click UIManager/mainMenu/purchaseButton");

        // The consent popup comes first; after accepting, the main menu loads, the new-profile
        // popup shows over it, and the main menu loads again once the profile is made.
        Assert.Matches(@"PopupShow privacyPolicyPopup\s+ContentLoaded MainMenu\s+> click \S+\s+PopupShow newProfilePopup\s+ContentLoaded MainMenu", output);
        Assert.Contains("AppsFlyer: event paywall_shown {from=main_menu}", output);
    }

    [Fact]
    public void DemoSettingsEndTheDefaultManagersDemoWithThePaywall()
    {
        string output = RunStartWith(new[] { "GAME_DEMO_LAST_LEVEL=1_1", "GAME_DEMO_END=Paywall" }, BootedGame.NewFolder(),
            "text UIManager/newProfilePopup/nameInput Anna",
            "click UIManager/newProfilePopup/acceptButton",
            "click UIManager/mainMenu/purchaseButton");

        // With the default manager, the purchase click loads the Paywall content right after it.
        Assert.Contains("> click UIManager/mainMenu/purchaseButton\nContentLoaded Paywall", output);
    }

    /// <summary>
    /// Folders holding a version's stamp, as an earlier install leaves it.
    /// </summary>
    [Fact]
    public void DownloadSettingsAskAnOlderInstallForTheUpdate()
    {
        string[] settings = { "GAME_VERSION=2", "GAME_REQUIRED_DOWNLOAD=full", "GAME_DOWNLOAD_SIZE=40000000" };
        string older = BootedGame.NewFolder();
        string current = BootedGame.NewFolder();
        // Stamps lie in AssetsVersion, one file named after the required download, here full.
        Directory.CreateDirectory(Path.Combine(older, "AssetsVersion"));
        Directory.CreateDirectory(Path.Combine(current, "AssetsVersion"));
        // The older folder's stamp, 1, is below GAME_VERSION 2, so that start asks with a
        // confirmation popup after the main menu; the current folder's stamp matches and nothing
        // is asked.
        File.WriteAllText(Path.Combine(older, "AssetsVersion", "full.txt"), "1");
        File.WriteAllText(Path.Combine(current, "AssetsVersion", "full.txt"), "2");

        Assert.Contains("ContentLoaded MainMenu\nPopupShow confirmationPopup", RunStartWith(settings, older));
        Assert.DoesNotContain("PopupShow confirmationPopup", RunStartWith(settings, current));
    }

    /// <summary>
    /// A splash image and a splash clip that cannot be read (links to files that are gone) are
    /// skipped.
    /// </summary>
    [Fact]
    public void UnreadableSplashFilesAreSkipped()
    {
        string sheets = UnityEngine.Application.streamingAssetsPath;
        string assets = BootedGame.NewFolder();
        // Every streaming asset is copied to a new folder, so the broken links are added without
        // touching the real assets.
        foreach (string file in Directory.GetFiles(sheets, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, Path.GetRelativePath(sheets, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // Both links point at a path never created, so reading them fails.
        File.CreateSymbolicLink(Path.Combine(assets, "SplashScreens", "gone.png"), Path.Combine(assets, "none"));
        File.CreateSymbolicLink(Path.Combine(assets, "SplashScreens", "gone.mp4"), Path.Combine(assets, "none"));

        Assert.Contains("ContentLoaded MainMenu", RunStartWith(new[] { "GAME_STREAMING_ASSETS_PATH=" + assets }, BootedGame.NewFolder()));
    }

    /// <summary>
    /// The start with these settings, NAME=value, for its run only.
    /// </summary>
    private static string RunStartWith(string[] settings, string persistentFolder, params string[] lines)
    {
        foreach (string setting in settings)
        {
            // Split in two at the first =, so a value such as a path keeps any = it holds.
            string[] pair = setting.Split('=', 2);
            Environment.SetEnvironmentVariable(pair[0], pair[1]);
        }
        try
        {
            return BootedGame.RunStart(persistentFolder, lines);
        }
        finally
        {
            foreach (string setting in settings)
            {
                // null removes the variable.
                Environment.SetEnvironmentVariable(setting.Split('=')[0], null);
            }
        }
    }
}
