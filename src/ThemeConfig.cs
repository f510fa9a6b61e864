/*
 * Chooses the music theme for menus by content type and for gameplay by location and level,
 * falling back to defaultTheme whenever nothing specific is assigned. Init registers the config
 * with the theme manager when one exists and builds the ID-to-theme dictionary from
 * gameplayThemes. GetTheme for a location depends on that dictionary, so Init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ContentType = MainManager.ContentType;

public class ThemeConfig : MonoBehaviour
{
    public Theme defaultTheme;
    public Theme mainMenuTheme;
    public Theme mapMenuTheme;
    public Theme splashScreenTheme;
    public Theme collectibleTheme;
    public Theme paywallTheme;
    private Dictionary<string, Theme> _gameplayThemes;

    [System.Serializable]
    public class ThemeConfigItem
    {
        public string levelOrLocationID;
        public Theme theme;
    }

    [SerializeField] public ThemeConfigItem[] gameplayThemes;

    public void Init()
    {
        if (M.TM != null)
            M.TM.themeConfig = this;

        _gameplayThemes = new Dictionary<string, Theme>();
        // A later entry with the same ID overwrites an earlier one.
        foreach (var item in gameplayThemes)
            _gameplayThemes[item.levelOrLocationID] = item.theme;
    }

    public Theme GetTheme(ContentType content)
    {
        switch (content)
        {
            case ContentType.Collectibles:
                return ThemeOrDefault(collectibleTheme);
            // Story achievements share the collectible theme.
            case ContentType.StoryAchievements:
                return ThemeOrDefault(collectibleTheme);
            case ContentType.MainMenu:
                return ThemeOrDefault(mainMenuTheme);
            case ContentType.MapMenu:
                return ThemeOrDefault(mapMenuTheme);
            case ContentType.SplashScreen:
                return ThemeOrDefault(splashScreenTheme);
            case ContentType.Paywall:
                return ThemeOrDefault(paywallTheme);
            // Content types not listed here get defaultTheme directly.
            default:
                return defaultTheme;
        }
    }

    public Theme GetTheme(int location, int level = 0)
    {
        Theme theme = null;
        // For GetTheme(3, 2) the merged ID from MergeLevelID is tried first, then "3", then
        // defaultTheme; with level 0 only the location ID is tried.
        string mergedLevelLocationID = MainManager.MergeLevelID(location, level);

        if (level > 0 && _gameplayThemes.ContainsKey(mergedLevelLocationID))
            theme = _gameplayThemes[mergedLevelLocationID];

        if (theme == null && _gameplayThemes.ContainsKey(location.ToString()))
            theme = _gameplayThemes[location.ToString()];

        return ThemeOrDefault(theme);
    }

    private Theme ThemeOrDefault(Theme theme)
    {
        // Any theme slot left unassigned resolves to defaultTheme.
        return theme ?? defaultTheme;
    }
}
