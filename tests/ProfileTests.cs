/*
 * Drives profile creation, switching and deletion through menu commands sent with Host.Execute,
 * and checks the result both on M.PP and on a new PlayerProfile built from what PlayerPrefs holds.
 * Also checks that an encoded slot missing a level decodes with it, and which typed names the
 * new-profile popup accepts. Each test starts and ends at the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void NewProfileIsSavedPlaysThePrologueAndIsSwitchedAndDeletedInThePopup()
    {
        BootedGame.ToMainMenu();
        // The new profile is appended, so it sits at index slots; the switch and delete steps
        // below address it by that number.
        int slots = M.PP.GetSlotsCount();
        List<MainManager.ContentType> contents = new List<MainManager.ContentType>();
        // Collects each loaded content type in order; it is removed in finally so later loads do
        // not reach the list.
        System.Action<MainManager.ContentType, MainManager.ContentType, string> loaded = (type, source, level) => contents.Add(type);
        M.EM.ContentLoaded += loaded;
        try
        {
            Host.Execute("send UIManager/mainMenu OnClickNewProfile");
            Host.Execute("text UIManager/newProfilePopup/nameInput Bob");
            Host.Execute("click UIManager/newProfilePopup/acceptButton");
            Assert.True(BootedGame.RunUntil(() => M.MM.GetContentType == MainManager.ContentType.MapMenu));

            Assert.Equal(new[] { MainManager.ContentType.CutsceneIntro, MainManager.ContentType.MapMenu }, contents);
            Assert.Equal("0_1", M.MM.LevelID);
            PlayerProfile reloaded = new PlayerProfile();
            // A separate PlayerProfile on the saved selectedSlot shows that the name and the extra
            // slot were written to PlayerPrefs, not only held by M.PP.
            reloaded.SelectSlot(PlayerPrefs.GetInt("selectedSlot", 0));
            Assert.Equal("Bob", reloaded.GetCurrentName());
            Assert.Equal(slots + 1, reloaded.GetSlotsCount());

            BootedGame.ToMainMenu();
            Host.Execute("send UIManager/mainMenu OnClickOpenProfile");
            Host.Execute("click UIManager/changeProfilePopup/profile0/button");
            Host.Execute("click UIManager/changeProfilePopup/okButton");
            Assert.Equal(M.PP.GetSlotsNames()[0], M.PP.GetCurrentName());
            Host.Execute("send UIManager/mainMenu OnClickOpenProfile");
            // profile0 is the first slot; profile plus slots is Bob's, the last one.
            Host.Execute("click UIManager/changeProfilePopup/profile" + slots + "/button");
            Host.Execute("click UIManager/changeProfilePopup/okButton");
            Assert.Equal("Bob", M.PP.GetCurrentName());

            // Bob, selected and last, is deleted: the one before is selected, at the next start
            // too, and the settings and the consent stay.
            Host.Execute("send UIManager/mainMenu OnClickOpenProfile");
            Host.Execute("click UIManager/changeProfilePopup/deleteProfileButton");
            Host.Execute("click UIManager/confirmationPopup/confirmButton");
            Assert.Equal(M.PP.GetSlotsNames()[slots - 1], M.PP.GetCurrentName());
            // The selected index is stored too: slots minus 1, the slot that is now last.
            Assert.Equal(slots - 1, PlayerPrefs.GetInt("selectedSlot"));
            Assert.DoesNotContain("Bob", new PlayerProfile().GetSlotsNames());
            Assert.True(C.PRIVACY_POLICY_ACCEPTED);
            Assert.Equal(C.DEFAULT_MUSIC_VOLUME, PlayerPrefs.GetFloat(C.MUSIC_VOLUME_KEY));
        }
        finally
        {
            M.EM.ContentLoaded -= loaded;
            // Closed at once, should the test have stopped while it was open.
            M.UI.confirmationPopup.Close(true);
            BootedGame.ToMainMenu();
        }
    }

    /// <summary>
    /// A save from before level 1_2 was in the level sheet loads with 1_2, locked.
    /// </summary>
    [Fact]
    public void OlderSaveLoadsTheLevelsAddedSince()
    {
        BootedGame.ToMainMenu();
        // A new slot holds 1_2; removing it makes its encoding like a save made before 1_2
        // existed.
        PlayerProfile.Slot older = new PlayerProfile.Slot("Old");
        older.levels.Remove("1_2");
        PlayerProfile.Slot loaded = new PlayerProfile.Slot(null);

        // Decode keeps 1_1 as encoded, unlocked, and adds the missing 1_2 locked.
        loaded.Decode(older.Encode());

        Assert.True(loaded.levels["1_1"].unlocked);
        Assert.False(loaded.levels["1_2"].unlocked);
    }

    /// <summary>
    /// Each case gives the typed text, what the input holds afterwards and whether accept is
    /// enabled: Kim! loses its exclamation mark and is accepted, while BootedGame.PlayerName is
    /// kept in the field but refused as a taken name.
    /// </summary>
    [Theory]
    [InlineData("Al", "Al", false)]
    [InlineData("A b", "A b", false)]
    [InlineData(BootedGame.PlayerName, BootedGame.PlayerName, false)]
    [InlineData("Kim!", "Kim", true)]
    public void NewProfileNameNeedsThreeLettersNoForbiddenCharacterAndNoTakenName(string typed, string kept, bool accepted)
    {
        BootedGame.ToMainMenu();
        Host.Execute("send UIManager/mainMenu OnClickNewProfile");

        Host.Execute("text UIManager/newProfilePopup/nameInput " + typed);

        Assert.Equal(kept, M.UI.newProfilePopup.nameInput.text);
        Assert.Equal(accepted, M.UI.newProfilePopup.acceptButton.interactable);
        BootedGame.ToMainMenu();
    }
}
