/*
 * Picks a starting language by probing which localisation assets exist, then loads that language's
 * font and sprites whenever the language-changed event fires, and pushes them to every registered
 * sprite and font handler. Init must run first, because it creates the handler lists and
 * subscribes to the event. Loading runs as a chain of coroutines: font, then sprites, a frame, a
 * sprites-loaded event, another frame, the handler updates, and finally bundle unloading. Handlers
 * read sprites back through GetSpriteByType, which searches the most recently loaded sprite array.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Each value maps to a sprite-name prefix in LanguageSpriteTypeToSpriteName.
    /// </summary>
    public enum LanguageSpriteType { Logo, LastCustomer, LevelComplete, LevelCompleteGlow }
    #endregion

    #region Delegates/Events
    #endregion
    #region Public Variables
    /// <summary>
    /// Set by GetLanguageFont's callback, and null until the first language change has loaded a
    /// font.
    /// </summary>
    public Font LanguageFont { get; private set; }
    public bool Initialized => _initialized;
    #endregion
    #region Private Variables
    private bool _initialized = false;
    private List<LanguageSpriteHandler> spriteHandlers;
    private List<LanguageFontHandler> fontHandlers;
    #endregion
    #region Properties
    #endregion
    #region Unity Functions
    #endregion
    #region  Private Functions
    #endregion
    #region Public Functions
    public void Init()
    {
        //WARNING - THATS HOW WE CHECK FOR AVAILABLE LANGUAGES
        spriteHandlers = new List<LanguageSpriteHandler>();
        fontHandlers = new List<LanguageFontHandler>();

        // Enum.GetValues yields values in ascending order, so the first language with assets wins;
        // if none has assets, C.LANGUAGE keeps whatever value it already had.
        foreach (C.SupportedLanguages language in System.Enum.GetValues(typeof(C.SupportedLanguages)))
        {
            if (C.IF_LOAD_ASSETS_FROM_BUNDLES)
            {
                string assetBundlesDirectory = C.ASSET_BUNDLES_PATH;
                string languageBundle = "ab_language_" + C.GetLanguageName(language);

                // Bundle mode only checks that the bundle file exists on disk; nothing is loaded
                // here.
                if (File.Exists(Path.Combine(assetBundlesDirectory, languageBundle)))
                {
                    C.LANGUAGE = language;
                    break;
                }
            }
            else
            {
                // Resource mode loads every sprite under Localization/<language name> just to test
                // whether any exist.
                Sprite[] sprites = Resources.LoadAll<Sprite>(Path.Combine("Localization", C.GetLanguageName(language)));
                if (sprites != null && sprites.Length > 0)
                {
                    C.LANGUAGE = language;
                    break;
                }
            }
        }

        // No font or sprites are loaded until this event fires, so LanguageFont stays null and
        // GetSpriteByType returns null until then.
        M.EM.LanguageChanged += OnLanguageChanged;
        _initialized = true;
    }

    private void OnLanguageChanged(C.SupportedLanguages oldLanguage, C.SupportedLanguages newLanguage)
    {
        StartCoroutine(SetLanguageAssets(newLanguage));
    }

    private IEnumerator SetLanguageAssets(C.SupportedLanguages language)
    {
        string languageName = C.GetLanguageName(language);

        // Each load is yielded as a nested coroutine, so the font finishes before the sprites
        // start, and both callbacks have run before any handler is touched.
        yield return StartCoroutine(GetLanguageFont(language));
        yield return StartCoroutine(GetLanguageSprites(languageName));

        yield return null;

        M.EM.OnLanguageSpritesLoaded();
        yield return null;
        ChangeLanguageSprites();
        ChangeLanguageFont(language);

        // Unloading comes last, after the handlers have been given the new assets.
        M.MM.UnloadLanguageAssetBundle();
        M.MM.UnloadFontAssetBundle();
    }

    private IEnumerator GetLanguageSprites(string languageName)
    {
        yield return M.MM.GetLanguageSpritesCoroutine(languageName,
        resultSprites =>
        {
            languageSprites = resultSprites;
        });
    }

    /// <summary>
    /// Starts empty so GetSpriteByName can loop before any language has loaded; each sprite load
    /// replaces the whole array.
    /// </summary>
    Sprite[] languageSprites = new Sprite[0];

    private void ChangeLanguageSprites()
    {
        foreach (LanguageSpriteHandler handler in spriteHandlers)
        {
            // Unity's overloaded null check also skips handlers whose objects were destroyed but
            // are still in the list.
            if (handler != null)
                handler.ChangeSprite();
        }
    }

    private void ChangeLanguageFont(C.SupportedLanguages language)
    {
        foreach (LanguageFontHandler handler in fontHandlers)
        {
            if (handler != null)
                handler.ChangeFont(language);
        }
    }

    private IEnumerator GetLanguageFont(C.SupportedLanguages language)
    {
        yield return M.MM.GetLanguageFontCoroutine(language,
        resultFont =>
        {
            LanguageFont = resultFont;
        });
    }

    #endregion
    #region Main Methods
    /// <summary>
    /// Sprite Handlers are the compoonents with a LanguageSpriteHandler script attached, that need to for example change a sprite every time the language change
    /// </summary>
    /// <param name="spriteHandler"></param>
    public void RegisterSpriteHandler(LanguageSpriteHandler spriteHandler)
    {
        // The Contains check keeps each handler once, so each is updated once per change; the list
        // exists only after Init.
        if (!spriteHandlers.Contains(spriteHandler))
        {
            spriteHandlers.Add(spriteHandler);
        }
    }

    public void RegisterFontHandler(LanguageFontHandler fontHandler)
    {
        if (!fontHandlers.Contains(fontHandler))
        {
            fontHandlers.Add(fontHandler);
        }
    }
    #endregion
    #region Utility Methods

    #endregion
    #region IEnumerators
    #endregion
    #region Debug Methods
    #endregion
    #region Button Methods
    #endregion

    #region LangaugeSprites


    /// <summary>
    /// For example, Logo with the language name "de" gives "logo_de".
    /// </summary>
    private string LanguageSpriteTypeToSpriteName(LanguageSpriteType type, string languageName)
    {
        switch (type)
        {
            case LanguageSpriteType.Logo:
                return "logo_" + languageName;
            case LanguageSpriteType.LastCustomer:
                return "last_customer_" + languageName;
            case LanguageSpriteType.LevelComplete:
                return "level_complete_" + languageName;
            case LanguageSpriteType.LevelCompleteGlow:
                return "level_complete_glow_" + languageName;
            default:
                return "";
        }
    }

    private Sprite GetSpriteByName(string name)
    {
        foreach (Sprite sprite in languageSprites)
        {
            // Both sides are lowercased, so "Logo_DE" matches "logo_de"; the first match wins, and
            // null means none was found, as always happens before any load.
            if (sprite.name.ToLower() == name.ToLower())
            {
                return sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Sprite Handlers are the compoonents with a LanguageSpriteHandler script attached, that need to for example change a sprite every time the language change
    /// </summary>
    /// <param name="type"></param>
    /// <param name="language"></param>
    /// <returns></returns>
    public Sprite GetSpriteByType(LanguageSpriteType type, C.SupportedLanguages language)
    {
        var languageName = C.GetLanguageName(language);

        var spriteName = LanguageSpriteTypeToSpriteName(type, languageName);

        return GetSpriteByName(spriteName);
    }
    #endregion
}
