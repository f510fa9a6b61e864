// Stand-in for Unity's engine services: Time, Debug, Application, PlayerPrefs, Screen,
// SystemInfo, Display, Input, Resources, AssetBundle, Gizmos, GL and the script attributes.
// Paths come from environment settings (GAME_DATA_PATH, GAME_STREAMING_ASSETS_PATH,
// GAME_PERSISTENT_DATA_PATH), PlayerPrefs are kept in a file, Debug writes to stdout, internet
// reachability is whether the machine has a network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Simulated time: EngineLoop advances it by a fixed step a frame.
    /// </summary>
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Only Advance moves this value, by the fixed step, so it counts simulated frames, unlike
        /// Unity, where it reads the real clock; WaitForSecondsRealtime therefore waits in steps,
        /// not wall time.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        private static readonly HashSet<string> _exceptionsLogged = new HashSet<string>();

        /// <summary>
        /// An exception thrown again at the same place is logged once, as a collapsed console
        /// shows it.
        /// </summary>
        public static void LogException(Exception exception)
        {
            string stack = exception.StackTrace ?? "";
            // The set is never cleared, so a repeat of the same type, message and first stack line
            // stays silent for the rest of the run; Unity logs every call.
            if (_exceptionsLogged.Add(exception.GetType() + exception.Message + stack.Split('\n')[0]))
            {
                Console.WriteLine("Exception: " + exception);
            }
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        private static string _dataPath;

        /// <summary>
        /// GAME_DATA_PATH, else the nearest folder above the program that holds StreamingAssets.
        /// </summary>
        public static string dataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    _dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); _dataPath == null && dir != null; dir = dir.Parent)
                    {
                        if (Directory.Exists(Path.Combine(dir.FullName, "StreamingAssets")))
                        {
                            _dataPath = dir.FullName;
                        }
                    }
                    _dataPath = _dataPath ?? Directory.GetCurrentDirectory();
                }
                return _dataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH") ?? Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string identifier
        {
            // This is a fixed value, unlike Unity, which returns the application identifier from
            // the player settings.
            get { return "Program"; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Whether this machine has a network (an interface up besides loopback).
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void OpenURL(string url)
        {
            // The URL is only logged, unlike Unity, which opens it in the system's browser or
            // handler.
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        private static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
        {
            return Values.TryGetValue(key, out value) && value.ValueKind == kind;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement value;
            return TryGet(key, JsonValueKind.Number, out value) && value.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JsonElement value;
            return TryGet(key, JsonValueKind.Number, out value) && !value.TryGetInt32(out int _) ? value.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement value;
            return TryGet(key, JsonValueKind.String, out value) ? value.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        /// <summary>
        /// A float is stored with a fraction part, so it is not read back as an int.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            Values[key] = JsonDocument.Parse(value.ToString("0.0########", CultureInfo.InvariantCulture)).RootElement.Clone();
            Save();
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These fixed defaults change only through SetResolution, which just stores its arguments;
        /// Unity reports and changes the real display.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            // This is a fixed value, unlike Unity, which reports the device's hardware model.
            get { return "PC"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }
    }

    public class Display
    {
        /// <summary>
        /// There is a single display whose Activate does nothing, unlike Unity, which lists the
        /// connected displays and turns the chosen one on.
        /// </summary>
        public static Display[] displays = new Display[] { new Display() };

        public void Activate()
        {
        }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        BackQuote = 96,
        A = 97,
        C = 99,
        D = 100,
        I = 105,
        L = 108,
        O = 111,
        P = 112,
        T = 116,
        V = 118,
        KeypadEnter = 271,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288
    }

    /// <summary>
    /// The input state that the host (the start) feeds: a key pressed is down for one frame, a
    /// mouse button released is up for one frame (a click's end at mousePosition). No mouse
    /// button is held and every axis is at rest.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> _mouseButtonsUp = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            // Touch input is never reported here, unlike Unity on touch devices.
            get { return 0; }
        }

        public static void PressKey(KeyCode key)
        {
            _keysDown.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        /// <summary>
        /// By key name: "return", "enter" (the keypad's), or the KeyCode's name.
        /// </summary>
        public static bool GetKeyDown(string name)
        {
            KeyCode key;
            if (name == "enter")
            {
                return GetKeyDown(KeyCode.KeypadEnter);
            }
            // An unknown name gives false here, unlike Unity, which throws an ArgumentException.
            // Enum.TryParse also accepts a number, so "13" reads as Return.
            return Enum.TryParse(name, true, out key) && GetKeyDown(key);
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static void ReleaseMouseButton(int button)
        {
            _mouseButtonsUp.Add(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return _mouseButtonsUp.Contains(button);
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _mouseButtonsUp.Clear();
        }
    }

    /// <summary>
    /// Loads from Application.dataPath/Resources: a file there gives a blank asset of the asked
    /// type named after it; no file gives nothing.
    /// </summary>
    public static class Resources
    {
        private static string Folder
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        internal static T LoadFile<T>(string file) where T : Object
        {
            // Components, abstract types and types without a parameterless constructor give null
            // even when the file exists, unlike Unity, which can load a component from a prefab.
            if (typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T).IsAbstract || typeof(T).GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            T asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        internal static string[] Files(string folder, string name)
        {
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetFiles(folder, name == null ? "*" : name + ".*");
        }

        public static T Load<T>(string path) where T : Object
        {
            string[] files = Files(Path.GetDirectoryName(Path.Combine(Folder, path)), Path.GetFileName(path));
            return files.Length > 0 ? LoadFile<T>(files[0]) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> assets = new List<T>();
            foreach (string file in Files(Path.Combine(Folder, path), null))
            {
                T asset = LoadFile<T>(file);
                if (asset != null)
                {
                    assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // No assets are freed, and the operation is finished at once.
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// A bundle is a folder (or file) at the given path; its assets are the files in it.
    /// </summary>
    public class AssetBundle : Object
    {
        private string _path;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return null;
            }
            return new AssetBundle { _path = path, name = Path.GetFileName(path) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The bundle is loaded at once, before the request is returned, so the request is done
            // from the start; Unity loads in the background.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            string[] files = Resources.Files(_path, name);
            return files.Length > 0 ? Resources.LoadFile<T>(files[0]) : null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> assets = new List<T>();
            foreach (string file in Resources.Files(_path, null))
            {
                T asset = Resources.LoadFile<T>(file);
                if (asset != null)
                {
                    assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The flag is only set to mark the bundle as destroyed, and unloadAllLoadedObjects is
            // ignored; Unity also frees the bundle and, when that flag is true, destroys the
            // assets loaded from it.
            destroyed = true;
        }
    }

    /// <summary>
    /// Reads a local file (a path or a file:// URL) at once; a missing file, or any other URL
    /// (this machine is offline), gives no text.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string text { get; private set; } = "";

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (File.Exists(path))
            {
                text = File.ReadAllText(path);
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName)
        {
            // This always returns an empty array, unlike Unity, which lists the dependencies
            // recorded in the manifest.
            return new string[0];
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Nothing is drawn, unlike Unity, which draws the sphere in the editor's scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    /// <summary>
    /// Nothing is drawn.
    /// </summary>
    public static class GL
    {
        public const int TRIANGLES = 4;

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Vertex(Vector3 v)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only a single required type is held; Unity's attribute also has constructors that take
        /// two or three types.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// Scenes are not written: loading one, at the next frame, unloads every object; loading one
    /// by name reports it as not there, as Unity does, so none is ever loaded to be unloaded.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineLoop.RequestScene(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            throw new ArgumentException("Scene to unload is invalid");
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
