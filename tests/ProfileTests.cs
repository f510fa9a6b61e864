using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void NewProfileIsSavedPlaysThePrologueAndCanBeDeleted()
    {
        BootedGame.ToMainMenu();
        int slots = M.PP.GetSlotsCount();
        List<MainManager.ContentType> contents = new List<MainManager.ContentType>();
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
            reloaded.SelectSlot(PlayerPrefs.GetInt("selectedSlot", 0));
            Assert.Equal("Bob", reloaded.GetCurrentName());
            Assert.Equal(slots + 1, reloaded.GetSlotsCount());

            // What the change-profile popup's delete confirmation does.
            M.PP.DeleteSlot(slots);
            Assert.Equal(M.PP.GetSlotsNames()[slots - 1], M.PP.GetCurrentName());
            Assert.DoesNotContain("Bob", new PlayerProfile().GetSlotsNames());
        }
        finally
        {
            M.EM.ContentLoaded -= loaded;
            // Deleting a profile clears every PlayerPrefs key, the privacy consent too (reported);
            // the consent is given back as at start.
            M.CFG.publishingManager.Init();
            BootedGame.ToMainMenu();
        }
    }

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
