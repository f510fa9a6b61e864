/*
 * Picks the active Theme and hands its music list to M.AM.SetMusicList, passing the transition
 * duration through unchanged, with -1 as the default. Themes are chosen either by scene object
 * name or, through themeConfig, by content type or by location and level read from M.MM.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : MonoBehaviour {
	Theme _currentTheme;
	[HideInInspector]
	public ThemeConfig themeConfig;

	public void SetTheme(string name) {
		SetTheme(name, -1);
	}

	public void SetTheme(string name, float duration) {
		Theme[] themes = FindObjectsOfType<Theme>();
		
		Theme theme = null;
		string themeNames = "";
		// If several Theme objects share the name, the last one found wins.
		foreach (Theme theme_ in themes) {
			themeNames += " " + theme_.name;

			if (theme_.name == name) {
				theme = theme_;
			}	
		}
		if (theme != null) {
			SetTheme(theme, duration);
		}
		else {
            M.DM.LogTimelineError("Trying to set theme that does not exist. Check if theme has been declared for this level.", name);
        }
	}

	/// <summary>
	/// A null theme, or one without a music list, still makes the call but with an empty list.
	/// </summary>
	public void SetTheme(Theme theme, float duration = -1) {
		_currentTheme = theme;

		List<AudioClip> musicList = new List<AudioClip>();
		if (_currentTheme != null && _currentTheme.musicList != null) {
			musicList = _currentTheme.musicList;
		}
		
		M.AM.SetMusicList(musicList, duration);
	}

	public void SetCurrentTheme(MainManager.ContentType content, int location = 0, int level = 0, float duration = -1) {
		// If in Level, we should always search for a theme specific to the level we're on
		Theme theme = null;
		// Gameplay and both cutscene types look up by location and level; every other content type
		// looks up by content alone.
		if (content == MainManager.ContentType.GamePlay || content == MainManager.ContentType.CutsceneIntro || content == MainManager.ContentType.CutsceneOutro) {
			theme = themeConfig.GetTheme(location, level);
		}
		// Otherwise, we are on Mainscreen or Shop or Hub
		else {
			theme = themeConfig.GetTheme(content);
		}

		SetTheme(theme, duration);
	}

	public void SetCurrentTheme(float duration=-1) {
		SetCurrentTheme(M.MM.GetContentType, M.MM.LocationNo, M.MM.LevelNo, duration);
	}
}
