/*
 * Switches the language with the language popup's buttons. The test checks the current language,
 * the saved PlayerPrefs value, the LanguageChanged event and how a missing text is shown. It also
 * starts the game in its own process on a copy of persistent data and checks that the choice holds
 * there. The finally block clicks English again, and the last check confirms that the English text
 * is back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void LanguageButtonSwitchesTheTextsAndTheChoiceHoldsAtTheNextStart()
    {
        BootedGame.ToMainMenu();
        // The language popup's buttons, one a language in the enum's order.
        Transform buttons = Host.Find("UIManager/languageButtons").transform;
        List<string> changes = new List<string>();
        System.Action<C.SupportedLanguages, C.SupportedLanguages> changed = (from, to) => changes.Add(from + ">" + to);
        M.EM.LanguageChanged += changed;
        try
        {
            // The child index is the enum's value, so the buttons must stay in the enum's order.
            PointerInput.Click(buttons.GetChild((int)C.SupportedLanguages.pl).gameObject);
            Host.Execute("frames 2");

            Assert.Equal(C.SupportedLanguages.pl, C.LANGUAGE);
            Assert.Equal("pl", PlayerPrefs.GetString(C.LANGUAGE_KEY));
            Assert.Equal(new[] { "en>pl" }, changes);
            // StreamingAssets hold no Polish texts: the key shows, marked as missing.
            Assert.Equal("#ui_ok#", M.LANG["ui_ok"]);

            // The persistent data files are copied into a fresh folder, which RunStart passes to
            // the new process as its persistent data path. The new process must report the saved
            // language at its start.
            string nextStart = BootedGame.NewFolder();
            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
            {
                File.Copy(file, Path.Combine(nextStart, Path.GetFileName(file)));
            }
            Assert.Contains("MainManager: language pl", BootedGame.RunStart(nextStart));
        }
        finally
        {
            PointerInput.Click(buttons.GetChild((int)C.SupportedLanguages.en).gameObject);
            Host.Execute("frames 2");
            M.EM.LanguageChanged -= changed;
        }
        // This check follows the finally block, so it confirms that switching back to English
        // restored the real text.
        Assert.Equal("OK", M.LANG["ui_ok"]);
    }
}
