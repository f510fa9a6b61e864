/*
 * Applies language-specific fonts to a UI text. LateUpdate waits until M.CFG.languageConfig
 * exists, then Init runs once: it caches the SkinableText and Text components, records the text's
 * original font, size and style, registers with M.LGM and applies C.LANGUAGE. ChangeFont can later
 * be called with another language; a SkinableText, when present, takes over through UIGameSkin,
 * otherwise the Text is set directly.
 */
using Root;
using UnityEngine;
using UnityEngine.UI;

public class LanguageFontHandler : MonoBehaviour
{
    [System.Serializable]
    public class FontSizeOverride
    {
        public C.SupportedLanguages language;
        public int fontSize;
        public FontStyle style;
    }

    [SerializeField] private FontSizeOverride[] fontSizes = new FontSizeOverride[0];

    private SkinableText skinableText;
    private UnityEngine.UI.Text text;
    private C.SupportedLanguages currentLanguage;
    private Font originalFont;
    private int originalFontSize;
    private FontStyle originalFontStyle;
    private bool languageChanged;
    private bool initialized;

    /// <summary>
    /// Originals are recorded before the first ChangeFont call, so they can serve as fallbacks.
    /// </summary>
    private void Init()
    {
        skinableText = GetComponent<SkinableText>();
        text = GetComponent<UnityEngine.UI.Text>();
        if (text != null)
        {
            originalFont = text.font;
            originalFontSize = text.fontSize;
            originalFontStyle = text.fontStyle;
        }

        M.LGM.RegisterFontHandler(this);
        ChangeFont(C.LANGUAGE);

        initialized = true;
    }

    public void ChangeFont(C.SupportedLanguages language)
    {
        currentLanguage = language;

        if (skinableText == null)
        {
            if (text != null)
            {
                // The manager's language font wins; the recorded original is used only when it is
                // null, and with neither the font stays unchanged.
                if (M.LGM.LanguageFont != null)
                    text.font = M.LGM.LanguageFont;
                else if (originalFont != null)
                    text.font = originalFont;

                text.fontSize = GetFontSize(language);
                text.fontStyle = GetFontStyle(language);
            }
        }
        else
        {
            SkinText();
        }
    }

    /// <summary>
    /// The first entry matching the language wins, so later duplicates are ignored; with no match,
    /// or an empty array, the original size is kept.
    /// </summary>
    int GetFontSize(C.SupportedLanguages language)
    {
        foreach (FontSizeOverride f in fontSizes)
            if (f.language == language)
                return f.fontSize;

        return originalFontSize;
    }

    FontStyle GetFontStyle(C.SupportedLanguages language)
    {
        foreach (FontSizeOverride f in fontSizes)
            if (f.language == language)
                return f.style;

        return originalFontStyle;
    }

    void SkinText()
    {
        if (skinableText != null)
            skinableText.UIGameSkin();
    }

    // Last update to avoid all language loaded action
    void LateUpdate()
    {
        // Init is retried every frame until the language config is loaded; the initialized flag
        // then stops further calls.
        if (!initialized)
            if (M.CFG.languageConfig != null)
                Init();
    }
}
