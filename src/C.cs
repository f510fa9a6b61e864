using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using I2.Loc;
using UnityEngine;
using System.Linq;
using Zenmetor;
using Spine;

public static class C
{
    public const string DEMO_ASSETS_KEY = "DEMO_ASSETS_KEY";
    public const string FULL_ASSETS_KEY = "FULL_ASSETS_KEY";
    private static bool _if_debug_mode = false;
    private static bool _if_show_splashscreen = false;
    private static bool _if_show_environment;
    private static bool _if_online_mode = false;
    public const bool IF_SHOW_TIMELINE_WARNINGS = false;
    private static bool _if_enable_achievements = false;
    private static bool _if_enable_collectibles;
    private static bool _if_enable_scenePreview;
    private static bool _if_show_missing_translation = false;
    private static bool _if_show_translation = false;
    private static string _missing_translation_sign;
    private static string _translation_sign;
    private static float _loading_screen_min_time = 0.0f;
    private static string _collectiblesRequiredLevel;


    public static string[] SplashScreenImageFormats = new string[] { ".png", ".jpg" };

    //------- OBJECTS -------//
    public const KeyCode escapeKeyCode = KeyCode.Escape;

    //------- OTHER -------//
    private static SupportedLanguages _language;
    public static string LANGUAGE_KEY = "LANGUAGE";
    private static string PRIVACY_POLICY_KEY = "PRIVACY_POLISY";

    //------- CONSTANTS -------//
    public const int PIXEL_PER_UNIT = 100; // pixels per unit
    public const int BASE_SCENE_SIZE_X = 2048; //pixels
    public const int BASE_SCENE_SIZE_Y = 1024; //pixels
    public const int MIN_SCENE_SIZE_X = 1885; //pixels
    public const int MIN_SCENE_SIZE_Y = 950; //pixels
    public const int HUD_VERTICAL_SIZE_X = 106; //pixels
    public const int MAX_HUD_HORRIZONTAL_SIZE_Y = 160; //pixels
    public const int MIN_HUD_HORRIZONTAL_SIZE_Y = 108; //pixels
    public const int REFERENCE_RESOLUTION_SIZE_X = 2048; //pixels
    public const int REFERENCE_RESOLUTION_SIZE_Y = 1152; //pixels
	public const float MIN_SUPPORTED_ASPECT = 5f/4;

    #region Timing
    public const float CUTSCENE_ZOOM_TIME = 1f; // zoom time in sec
    public const float FADE_TIME = 0.1f; //in seconds

    #endregion

    #region VOLUME
    public const float DEFAULT_MUSIC_VOLUME = 0.5f;
    public const float DEFAULT_SOUND_VOLUME = 0.5f;
    #endregion

    #region Asset Bundles

    public const string ASSET_BUNDLE_PREFIX = "ab_";
    public const string ASSET_BUNDLE_THEME_PREFIX = ASSET_BUNDLE_PREFIX + "theme_";
    public const string ASSET_BUNDLE_SCENE_PREFIX = ASSET_BUNDLE_PREFIX + "scene_";

    #endregion

    public enum DemoEndContentType { Outro, Paywall }

    public enum SupportedLanguages
    {
        en, pl, de, es, fr, it, nl, pt, ru, sv, id, ja, ko, th, vi, zhHant, zhHans, tr
    }

    #region Save Parameters
    public const string DEFAULT_PLAYER_NAME = "#blank_slot_name";
    public const string MUSIC_VOLUME_KEY = "MUSIC_VOLUME_KEY";
    public const string SOUND_VOLUME_KEY = "SOUND_VOLUME_KEY";
    public const string FULLSCREEN_KEY = "FULLSCREEN_KEY";
    public const string FIRST_LAUNCH_KEY = "FIRST_LAUNCH_KEY";
    public const string CONTINUE_AFTER_RESTART_KEY = "CONTINUE_AFTER_RESTART";
    public const string CONTINUE_SCENE_NAME_KEY = "CONTINUE_SCENE_NAME";
    public const string VIEWER_ACTORS_KEY = "VIEWER_ACTORS";
    public const string VIEWER_SKELETONS_KEY = "VIEWER_SKELETONS";
    #endregion

    #region Animations
    public const string ANIMATION_EAT = "eat";
    public const string ANIMATION_DRINK = "drink";
    public const string ANIMATION_READ = "read";
    #endregion

    #region Timeline Parameters
    public const char TIMELINE_SHEET_SEPARATOR = '@';
    public const string SKELETON_ID = "skl";
    public const string SKIN_ID = "skn";
    public const string SPEED_ID = "spd";
    public const string BUBBLE_ID = "bbl";
    public const string BUBBLE_TIP_ID = "btp";
    public const string SLOT_ID = "slt";
    public const string ATTACHMENT_ID = "atc";
    public const string FLIP_ID = "flp";
    public const string DONT_LOOP_ID = "dlp";
    public const string AMBIENT_ID = "amb";
    public const string STOP_ID = "stp";
    public const string POPUP_ID = "pop";
    public const string DIRECTION_ID = "dir";
    public const string AUTOCLOSE_BUBBLE_ID = "acb";
    public const string PROGRESS_FRAME_ID = "pgf";
    public const string SPEECH_VISUALS_ID = "vsl";
    public const char ORDER_SEQUENCE_SEPARATOR = '&';
    public const string KEY_ID = "key";
    public const string TARGET_ID = "tgt";
    public const string RENEWABLE_ID = "rnw";
    public const string DIALOG_ID = "dlg";
    public const string FACTORY_ID = "fac";
    public const string ORDER_BUBBLE_TYPE_ID = "obt";
    public const string HINT_MANAGER_IGNORE = "igh";
    public const string IDLE_ANIMATION_IGNORE = "igi";
    public const string IGNORE_CLICKS_IN_MOVEMENT = "igc";
    public const string ROTATION_ID = "rot";
    public const string DONT_USE_BUBBLE_TIP_ID = "dtp";
    public const string ARROW_POINT_ID = "apt";
    #endregion

    public const char CSV_SEPARATOR = ';';

    public static string RESOURCES_PATH
    {
        get
        {
            return Path.Combine(Application.dataPath, "Resources");
        }
    }
    public static string ASSET_BUNDLES_PATH_PC
    {
        get
        {
            return Path.Combine(Application.streamingAssetsPath, ASSET_BUNDLES_DIR_PC);
        }
    }
    public static string ASSET_BUNDLES_PATH_ANDROID
    {
        get
        {
            return Path.Combine(Application.streamingAssetsPath, ASSET_BUNDLES_DIR_ANDROID);
        }
    }
    public static string ASSET_BUNDLES_PATH_IOS
    {
        get
        {
            return Path.Combine(Application.streamingAssetsPath, ASSET_BUNDLES_DIR_IOS);
        }
    }
    public static string ASSET_BUNDLES_PATH
    {
        get
        {
            return ASSET_BUNDLES_PATH_PC;
        }
    }
    #region Directories
    public static string ASSET_BUNDLES_DIR_PC
    {
        get
        {
            return "WindowsAssetBundles";
        }
    }
    public static string ASSET_BUNDLES_DIR_ANDROID
    {
        get
        {
            return "AndroidAssetBundles";
        }
    }
    public static string ASSET_BUNDLES_DIR_IOS
    {
        get
        {
            return "iOSAssetBundles";
        }
    }
    public static string ASSET_BUNDLES_DIR
    {
        get
        {
            return ASSET_BUNDLES_DIR_PC;
        }
    }

    public static string EXTERNAL_BUNDLE_HOST_URL
    {
        get
        {
            if (M.CFG != null && M.CFG.mainConfig != null)
            {
                return BuildBundleURL(M.CFG.mainConfig.VersionString);
            }
            return null;
        }
    }

    private static string BuildBundleURL(string versionNumber)
    {
        return M.CFG.mainConfig.ExternalBundleHostURL + versionNumber;
    }
    #endregion

    #region Scenes
    public static readonly string[] BASIC_SCENES = new string[] { "Root/base", "config", "main", "00_cutscenes", "collectibles", "paywall", "spawned_objects" };

    public static string MainSceneName
    {
        get
        {
            return "main";
        }
    }

    #endregion
    #region Other Directories

    public static string LOG_FILE_NAME;
    public static readonly string LOG_FILE_DIRECTORY = Path.Combine(Application.persistentDataPath, "log");
    public static readonly string BUILD_CONFIG_FILE_DIRECTORY = Path.Combine(Application.persistentDataPath, "config");
    public static readonly string BUILD_CONFIG_FILE_NAME = "build_config.json";

    #endregion
    #region Toggle Switches

    public static bool IF_SHOW_SPLASHSCREEN
    {
        get { return _if_show_splashscreen; }
        set
        {
            _if_show_splashscreen = value;
        }
    }

    public static bool IF_SHOW_ENVIRONMENT
    {
        get { return _if_show_environment; }
        set { _if_show_environment = value; }
    }

    public static bool IF_DEBUG_MODE
    {
        get
        {
            if (MainManager.Config != null)
                _if_debug_mode = MainManager.Config.debugMode;
            return _if_debug_mode;
        }
        set
        {
            _if_debug_mode = value;
            if (MainManager.Config != null)
                MainManager.Config.debugMode = value;
            WriteToFile(EncodeBuildConfig(), BUILD_CONFIG_FILE_DIRECTORY, BUILD_CONFIG_FILE_NAME, false);
        }
    }

    private static string EncodeBuildConfig()
    {
        string jsonConfig = "";
        jsonConfig += "{";
        jsonConfig += EncodeParam("online", _if_online_mode.ToString().ToLower());
        jsonConfig += EncodeParam("debug", _if_debug_mode.ToString().ToLower());
        jsonConfig += "}";
        return jsonConfig;
    }

    private static string EncodeParam(string paramName, string paramValue)
    {
        string encodedParam = "";
        encodedParam += "\"" + paramName + "\": " + paramValue + ",";
        return encodedParam;
    }

    public static bool IF_LOAD_ASSETS_FROM_BUNDLES
    {
        get
        {
            return !UnityEngine.Application.isEditor;
        }
    }

    public static bool IF_FORCE_STREAMING_ASSETS
    {
        get
        {
            return true;
        }
    }

    public static bool IF_ONLINE_MODE
    {
        get
        {
            if (MainManager.Config != null)
                _if_online_mode = MainManager.Config.onlineMode;
            return _if_online_mode;
        }
        set
        {
            _if_online_mode = value;
            if (MainManager.Config != null)
                MainManager.Config.onlineMode = value;
        }
    }

    public static bool IF_ENABLE_ACHIEVEMENTS
    {
        get{ return _if_enable_achievements; }
        set
        {
            _if_enable_achievements = value;
        }
    }

    public static bool IF_ENABLE_COLLECTIBLES
    { 
        get { return _if_enable_collectibles; }
        set
        {
            _if_enable_collectibles = value;
        }
    }

    public static bool IF_ENABLE_SCENE_PREVIEW
    {
        get { return _if_enable_scenePreview; }
        set
        {
            _if_enable_scenePreview = value;
        }
    }

    public static bool IF_SHOW_MISSING_TRANSLATION
    {
        get { return _if_show_missing_translation; }
        set { _if_show_missing_translation = value; }
    }

    public static bool IF_SHOW_TRANSLATION
    {
        get { return _if_show_translation; }
        set { _if_show_translation = value; }
    }

    public static string MISSING_TRANSLATION_SIGN
    {
        get { return _missing_translation_sign; }
        set { _missing_translation_sign = value; }
    }

    public static string TRANSLATION_SIGN
    {
        get { return _translation_sign; }
        set { _translation_sign = value; }
    }

    public static float LOADING_SCREEN_MIN_TIME
    {
        get { return _loading_screen_min_time; }
        set { _loading_screen_min_time = value; }
    }

    public static string COLLECTIBLES_REQUIRED_LEVEL
    {
        get { return _collectiblesRequiredLevel; }
        set { _collectiblesRequiredLevel = value; }
    }


    #endregion
    public static bool PRIVACY_POLICY_ACCEPTED
    {
        get
        {
            int defaultValue = 0;
            #if UNITY_IOS
            defaultValue = 1;
            #endif
            return PlayerPrefs.GetInt(PRIVACY_POLICY_KEY, defaultValue) == 1;
        }
        set
        {
            int newValue = value ? 1 : 0;
            PlayerPrefs.SetInt(PRIVACY_POLICY_KEY, newValue);
        }
    }
    public static SupportedLanguages LANGUAGE
    {
        get
        {
            return _language;
        }
        set
        {
            SupportedLanguages lastLanguage = _language;
            _language = value;
            PlayerPrefs.SetString(LANGUAGE_KEY, GetLanguageName(_language));
            M.LANG.ChangeLanguage(lastLanguage, _language);
        }
    }

    #region Visibility Extensions
    // Returns for each of the 4 corners if it is visible in viewport
    public static bool[] GetCornersVisibility(this RectTransform rectTransform, Camera camera, RectTransform containerRect = null)
    {
        bool[] ret = new bool[4];

        Rect containerScreenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
        if (containerRect != null)
        {
            Vector3[] containerRectCorners = new Vector3[4];
            containerRect.GetWorldCorners(containerRectCorners);

            containerScreenRect.x = camera.WorldToScreenPoint(containerRectCorners[0]).x;
            containerScreenRect.y = camera.WorldToScreenPoint(containerRectCorners[0]).y;
            containerScreenRect.height = camera.WorldToScreenPoint(containerRectCorners[2]).y - containerScreenRect.y;
            containerScreenRect.width = camera.WorldToScreenPoint(containerRectCorners[2]).x - containerScreenRect.x;
        }

        Vector3[] objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners);

        for (int i = 0; i < objectCorners.Length; i++)
        {
            Vector3 point = camera.WorldToScreenPoint(objectCorners[i]);
            ret[i] = containerScreenRect.Contains(point);
        }

        return ret;
    }


    // Returns if the object is fully visible
    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera, RectTransform containerRect = null)
    {
        foreach (bool cornerVisibility in rectTransform.GetCornersVisibility(camera, containerRect))
        {
            if (!cornerVisibility)
            {
                return false;
            }
        }
        return true;
    }


    // Returns if any corner of the object is visible
    public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera, RectTransform containerRect = null)
    {
        foreach (bool cornerVisibility in rectTransform.GetCornersVisibility(camera, containerRect))
        {
            if (cornerVisibility)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Image Validator
    public static bool IsValidImageFile(string fileName)
    {
        foreach (string ending in SplashScreenImageFormats)
        {
            if (fileName.EndsWith(ending))
            {
                return true;
            }
        }
        return false;
    }
    #endregion


    private static bool GetBoolPlayerPref(string key)
    {
        return (PlayerPrefs.GetInt(key, 0) == 1);
    }

    private static void SetBoolPlayerPref(string key, bool value)
    {
        int myValue = value ? 1 : 0;
        PlayerPrefs.SetInt(key, myValue);
    }

    public static string GetLanguageName(SupportedLanguages language)
    {
        switch (language)
        {
            case SupportedLanguages.zhHans:
                return "zh-Hans";
            case SupportedLanguages.zhHant:
                return "zh-Hant";
            default:
                return language.ToString();
        }
    }

    public static string ConcatStrings(params string[] strings)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < strings.Length; i++)
        {
            sb.Append(strings[i]);
        }
        return sb.ToString();
    }

    public static string GetID(GameObject obj)
    {
        return obj.GetInstanceID().ToString();
    }

    public static string GetID(Component obj)
    {
        return obj.GetInstanceID().ToString();
    }

    public static void CustomizeName(GameObject go, string name = "")
    {
        if (name != "")
        {
            go.name = name;
        }
        go.name += GetID(go);
    }

    public static string GetDecustomizedName(GameObject go)
    {
        string name = go.name;
        string id = go.GetInstanceID().ToString();
        if (name.EndsWith(id))
        {
            name = name.Replace(id, "");
        }
        return name;
    }

    public static string GetActorPrefabName(string name)
    {
        return name.Split('_')[0];
    }

    public static Dictionary<string, string> GetTimelineParams(string argString, string mainParamName)
    {
        Dictionary<string, string> paramsDictionary = new Dictionary<string, string>();
        string mainParam = "";
        string[] splitParams = new string[0];
        if (argString != null)
        {
            splitParams = argString.Split('@');
            mainParam = splitParams[0];
        }

        paramsDictionary.Add(mainParamName, mainParam);

        for (int i = 1; i < splitParams.Length; i++)
        {
            M.DM.LogTimelineWarning("You are using obsolete way of setting timeline params: ", "@" + splitParams[i]);
            string key = "";
            string value = "";
            string[] parsedParam = splitParams[i].Split(':');
            if (parsedParam.Length >= 1)
            {
                key = parsedParam[0];
                if (parsedParam.Length >= 2)
                {
                    value = parsedParam[1];
                }
                paramsDictionary.Add(key, value);
            }
            
        }

        if (argString != null)
        {
            splitParams = argString.Split('(', ')');
            mainParam = splitParams[0];
        }

        if (splitParams.Length >= 2)
        {
            paramsDictionary[mainParamName] = mainParam;
            splitParams = splitParams[1].Split(',');

            for (int i = 0; i < splitParams.Length; i++)
            {
                string key = "";
                string value = "";
                string[] parsedParam = splitParams[i].Split('=');
                if (parsedParam.Length >= 1)
                {
                    key = parsedParam[0].Trim();
                    if (parsedParam.Length >= 2)
                    {
                        value = parsedParam[1].Trim();
                    }
                    paramsDictionary.Add(key, value);
                }
            }

        }

        return paramsDictionary;
    }

    public static int IndexOfKey<TKey, TValue>(this System.Collections.Specialized.OrderedDictionary dictionary, TKey key)
    {
        int index = -1;
        foreach (TKey objKey in dictionary.Keys)
        {
            index++;
            if (objKey.Equals(key))
            {
                return index;
            }
        }
        return -1;
    }

    public static string GetLocationNumber(string levelName)
    {
        int locationNumber = Int32.Parse(levelName.Split('_')[0]);
        return locationNumber.ToString().PadLeft(2, '0');
    }

    public static void DestroyChildrenInParent(Transform parentTransform)
    {
        for (int i = parentTransform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parentTransform.GetChild(i).gameObject);
        }
    }

    public static T GetEnabledComponent<T>(GameObject go) where T : MonoBehaviour
    {
        var components = go.GetComponents<T>();

        foreach (T component in components)
        {
            if (component.enabled)
                return component;
        }
        return null;
    }

    public static T FindActiveListElement<T>(List<T> list, bool clearNulls = false) where T : MonoBehaviour
    {
        T activeObject = null;
        if (list == null)
            return null;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            T obj = list[i];
            if (obj == null && clearNulls)
                list.RemoveAt(i);
            if (obj != null && obj.gameObject.activeInHierarchy)
                activeObject = obj;
        }
        return activeObject;
    }

    public static T FindActiveListElementByName<T>(List<T> list, string name) where T : MonoBehaviour
    {
        if (list == null)
            return null;
        return list.Find(e => e != null && e.name == name && e.gameObject.activeInHierarchy);
    }

    public static T FindListElementByName<T>(List<T> list, string name) where T : MonoBehaviour
    {
        if (list == null)
            return null;
        return list.Find(e => e != null && e.name == name);
    }

    public static void WriteToFile(string text, string directoryPath, string fileName, bool append = true)
    {

        string path = Path.Combine(directoryPath, fileName);
        //Create Directory of File ----
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        // Create File if it doesn't exist
        if (!File.Exists(path))
        {
            File.Create(path).Close();
        }

        StreamWriter writer = new StreamWriter(path, append);
        writer.WriteLine(text);
        writer.Close();
    }

    public static T GetValue<T>(IDictionary<string, object> json, string value, T defaultValue)
    {
        object val;
        if (! json.TryGetValue(value, out val))
            return defaultValue;
        try
        {
            return (T)Convert.ChangeType(val, typeof(T));
        }
        catch (InvalidCastException e)
        {
            Debug.LogError(e.Message);
            return defaultValue;
        }
    }

    public static List<T> GetListWhithValuesOf<T>(IDictionary<string, object> json, string value)
    {
        object val;
        if (!json.TryGetValue(value, out val))
            return new List<T>();
        
        try
        {
            if (val.GetType() == typeof(List<object>))
            {
                var objectList = (List<object>)val;
                List<T> convertedList = new List<T>();
                for (int i = 0; i < objectList.Count; i++)
                    convertedList.Add((T)Convert.ChangeType(objectList[i], typeof(T)));
                return convertedList;
            }
            return new List<T>();
        }
        catch (InvalidCastException e)
        {
            Debug.LogError(e.Message);
            return new List<T>();
        }
    }

    public static CustomWWW ReadFromFile(string path)
    {
        CustomWWW jsonFile = new CustomWWW();
        jsonFile.Load(path);
        return jsonFile;
    }

    public static IDictionary<string, object> DeserializeJson(string json)
    {
        return Json.Deserialize(new StringReader(json)) as IDictionary<string, object>;
    }

    //------- Editor Methods -------//
    public static string CSVtoJSON(string filePath)
    {
        List<string[]> csvTable = new List<string[]>();
        if (!File.Exists(filePath))
            return "";
        string[] allLines = File.ReadAllLines(filePath);

        for (int i = 0; i < allLines.Length; i++)
        {
            string[] lineValues = allLines[i].Split('\t');
            for (int j = 0; j < lineValues.Length; j++)
            {
                string val = lineValues[j];
                val = val.Replace("\"", "\\\"");
                val = val.Replace("\\\\\"", "\\\"");
                lineValues[j] = val;
            }
            csvTable.Add(lineValues);
        }
        string result = "{\"values\":[";
        //Write each values line
        for (int i = 0; i < csvTable.Count; i++)
        {
            result += LineToJson(csvTable[i]);
            if (i != allLines.Length - 1)
            {
                result += ",";
            }
        }
        result += "]";
        result += "}";
        return result;
    }

    public static string LineToJson(string[] line)
    {
        string result = "[";
        for (int i = 0; i < line.Length; i++)
        {
            result += "\"" + line[i] + "\"";
            if (i != line.Length - 1)
            {
                result += ",";
            }
        }
        result += "]";
        return result;
    }

    public static string[] ReadLinesFromFile(string filePath)
    {
        List<string> list = new List<string>();

        StreamReader sr = new StreamReader(filePath);
        string infoFile = sr.ReadToEnd();
        sr.Close();
        string[] lines = infoFile.Split("\n"[0]);
        foreach (string line in lines)
        {
            list.Add(line);
        }
        return list.ToArray();
    }

    public static void EscapeContent()
    {
        if (M.UI.settingsPopup.isOpen)
        {
            M.UI.settingsPopup.Close();
            return;
        }
        M.UI.settingsPopup.Open();
    }

    public static C.SupportedLanguages GetLanguageByName(string languageName)
    {
        foreach (SupportedLanguages language in Enum.GetValues(typeof(SupportedLanguages)))
        {
            if (GetLanguageName(language) == languageName)
                return language;
        }
        return M.CFG.languageConfig.DefaultLanguage;
    }
}
