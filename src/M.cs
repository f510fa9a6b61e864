using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Utility class just for accessing all managers.
/// </summary>
public static class M
{
    /// <summary>
    /// Read-only. Returns main manager reference.
    /// </summary>
    public static MainManager MM
    {
        get
        {
            // Each manager is found once and cached, so the scene search is not repeated on every
            // access. A null result is not cached, so the search runs on each access until the
            // manager exists. After a scene change, a destroyed manager compares equal to null
            // through Unity's == operator, so a fresh search runs.
            if (_main == null)
            {
                // FindObjectOfType only returns active objects, so a manager on an inactive
                // GameObject is not found.
                _main = GameObject.FindObjectOfType<MainManager>();
            }
            return _main;
        }
    }

    /// <summary>
    /// Read-only. returns Player profile.
    /// </summary>
    public static PlayerProfile PP
    {
        get
        {
            if (_pp == null)
            {
                // The profile is a plain object created on first access rather than found in the
                // scene. The slot comes from the PlayerPrefs key "selectedSlot", which defaults to
                // 0 when nothing is stored. Being static, it outlives scene loads.
                _pp = new PlayerProfile();
                _pp.SelectSlot(PlayerPrefs.GetInt("selectedSlot", 0));
            }
            return _pp;
        }
    }

    /// <summary>
    /// Read-only. Returns material manager reference.
    /// </summary>
    public static MaterialManager MAT
    {
        get
        {
            if (_mat == null)
            {
                _mat = GameObject.FindObjectOfType<MaterialManager>();
            }
            return _mat;
        }
    }

    /// <summary>
    /// Read-only. Returns UI manager reference.
    /// </summary>
    public static UIManager UI
    {
        get
        {
            if (_ui == null)
            {
                _ui = GameObject.FindObjectOfType<UIManager>();
            }
            return _ui;
        }
    }

    /// <summary>
    /// Read-only. Returns level mmanager reference.
    /// </summary>
    public static LevelManager LM
    {
        get
        {
            if (_lm == null)
            {
                _lm = GameObject.FindObjectOfType<LevelManager>();
            }
            return _lm;
        }
    }

    /// <summary>
    /// Read-only. Returns order manager reference.
    /// </summary>
    public static OrderManager OM
    {
        get
        {
            if (_om == null)
            {
                _om = GameObject.FindObjectOfType<OrderManager>();
            }
            return _om;
        }
    }

    /// <summary>
    /// Read-only. Returns debug manager reference.
    /// </summary>
    public static DebugManager DM
    {
        get
        {
            if (_dm == null)
            {
                _dm = GameObject.FindObjectOfType<DebugManager>();
            }
            return _dm;
        }
    }

    /// <summary>
    /// Cached input manager reference.
    /// </summary>
    private static InputManager _in = null;

    /// <summary>
    /// Read-only. Returns input manager reference.
    /// </summary>
    public static InputManager IN
    {
        get
        {
            if (_in == null)
            {
                _in = GameObject.FindObjectOfType<InputManager>();
            }
            return _in;
        }
    }

    /// <summary>
    /// Read-only. Returns language manager reference.
    /// </summary>
    public static LangManager LANG
    {
        get
        {
            if (_lang == null)
            {
                _lang = GameObject.FindObjectOfType<LangManager>();
            }
            return _lang;
        }
    }

    /// <summary>
    /// Read-only. Returns minigame maanger reference.
    /// </summary>
    public static MinigameManager MGM
    {
        get
        {
            if (_mgm == null)
            {
                _mgm = GameObject.FindObjectOfType<MinigameManager>();
            }
            return _mgm;
        }
    }

    /// <summary>
    /// Read-only. Returns balance manager reference.
    /// </summary>
    public static BalanceManager BM
    {
        get
        {
            if (_bm == null)
            {
                _bm = GameObject.FindObjectOfType<BalanceManager>();
            }
            return _bm;
        }
    }

    /// <summary>
    /// Read-only. Returns event manager reference.
    /// </summary>
    public static EventManager EM
    {
        get
        {
            if (_em == null)
            {
                _em = GameObject.FindObjectOfType<EventManager>();
            }
            return _em;
        }
    }

    /// <summary>
    /// Read-only. Returns hint manager reference.
    /// </summary>
    public static HintManager HM
    {
        get
        {
            if (_hm == null)
            {
                _hm = GameObject.FindObjectOfType<HintManager>();
            }
            return _hm;
        }
    }

    /// <summary>
    /// Read-only. Returns camera manager reference.
    /// </summary>
    public static CameraManager CM
    {
        get
        {
            if (_cm == null)
            {
                _cm = GameObject.FindObjectOfType<CameraManager>();
            }
            return _cm;
        }
    }

    /// <summary>
    /// Read-only. Returns audio manager reference.
    /// </summary>
    public static AudioManager AM
    {
        get
        {
            if (_am == null)
            {
                _am = GameObject.FindObjectOfType<AudioManager>();
            }
            return _am;
        }
    }

    /// <summary>
    /// Read-only. Returns gameplay manager reference.
    /// </summary>
    public static GameplayManager GM
    {
        get
        {
            if (_gm == null)
            {
                _gm = GameObject.FindObjectOfType<GameplayManager>();
            }
            return _gm;
        }
    }

    /// <summary>
    /// Read-only. Returns VFX manager reference.
    /// </summary>
    public static VFXManager VFX
    {
        get
        {
            if (_vfx == null)
            {
                _vfx = GameObject.FindObjectOfType<VFXManager>();
            }
            return _vfx;
        }
    }

    /// <summary>
    /// Read-only. Returns theme manager reference.
    /// </summary>
    public static ThemeManager TM
    {
        get
        {
            if (_tm == null)
            {
                _tm = GameObject.FindObjectOfType<ThemeManager>();
            }
            return _tm;
        }
    }

    /// <summary>
    /// Read-only. Returns config manager reference.
    /// </summary>
    public static ConfigManager CFG
    {
        get
        {
            if (_cfg == null)
            {
                _cfg = GameObject.FindObjectOfType<ConfigManager>();
            }
            return _cfg;
        }
    }

    /// <summary>
    /// Read-only. Returns download manager reference.
    /// </summary>
    public static DownloadManager DWM
    {
        get
        {
            if (_dwm == null)
            {
                _dwm = GameObject.FindObjectOfType<DownloadManager>();
            }
            return _dwm;
        }
    }

    /// <summary>
    /// Read-only. Returns language manager reference.
    /// </summary>
    public static LanguageManager LGM
    {
        get
        {
            if (_lgm == null)
            {
                _lgm = GameObject.FindObjectOfType<LanguageManager>();
            }
            return _lgm;
        }
    }

    /// <summary>
    /// Caches main manager.
    /// </summary>
    private static MainManager _main;

    /// <summary>
    /// Caches material manager.
    /// </summary>
    private static MaterialManager _mat;

    /// <summary>
    /// Caches ui manager.
    /// </summary>
    private static UIManager _ui;

    /// <summary>
    /// Caches level manager.
    /// </summary>
    private static LevelManager _lm;

    /// <summary>
    /// Caches order manager.
    /// </summary>
    private static OrderManager _om;

    /// <summary>
    /// Caches debug manager.
    /// </summary>
    private static DebugManager _dm;

    /// <summary>
    /// Caches player profile.
    /// </summary>
    private static PlayerProfile _pp;

    /// <summary>
    /// Caches language manager.
    /// </summary>
    private static LangManager _lang;

    /// <summary>
    /// Caches minigame manager.
    /// </summary>
    private static MinigameManager _mgm;

    /// <summary>
    /// Caches balance manager.
    /// </summary>
    private static BalanceManager _bm;

    /// <summary>
    /// Caches event manager.
    /// </summary>
    private static EventManager _em;

    /// <summary>
    /// Caches hint manager.
    /// </summary>
    private static HintManager _hm;

    /// <summary>
    /// Caches camera manager.
    /// </summary>
    private static CameraManager _cm;

    /// <summary>
    /// Caches audio manager.
    /// </summary>
    private static AudioManager _am;

    /// <summary>
    /// Caches gameplay manager.
    /// </summary>
    private static GameplayManager _gm;

    /// <summary>
    /// Caches VFX manager.
    /// </summary>
    private static VFXManager _vfx;

    /// <summary>
    /// Caches theme manager.
    /// </summary>
    private static ThemeManager _tm;

    /// <summary>
    /// Caches config manager.
    /// </summary>
    private static ConfigManager _cfg;

    /// <summary>
    /// Caches download manager.
    /// </summary>
    private static DownloadManager _dwm;

    /// <summary>
    /// Caches language manager.
    /// </summary>
    private static LanguageManager _lgm;
}
