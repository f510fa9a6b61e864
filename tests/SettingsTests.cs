/*
 * Checks the settings popup: volume and fullscreen controls saved to PlayerPrefs and applied at
 * once, the saved windowed mode applied when the popup starts, the difficulty toggles, and how the
 * popup's pause combines with the debug time factor and a tutorial's pause. Each test sets the
 * defaults back.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsKeepVolumesAndFullscreenInPlayerPrefs()
    {
        BootedGame.ToMainMenu();
        SettingsPopup settings = M.UI.settingsPopup;
        Host.Execute("click UIManager/mainMenu/settingsButton");
        try
        {
            // Setting the controls' values fires their change handlers, so no click is needed for
            // the saves checked below.
            settings.musicSlider.value = 0.3f;
            settings.soundSlider.value = 0.2f;
            settings.fullscreenToggle.isOn = false;

            Assert.Equal(0.3f, PlayerPrefs.GetFloat(C.MUSIC_VOLUME_KEY));
            Assert.Equal(0.2f, PlayerPrefs.GetFloat(C.SOUND_VOLUME_KEY));
            Assert.Equal(0.2f, M.AM.sound.volume);
            Assert.Equal(0, PlayerPrefs.GetInt(C.FULLSCREEN_KEY));
            Assert.False(Screen.fullScreen);
            // The windowed width is the original width times 0.8, truncated: 1920 gives 1536.
            Assert.Equal((int)(M.MM.OriginalResolution.width * 0.8f), Screen.width);
        }
        finally
        {
            settings.musicSlider.value = C.DEFAULT_MUSIC_VOLUME;
            settings.soundSlider.value = C.DEFAULT_SOUND_VOLUME;
            settings.fullscreenToggle.isOn = true;
            BootedGame.ToMainMenu();
        }
        // Back in fullscreen, the width is the original one again.
        Assert.Equal(M.MM.OriginalResolution.width, Screen.width);
    }

    /// <summary>
    /// The settings popup as the first scene holds it, started as UIManager starts it.
    /// </summary>
    [Fact]
    public void SavedWindowedModeIsAppliedAtTheStart()
    {
        BootedGame.Boot();
        // Written after Boot, so only the popup built below starts with windowed mode saved.
        PlayerPrefs.SetInt(C.FULLSCREEN_KEY, 0);
        SettingsPopup settings = null;
        try
        {
            EngineLoop.LoadSceneObjects(() => settings = new GameObject("settings", typeof(SettingsPopup)).GetComponent<SettingsPopup>(), () => { });
            settings.Init();

            Assert.False(Screen.fullScreen);
        }
        finally
        {
            Object.Destroy(settings.gameObject);
            // Off and then on: a Toggle fires its handler only when isOn changes, so this puts
            // fullscreen back through the UI manager's popup even when the toggle already reads
            // on.
            M.UI.settingsPopup.fullscreenToggle.isOn = false;
            M.UI.settingsPopup.fullscreenToggle.isOn = true;
        }
    }

    [Fact]
    public void DifficultyTogglesShowAndSetOneDifficultyAndAnInvalidOneIsResetToNormal()
    {
        BootedGame.ToMainMenu();
        // 5 is out of range; opening the settings resets it to 1, the middle of the three toggles.
        M.PP.SetCurrentDifficulty(5);

        Host.Execute("click UIManager/mainMenu/settingsButton");
        Assert.Equal(1, M.PP.GetCurrentDifficulty());
        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(M.UI.settingsPopup.difficultyToggles, t => t.isOn));

        Host.Execute("click UIManager/settingsPopup/difficulty2");
        Assert.Equal(2, M.PP.GetCurrentDifficulty());
        Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(M.UI.settingsPopup.difficultyToggles, t => t.isOn));
        M.PP.SetCurrentDifficulty(1);
        BootedGame.ToMainMenu();
    }

    [Fact]
    public void PausingPopupStopsTimeAndClosingGivesBackTheDebugFactorUnlessATutorialPauses()
    {
        BootedGame.ToMainMenu();
        // What the debug keys do.
        M.MM.TimeScaleDebugSet(2f);
        try
        {
            Host.Execute("click UIManager/mainMenu/settingsButton");
            Assert.Equal(0f, Time.timeScale);
            // What its close buttons do.
            M.UI.settingsPopup.Close();
            // Closing gives back the debug factor 2, not 1.
            Assert.Equal(2f, Time.timeScale);

            // What a tutorial hint does while it shows.
            M.MM.TimeScaleTutorial(true);
            Host.Execute("click UIManager/mainMenu/settingsButton");
            M.UI.settingsPopup.Close();
            // While a tutorial pauses, closing the popup keeps time stopped; ending the tutorial's
            // pause gives back 2.
            Assert.Equal(0f, Time.timeScale);
            M.MM.TimeScaleTutorial(false);
            Assert.Equal(2f, Time.timeScale);
        }
        finally
        {
            M.MM.TimeScaleTutorial(false);
            M.MM.TimeScaleDebugSet(1f);
            BootedGame.ToMainMenu();
        }
    }
}
