/*
 * Holds the localization document names, the default language and a per-language font table.
 */
using System;
using UnityEngine;

public class LanguageConfig : MonoBehaviour {
    [Serializable]
    public class LanguageFont {
        public C.SupportedLanguages language;
        public string fontName;
    }

    public string langDocument = "";
    public string commonLangDocument = "";
    [SerializeField] C.SupportedLanguages defaultLanguage;
    [SerializeField] LanguageFont[] languageFonts = new LanguageFont[0];
    public C.SupportedLanguages DefaultLanguage { get { return defaultLanguage; }  }

    /// <summary>
    /// A linear scan that returns the first matching font name, or an empty string when the
    /// language has no entry.
    /// </summary>
    public string GetFontNameByLanguage(C.SupportedLanguages language) {
        foreach (var languageFont in languageFonts) {
            if (languageFont.language == language) {
                return languageFont.fontName;
            }
        }
        return "";
    }
}
