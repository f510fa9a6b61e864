// The start: does Unity's part of running the game and no more. It puts the first scene's
// objects into the scene, runs frames until the first content has loaded, then takes typed
// input lines, one after another (see README), and prints what the game reports.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Program
{
    public static int Main(string[] args)
    {
        FirstScene.Load();
        Host.Attach();
        Host.RunUntilContentLoaded();
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line))
            {
                break;
            }
        }
        return 0;
    }
}

/// <summary>
/// Scene 0's objects, as the first scene holds them: the camera and the event system, the
/// MainManager, each manager that M finds, and the configs that ConfigManager looks up (the
/// publishing manager on the MainConfig object).
/// </summary>
public static class FirstScene
{
    private static readonly Type[] Managers =
    {
        typeof(MainManager), typeof(UIManager), typeof(LevelManager), typeof(OrderManager), typeof(DebugManager),
        typeof(InputManager), typeof(LangManager), typeof(MinigameManager), typeof(BalanceManager), typeof(EventManager),
        typeof(HintManager), typeof(CameraManager), typeof(AudioManager), typeof(GameplayManager), typeof(VFXManager),
        typeof(ThemeManager), typeof(ConfigManager), typeof(DownloadManager), typeof(LanguageManager), typeof(MaterialManager)
    };

    private static readonly Type[] Configs =
    {
        typeof(LanguageConfig), typeof(AchievementsConfig), typeof(ClipSet), typeof(UIConfig), typeof(StoryAchievementsConfig),
        typeof(CameraConfig), typeof(AnimatorConfig), typeof(ThemeConfig), typeof(UITutorialConfig), typeof(BalanceConfig)
    };

    // As many profile slots as profiles can be (PlayerProfile's maxSlots), one toggle a difficulty.
    private const int ProfileSlots = 4;
    private const int Difficulties = 3;

    public static void Load()
    {
        Transform[] profileSlots = new Transform[ProfileSlots];
        Toggle[] difficultyToggles = new Toggle[Difficulties];
        CutsceneBackground creditsBackground = null;
        EngineLoop.LoadSceneObjects(() =>
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            // The splash screen plays its videos through the VideoPlayer below it; MainManager
            // shows it.
            GameObject splash = new GameObject(typeof(SplashScreenMenu).Name, typeof(SplashScreenMenu));
            new GameObject("VideoPlayer", typeof(VideoPlayer)).transform.SetParent(splash.transform, false);
            splash.SetActive(false);
            // Objects whose code finds a sibling component that no field names.
            new GameObject("scenePreviewPopup", typeof(ScenePreviewPopup), typeof(ScenePreviewRectScroller));
            Child(new GameObject("buttonBlocker", typeof(ButtonBlocker)), "button", typeof(Button));
            foreach (Type manager in Managers)
            {
                new GameObject(manager.Name, manager);
            }
            // The profile popup's slots (a button with the profile's name, a checkmark) and the
            // settings popup's difficulty toggles.
            GameObject ui = GameObject.Find(typeof(UIManager).Name);
            GameObject changeProfilePopup = Child(ui, "changeProfilePopup", typeof(ChangeProfilePopup));
            for (int i = 0; i < profileSlots.Length; i++)
            {
                GameObject slot = Child(changeProfilePopup, "profile" + i);
                Child(Child(slot, "button", typeof(Root.SkinableButton)), "name", typeof(Text));
                Child(slot, "Checkmark", typeof(Image));
                profileSlots[i] = slot.transform;
            }
            GameObject settingsPopup = Child(ui, "settingsPopup", typeof(SettingsPopup));
            for (int i = 0; i < difficultyToggles.Length; i++)
            {
                difficultyToggles[i] = Child(settingsPopup, "difficulty" + i, typeof(Toggle)).GetComponent<Toggle>();
            }
            // The credits' background: its cutscenes are art, which is not here.
            creditsBackground = new GameObject("creditsBackground", typeof(CutsceneBackground)).GetComponent<CutsceneBackground>();
            // The publishing manager that the publisher's scene holds on the MainConfig object.
            Type publishingManager = Setting("GAME_PUBLISHING_MANAGER") == typeof(PellaNoPublishingManager).Name
                ? typeof(PellaNoPublishingManager) : typeof(DefaultPublishingManager);
            new GameObject(typeof(MainConfig).Name, typeof(MainConfig), publishingManager);
            foreach (Type config in Configs)
            {
                new GameObject(config.Name, config);
            }
        }, () =>
        {
            // What is only held at run time: the popup to reopen, the menu shown, the level's
            // timeline, spawn, checkout and side objective.
            Replace(M.UI, "preservedPopup", null);
            Replace(M.UI, "currentMenu", null);
            Replace(M.LM, "currentTimeline", null);
            Replace(M.LM, "globalSpawn", null);
            Replace(M.OM, "checkoutRegister", null);
            Replace(M.GM, "currentSideObjective", null);
            // UIManager's UI lies under a Canvas.
            M.UI.gameObject.AddComponent<Canvas>();
            ((ChangeProfilePopup)M.UI.changeProfilePopup).profilesLayout = profileSlots;
            M.UI.settingsPopup.difficultyToggles = difficultyToggles;
            creditsBackground.contentType = MainManager.ContentType.CutsceneCredits;
            // Debug mode, the demo and the downloads are values of the scene's MainConfig and its
            // publishing manager; the start reads them from settings.
            MainConfig mainConfig = UnityEngine.Object.FindObjectOfType<MainConfig>();
            mainConfig.debugMode = Setting("GAME_DEBUG_MODE") == "1";
            string demoLastLevel = Setting("GAME_DEMO_LAST_LEVEL");
            DefaultPublishingManager defaultManager = mainConfig.GetComponent<DefaultPublishingManager>();
            if (defaultManager != null)
            {
                Set(defaultManager, "_demoLastLevel", demoLastLevel);
                Set(defaultManager, "demoEndContent", Enum.Parse(typeof(C.DemoEndContentType), Setting("GAME_DEMO_END", "Outro")));
            }
            else
            {
                PellaNoPublishingManager publishersManager = mainConfig.GetComponent<PellaNoPublishingManager>();
                Set(publishersManager, "_defaultDemoLastLevel", demoLastLevel);
                Set(publishersManager, "_isDemo", demoLastLevel != "");
            }
            string requiredDownload = Setting("GAME_REQUIRED_DOWNLOAD");
            ulong downloadSize = ulong.Parse(Setting("GAME_DOWNLOAD_SIZE", "0"), CultureInfo.InvariantCulture);
            Set(mainConfig, "_externalBundleHostURL", Setting("GAME_BUNDLE_HOST_URL"));
            Set(mainConfig, "_versionNumberString", Setting("GAME_VERSION"));
            Set(mainConfig, "_requireDemoDownload", requiredDownload == "demo");
            Set(mainConfig, "_demoDownloadByteSize", requiredDownload == "demo" ? downloadSize : 0UL);
            Set(mainConfig, "_requireFullDownload", requiredDownload == "full");
            Set(mainConfig, "_fullDownloadByteSize", requiredDownload == "full" ? downloadSize : 0UL);
            // Each popup's Animator: its in and out animations end with their events (the
            // settings and language popups close through OnClose).
            foreach (Popup popup in UnityEngine.Object.FindObjectsOfType<Popup>())
            {
                RuntimeAnimatorController animation = new RuntimeAnimatorController();
                animation.AddState("InState", "OnOpenAnimationFinish");
                animation.AddState("OutState", popup is SettingsPopup || popup is LanguagePopup ? "OnClose" : "OnAnimationFinish");
                popup.gameObject.AddComponent<Animator>().runtimeAnimatorController = animation;
            }
            // Story texts show while the timeline goes on: their popup does not pause the game.
            M.UI.storyTextPopup.pauseGame = false;
            // The objectives panel animates through its own Animator.
            M.UI.gamePlayMenu.objectives.gameObject.AddComponent<Animator>();
            // The map bar is the map's location popup (LevelManager reads it as one).
            Replace(M.UI, "mapBar", M.UI.mapMenu.locationPopup);
            // Prefabs, kept under an inactive object as assets are kept out of the scene.
            Transform prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);
            GameObject languageButton = Child(prefabs.gameObject, "languageButton", typeof(Root.Button));
            Child(languageButton, "text", typeof(Root.Text));
            Set(M.UI.languagePopup, "languageButtonPrefab", languageButton);
            // The language buttons are made while the popup is hidden, in a parent that is shown.
            Set(M.UI.languagePopup, "_languageButtonsParent", Child(M.UI.gameObject, "languageButtons").transform);
        });
    }

    /// <summary>
    /// A reference as the scene holds it, in place of the blank object that the fill made.
    /// </summary>
    private static void Replace(Component owner, string field, Component value)
    {
        FieldInfo info = owner.GetType().GetField(field);
        UnityEngine.Object.DestroyImmediate(((Component)info.GetValue(owner)).gameObject);
        info.SetValue(owner, value);
    }

    /// <summary>
    /// A serialized field as the scene sets it.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// A setting of the environment, or its default.
    /// </summary>
    private static string Setting(string name, string fallback = "")
    {
        return Environment.GetEnvironmentVariable(name) ?? fallback;
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}

/// <summary>
/// Runs frames and takes the typed input: frames N, click PATH, send PATH METHOD [ARG],
/// key KEYCODE, text PATH VALUE, quit. A PATH names objects from a root, "a/b/c".
/// </summary>
public static class Host
{
    private const int MaxStartFrames = 3000;

    /// <summary>
    /// Set when a content after the splash screen has loaded.
    /// </summary>
    public static bool ContentLoaded { get; private set; }

    /// <summary>
    /// Prints what the game reports to its event hub: content loaded, timeline events, popups.
    /// </summary>
    public static void Attach()
    {
        M.EM.ContentLoaded += (type, source, levelID) =>
        {
            ContentLoaded = type != MainManager.ContentType.SplashScreen;
            Console.WriteLine("ContentLoaded " + type + (string.IsNullOrEmpty(levelID) ? "" : " " + levelID));
        };
        M.EM.TimelineEventStarted += timelineEvent => Console.WriteLine("TimelineEvent " + timelineEvent.GetType().Name);
        M.EM.PopupShow += popup => Console.WriteLine("PopupShow " + popup.name);
    }

    public static void RunUntilContentLoaded()
    {
        for (int i = 0; i < MaxStartFrames && !ContentLoaded && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.Step();
        }
        // The content's objects start in the next frame.
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// The root object of that name, then its children by name; inactive ones too.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split(new[] { '/' }, 2);
        foreach (Transform root in EngineLoop.Roots())
        {
            if (root.name == names[0])
            {
                Transform found = names.Length == 1 ? root : root.Find(names[1]);
                if (found != null)
                {
                    return found.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Runs one input line; false when it asks to quit.
    /// </summary>
    public static bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        Console.WriteLine("> " + line);
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string command = words[0];
        if (command == "quit")
        {
            return false;
        }
        if (command == "frames" && words.Length > 1)
        {
            Frames(int.Parse(words[1], CultureInfo.InvariantCulture));
            return true;
        }
        if (command == "key" && words.Length > 1)
        {
            KeyCode key;
            if (!Enum.TryParse(words[1], out key))
            {
                Console.WriteLine("Unknown input: " + line);
                return true;
            }
            Input.PressKey(key);
            Frames(1);
            return true;
        }
        GameObject target = words.Length > 1 ? Find(words[1]) : null;
        if (target == null)
        {
            Console.WriteLine("No object at " + (words.Length > 1 ? words[1] : ""));
            return true;
        }
        // A scene-wired call reaches its target whether it is shown or not; a click or typing
        // needs the object shown.
        if (command != "send" && !target.activeInHierarchy)
        {
            Console.WriteLine(words[1] + " is not active");
            return true;
        }
        if (command == "click")
        {
            PointerInput.Click(target);
        }
        else if (command == "send" && words.Length > 2)
        {
            string[] call = words[2].Split(new[] { ' ' }, 2);
            target.SendMessage(call[0], call.Length > 1 ? Argument(call[1]) : null);
        }
        else if (command == "text" && words.Length > 2 && target.GetComponent<InputField>() != null)
        {
            InputField field = target.GetComponent<InputField>();
            field.text = words[2];
            field.onEndEdit.Invoke(field.text);
        }
        else
        {
            Console.WriteLine("Unknown input: " + line);
            return true;
        }
        Frames(1);
        return true;
    }

    /// <summary>
    /// A scene-wired call's argument: a whole number, a decimal, true/false or text.
    /// </summary>
    private static object Argument(string text)
    {
        int i;
        float f;
        bool b;
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        if (bool.TryParse(text, out b))
        {
            return b;
        }
        return text;
    }
}
