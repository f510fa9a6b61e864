using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
    private int autoSkip = -1;
    private List<string> timelineErrorLog = new List<string>();
    private List<string> warningLog = new List<string>();
    private List<string> errorLog = new List<string>();

    public GameObject debugScreen;
    public TimelineDebugPanel timelineControll;
    public CommonDebugPanel debugControll;
    public Button buttonPrefab;
    public Text debugText;
    public ConfirmationPopup debugPopup;
    public GameObject minSceneFrame;
    public AnimationViewer animationViewer;
    public AspectCommonFrame aspectCommonFrame;
    private bool _forceComplete;
    private LevelManager.TimelineType _reloadTargetTimelineType;

    public bool autoplay;


    Dictionary<KeyCode, Action> debug_shortcuts = new Dictionary<KeyCode, Action>();
    bool _showLevels;
    bool _reloading;
    bool _pauseAfterReload;
    bool _debugMode;

    [HideInInspector]
    public bool ifFullGameUnlocked = false;

    private int _previousTouchCount;

    public enum LogType
    {
        Default,
        Root,
        Gameplay,
        Warning,
        Error
    };

    public void Init()
    {
        M.EM.ContentLoaded += (content, sourceType, level) =>
        {
            _debugMode = C.IF_DEBUG_MODE;
            if (!_debugMode)
                return;

            if (content != MainManager.ContentType.GamePlay && timelineControll.gameObject.activeSelf)
                timelineControll.gameObject.SetActive(false);
        };

        M.EM.TimelineStarted += (timelineType, timeline) =>
        {
            _debugMode = C.IF_DEBUG_MODE;
            if (!_debugMode)
                return;

            if (_reloadTargetTimelineType == timelineType)
            {
                if (_forceComplete)
                    ForceComplete();

                if (autoSkip > -1)
                {
                    MultiSkip(autoSkip, timeline, _pauseAfterReload);
                    _pauseAfterReload = false;
                    autoSkip = -1;
                    _reloadTargetTimelineType = LevelManager.TimelineType.None;
                    _reloading = false;
                }
            }
        };
        M.EM.TimelineSkipped += (timelineType, timeline, currentStepNumber) =>
        {
            if (timelineType == LevelManager.TimelineType.Gameplay)
                ForceComplete();
        };
        debug_shortcuts[KeyCode.L] = () => _showLevels = !_showLevels;


        debug_shortcuts[KeyCode.F3] = () => minSceneFrame.SetActive(!minSceneFrame.activeSelf);
        debug_shortcuts[KeyCode.F4] = () => M.MM.TimeScaleDebugSet(0f);
        debug_shortcuts[KeyCode.F5] = () => M.MM.TimeScaleDebugMultiply(1 / 2f);
        debug_shortcuts[KeyCode.F6] = () => M.MM.TimeScaleDebugSet(1f);
        debug_shortcuts[KeyCode.F7] = () => M.MM.TimeScaleDebugMultiply(2f);

        debug_shortcuts[KeyCode.T] = () => TurnTimelineControll();
        debug_shortcuts[KeyCode.D] = () => TurnDebugControll();
        debug_shortcuts[KeyCode.BackQuote] = () => ShowDebugScreen(true);
        debug_shortcuts[KeyCode.A] = () => ToggleAutoplay();
        debug_shortcuts[KeyCode.V] = () => ToggleAnimationViewer();
        debug_shortcuts[KeyCode.C] = () => ToggleAspectCommonFrame();
        debug_shortcuts[KeyCode.I] = () =>
        {
            var timeline = FindObjectOfType<Timeline>();
            M.DM.Reload(timeline, 0, true, LevelManager.TimelineType.Intro);
        };
        debug_shortcuts[KeyCode.P] = () =>
        {
            var timeline = FindObjectOfType<Timeline>();
            M.DM.Reload(timeline, 0, true, LevelManager.TimelineType.Gameplay);
        };
        debug_shortcuts[KeyCode.O] = () =>
        {
            var timeline = FindObjectOfType<Timeline>();
            M.DM.Reload(timeline, 0, true, LevelManager.TimelineType.Outro, true);
        };

        ShowDebugScreen(false);
        timelineControll.Init();
        timelineControll.gameObject.SetActive(false);
        debugControll.Init();
        debugControll.gameObject.SetActive(false);
        debugPopup.Init();
    }

    private void Update()
    {
        if (!_debugMode || _reloading)
            return;

        var currentTimeline = M.LM.currentTimeline;
        if (currentTimeline != null && _reloadTargetTimelineType == currentTimeline.type && autoSkip > -1)
        {
            MultiSkip(autoSkip, currentTimeline, true);
            autoSkip = -1;
            _reloadTargetTimelineType = LevelManager.TimelineType.None;
        }

        if (M.IN.activeInputField == null || !M.IN.activeInputField.isFocused)
        {
            foreach (var key in debug_shortcuts.Keys)
            {
                if (Input.GetKeyDown(key))
                {
                    debug_shortcuts[key]();
                }
            }
        }

        var currentTouchCount = Input.touchCount;
        if (currentTouchCount == 3 && _previousTouchCount != 3)
            TurnDebugControll();
        _previousTouchCount = currentTouchCount;
    }

    void ForceComplete()
    {
        M.GM.SwitchVFX(false);
        M.GM.SetAsInterrupted();
        M.GM.AddScore(M.GM.star1Treshold, null, true);
        _forceComplete = false;
    }

    void Clean()
    {
        timelineErrorLog.Clear();
        warningLog.Clear();
        errorLog.Clear();
        ShowDebugScreen();
    }

    public void TurnTimelineControll()
    {
        timelineControll.gameObject.SetActive(!timelineControll.gameObject.activeSelf);
        LayoutRebuilder.ForceRebuildLayoutImmediate(timelineControll.GetComponent<RectTransform>());
        debugControll.gameObject.SetActive(false);
    }

    public void TurnDebugControll()
    {
        debugControll.gameObject.SetActive(!debugControll.gameObject.activeSelf);
        LayoutRebuilder.ForceRebuildLayoutImmediate(debugControll.GetComponent<RectTransform>());
        timelineControll.gameObject.SetActive(false);
    }

    public void ShowDebugScreen(bool force = false)
    {
        if (!C.IF_DEBUG_MODE)
            return;

        if (timelineErrorLog.Any())
        {
            debugText.text = "";
            debugScreen.SetActive(true);
            foreach (var e in timelineErrorLog)
            {
                debugText.text += "\n" + e;
            }
        }
        else
        {
            debugText.text = "";
            debugScreen.SetActive(false);
        }

        if (force || errorLog.Any() || warningLog.Any())
        {
            var title = "LOG";
            string msg = "";
            bool onlyWarning = true;

            foreach (var e in errorLog)
            {
                msg += "\nERROR: " + e;
                onlyWarning = false;
            }
            foreach (var w in warningLog)
            {
                msg += "\nWARNING: " + w;
            }
            if (onlyWarning)
            {
                debugPopup.Open(null, title, msg, "X");
            }
            else
            {
                debugPopup.Open(ReloadMainSheets, title, msg, "X");
            }
        }
    }

    private Button NewButton(string name, Action callback, Transform parent, bool fitContent = false)
    {
        var newButton = Instantiate(buttonPrefab);
        (newButton.transform.GetComponentInChildren(typeof(Text)) as Text).text = name;
        newButton.onClick.AddListener(() => { callback(); });
        newButton.transform.SetParent(parent, false);
        
        if (fitContent)
        {
            newButton.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        return newButton;
    }

    private Transform NewHorizontalControllPanel(string name, Transform parent)
    {
        var hControll = new GameObject(name);
        hControll.transform.SetParent(parent, false);
        var hScrollPanelLayout = hControll.AddComponent<HorizontalLayoutGroup>();
        hScrollPanelLayout.childControlHeight = false;
        hScrollPanelLayout.childControlWidth = true;
        hScrollPanelLayout.childForceExpandHeight = false;
        hScrollPanelLayout.childForceExpandWidth = true;
        var fitter = hControll.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        return hControll.transform;
    }

    private void ToggleAnimationViewer()
    {
        if(animationViewer == null)
        {
            return;
        }

        if(animationViewer.gameObject.activeSelf)
        {
            animationViewer.Hide();
        }
        else
        {
            animationViewer.Show();
        }
    }

    public void MultiSkip(int steps, Timeline timeline, bool pause)
    {
        for (var i = 0; i < steps; ++i)
            timeline.Skip();

        if (pause)
            timeline.Pause();
        else
            timeline.Play();
    }

    public void SkipToEnd(Timeline timeline)
    {
        while (!timeline.Finished)
        {
            int index = timeline.CurrentEventIndex;
            int block = timeline.CurrentBlockIndex;
            timeline.Skip();
            if (!timeline.Finished && index == timeline.CurrentEventIndex && block == timeline.CurrentBlockIndex)
                break;
        }
    }

    public void Rewind(int steps, Timeline timeline)
    {
        M.UI.SheetFadeIn(0);

        var targetStep = timeline.CurrentBlockIndex - steps;
        if (targetStep < 0)
            targetStep = 0;
        timeline.Clear();
        _reloadTargetTimelineType = timeline.type;
        autoSkip = targetStep;
        _reloading = true;
        _pauseAfterReload = true;
        M.LM.SoftRestart(timeline.type);
    }

    public void Reload(Timeline timeline, int offset = 0, bool restart = false, LevelManager.TimelineType timelineType = LevelManager.TimelineType.None, bool forceComplete = false)
    {
        if (timelineType == LevelManager.TimelineType.None)
            M.LM.targetTimelineType = restart ? LevelManager.TimelineType.None : timeline.type;
        else
            M.LM.targetTimelineType = timelineType;
        _reloadTargetTimelineType = M.LM.targetTimelineType;
        _reloading = !restart;

        var targetStep = restart ? 0 : timeline.CurrentBlockIndex - offset;
        if (targetStep < 0)
            targetStep = 0;

        autoSkip = targetStep;
        timeline.DestroyEvents();
        Destroy(timeline);
        Clean();
        _forceComplete = forceComplete;
        M.UI.bubbleCanvas.RemoveAllBubbles();
        M.MM.ReplayContent();
    }

    public void Reload()
    {
        Reload(FindObjectOfType<Timeline>());
    }

    public void ReloadMainSheets()
    {
        Clean();
        M.MM.ReplayWithReload();
    }

    public void LogTimelineError(string name, string value = "")
    {
        if (!C.IF_DEBUG_MODE)
            return;

        var message = CurrentTimelineMessage(name, value);
        timelineErrorLog.Add(message);
        ShowDebugScreen();
    }

    public void LogTimelineWarning(string name, string value = "")
    {
        var message = CurrentTimelineMessage(name, value);
        LogWarning(message);
    }

    string TimelineMessage(LevelManager.TimelineType timeline, int row, string msg, string arg)
    {
        string message = timeline.ToString() + " LINE " + (row + 2) + ": ";
        message += msg;
        if (arg != "")
            message += " \"" + arg + "\"";
        return message;
    }

    string CurrentTimelineMessage(string msg, string arg)
    {
        string message = "";
        var timeline = FindObjectOfType<Timeline>();
        if (timeline != null)
        {
            message = TimelineMessage(timeline.type, timeline.CurrentEventIndex, msg, arg);
        }

        return message;
    }

    public void LogSheetError(string sheet, string error, string value)
    {
        LogError(sheet + ": " + error + " \"" + value + "\"");
    }

    public void LogWarning(string message)
    {
        warningLog.Add(message);
        SaveLogFile(LogType.Warning, message);
    }

    public void LogError(string message)
    {
        errorLog.Add(message);
        ShowDebugScreen();
        SaveLogFile(LogType.Error, message);
    }

    public void Log(string message)
    {
        if (C.IF_DEBUG_MODE)
            UnityEngine.Debug.Log(message);
    }

    public void Level(string levelID)
    {
        M.MM.PlayLevel(levelID, LevelManager.TimelineType.Summary);
        _showLevels = false;
    }

    public void SaveLogFile(LogType logType, string msg, string paramsNames = "", params string[] values)
    {
        var FilePath = C.LOG_FILE_DIRECTORY + "/" + C.LOG_FILE_NAME;
        if (!Directory.Exists(C.LOG_FILE_DIRECTORY))
            Directory.CreateDirectory(C.LOG_FILE_DIRECTORY);

        if(!File.Exists(FilePath))
        {
            C.WriteToFile("sep=;", C.LOG_FILE_DIRECTORY, C.LOG_FILE_NAME, true);
            C.WriteToFile("seconds since start;log type;event message;value names;value1;value2;value3;value4", C.LOG_FILE_DIRECTORY, C.LOG_FILE_NAME, true);
        }
        var seconds = Time.time.ToString("f4");
        var parsedValues = "";
        foreach (var value in values)
        parsedValues += ";" + value;

        C.WriteToFile(seconds + ";" + logType + ";" + msg + ";" + paramsNames + parsedValues, C.LOG_FILE_DIRECTORY, C.LOG_FILE_NAME, true);
    }

    #region CheckConcurent

    public void CheckConcurentTimelineEventACT(TimelineEventACT te, List<TimelineEvent> eventList)
    {
        if(eventList.OfType<TimelineEventACT>().Where(act => !act.finished && act.Actor == te.Actor).Any())
        {
            M.DM.LogTimelineWarning("Concurent ACT event on the same actor", te.Actor.name);
        }
    }

    public void CheckConcurentTimelineEvents(TimelineEvent te, List<TimelineEvent> eventList)
    {
        if(te.GetType() == typeof(TimelineEventACT))
        {
            CheckConcurentTimelineEventACT((TimelineEventACT)te, eventList);
        }
    }

    #endregion

    #region DebugMenuHelpers

    public void ToggleAutoplay()
    {
        autoplay = !autoplay;
        M.DM.Log("AUTOPLAY " + (autoplay ? "ON" : "OFF"));
        if(autoplay)
        {
            M.HM.Autoplay();
        }
        else
        {
            M.HM.AutoplayOff();
        }
    }

    public void ToggleSceneFrame()
    {
        if(minSceneFrame != null)
        {
            minSceneFrame.SetActive(!minSceneFrame.activeSelf);
        }
    }

    public void ToggleAspectCommonFrame()
    {
        aspectCommonFrame.ToggleDisplay();
    }

    public void CompleteLevel()
    {
        M.LM.targetTimelineType = LevelManager.TimelineType.Summary;
        M.LM.SkipCurrentTimeline(true, true);
    }

    public void CompleteLevels()
    {
        PlayerProfile.Slot profile = M.PP.GetSelectedSlot();
        
        M.PP.ResetCoins();
        if (!M.BM.Initialized)
        {
            M.BM.Init();
        }
        
        string targetLevelName = debugControll.targetLevelName.text;
        int levelTargetOrder;
        bool targetIsLevelOrder = Int32.TryParse(targetLevelName, out levelTargetOrder);
        
        foreach (var levelData in profile.levels)
        {
            if (levelData.Key == targetLevelName)
            {
                break;
            }
            else if (targetIsLevelOrder && M.MM.LevelSheet.rows.ContainsKey(levelData.Key)
                                        && M.MM.LevelSheet.rows[levelData.Key].levelOrder == levelTargetOrder)
            {
                break;
            }
            
            levelData.Value.unlocked = true;
            levelData.Value.completed = true;
            if(M.MM.LevelSheet.rows[levelData.Key].type == "" || M.MM.LevelSheet.rows[levelData.Key].type == "TM")
            {
                levelData.Value.diamond = 1;
                levelData.Value.critter = 1;
                levelData.Value.stars = new List<int> { 2, 1, 0 };
                M.PP.AddCoins(5);
            }

            M.PP.SetCutsceneAsWatched(levelData.Key, LevelManager.TimelineType.Intro, 1, 1);
            M.PP.SetCutsceneAsWatched(levelData.Key, LevelManager.TimelineType.Outro, 1, 1);
            M.PP.SetCurrentLevel(levelData.Key);
        }
    }

    public void SwitchContinueOnRestart()
    {
        int current = PlayerPrefs.GetInt("CONTINUE_AFTER_RESTART", 0);
        current = current == 1 ? 0 : 1;

        PlayerPrefs.SetInt("CONTINUE_AFTER_RESTART", current);
    }

    private Text _onlineToggleText;

    public void ToggleOnlineMode(Button toggleOnlineButton)
    {
        C.IF_ONLINE_MODE = !C.IF_ONLINE_MODE;
        M.DM.ReloadMainSheets();
        UpdateOnlineToggleLabel(toggleOnlineButton);
    }

    public void UpdateOnlineToggleLabel(Button toggleOnlineButton)
    {
        if (_onlineToggleText == null)
        {
            _onlineToggleText = toggleOnlineButton.GetComponentInChildren<Text>();
        }
        if (_onlineToggleText == null)
        {
            return;
        }

        _onlineToggleText.text = $"Using {(C.IF_ONLINE_MODE ? "ONLINE" : "OFFLINE")} sheets";
    }
    #endregion
}
