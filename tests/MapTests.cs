/*
 * Checks the map's location popup with level buttons built here: each test saves the popup's
 * levelButtons array, puts its own buttons in, sets locationName to 01_village, calls Init before
 * Open, and puts the saved array back in finally. The first test clicks by object path through
 * Host.Execute; the second runs inside a LevelScene, whose Dispose undoes the profile change it
 * makes.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// The location's level buttons lie in the map's background scene, which is not written: the
    /// test holds two, for 1_1 and the locked 1_2.
    /// </summary>
    [Fact]
    public void LevelButtonOpensItsBriefingUnlessTheLevelIsLocked()
    {
        BootedGame.ToMainMenu();
        M.MM.PlayContent(MainManager.ContentType.MapMenu);
        LocationPopup popup = M.UI.mapMenu.locationPopup;
        LevelButton[] sceneButtons = popup.levelButtons;
        // The level data is changed in place, and its unlocked flag is saved first so finally can
        // restore it; with 1_2 locked, its button asks for confirmation instead of opening the
        // briefing.
        PlayerProfile.LevelData second = M.PP.GetLevelData("1_2");
        bool unlocked = second.unlocked;
        second.unlocked = false;
        popup.levelButtons = new LevelButton[2];
        try
        {
            for (int i = 0; i < popup.levelButtons.Length; i++)
            {
                // The name, level plus index, is the path the clicks below use: level0 is 1_1 and
                // level1 is 1_2.
                GameObject button = new GameObject("level" + i, typeof(LevelButton), typeof(Root.SkinableButton), typeof(Animator));
                button.transform.SetParent(popup.transform, false);
                popup.levelButtons[i] = button.GetComponent<LevelButton>();
            }
            popup.locationName = "01_village";
            popup.Init();
            popup.Open();

            Host.Execute("click UIManager/mapMenu/locationPopup/level1");
            Assert.True(M.UI.confirmationPopup.isOpen);
            Assert.False(M.UI.briefingPopup.isOpen);
            Host.Execute("click UIManager/mapMenu/locationPopup/level0");
            Assert.True(M.UI.briefingPopup.isOpen);
        }
        finally
        {
            // Close(true) shuts at once the confirmation popup that the locked level's click left
            // open.
            foreach (LevelButton button in popup.levelButtons)
            {
                Object.Destroy(button.gameObject);
            }
            popup.levelButtons = sceneButtons;
            second.unlocked = unlocked;
            M.UI.confirmationPopup.Close(true);
            BootedGame.ToMainMenu();
        }
    }


    /// <summary>
    /// A level button as the map's scene may hold one, without Animator, for the level that the
    /// last one's end unlocked.
    /// </summary>
    [Fact]
    public void NewlyUnlockedLevelsButtonPlaysItsUnlockOnce()
    {
        using (LevelScene level = new LevelScene())
        {
            M.MM.PlayContent(MainManager.ContentType.MapMenu);
            LocationPopup popup = M.UI.mapMenu.locationPopup;
            LevelButton[] sceneButtons = popup.levelButtons;
            // Parented to the popup, not to the level's root, so Dispose would not remove it and
            // finally destroys it; it has no Animator, unlike the first test's buttons.
            LevelButton button = level.Add(popup.gameObject, "level0", typeof(LevelButton), typeof(Root.SkinableButton)).GetComponent<LevelButton>();
            popup.levelButtons = new[] { button };
            try
            {
                // What completing 1_1 does.
                M.PP.SetCurrentLevel("1_2");
                popup.locationName = "01_village";
                popup.Init();
                popup.Open();

                Assert.Equal("1_2", button.levelName);
                Assert.True(M.PP.GetLevelData("1_2").unlockAnimationPlayed);
            }
            finally
            {
                Object.Destroy(button.gameObject);
                popup.levelButtons = sceneButtons;
            }
        }
    }
}
