/*
 * Shows scripted UI tutorials: a sequence waits for one configured game event, or plays as soon as
 * it is enabled when its trigger is None, then waits triggerDelay and plays only if all its
 * conditions pass. Each tutorial event shows a localized bubble, an optional arrow at a target
 * object and the button blocker, and it closes through a callback, a button or the blocker itself.
 * Closing an event advances the sequence to the next one. After the last event, or when the
 * content type changes, the sequence is stored as seen in the player profile and a finished event
 * is raised, which other sequences can use as their trigger. While an event is open the sequence
 * is listed in M.IN.UITutorialSequences. The sequence ID keys both the seen record and the config
 * overrides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// One step of a sequence, shown by Play and torn down by Close; the owning sequence calls Close
/// before replaying a step that is already open.
/// </summary>
[Serializable]
public class UITutorialEvent
{
    public string message;
    public BubbleSpeaker bubbleSpeaker;
    public Button closeButton;
    public ClickCallback closeClickCallback;
    /// <summary>
    /// Saved in Play so Close can put the callback back after it was moved in front of the blocker.
    /// </summary>
    private Vector3 _closeClickCallbackOriginalPosition;
    public GameObject objectToPoint;
    public float arrowRotation;
    private GameObject _arrowObject;
    private Bubble bubble; 
    private UnityAction _closeAction;
    [HideInInspector]
    public bool open;
    /// <summary>
    /// Exactly one close route is wired, chosen in the order callback, button, blocker; Close
    /// unwires the same route in the same order.
    /// </summary>
    public void Play(UITutorialSequence sequence)
    {
        // The message field is a key into M.LANG, not display text.
        string message = M.LANG[this.message];
        bubble = M.UI.UITutorialBubbleCanvas.ShowTutorialBubble(bubbleSpeaker, message, Bubble.BubbleType.SimpleNoTip);
        M.UI.UITutorialBubbleCanvas.AlignBubbles(false);

        if (objectToPoint != null)
        {
            // A new arrow is created on each Play and destroyed in Close.
            _arrowObject = Object.Instantiate(M.HM.UIhintPointerPrefab);
            RefreshArrowPosition();
            // The rotation is applied about z after positioning, so it turns the arrow in place.
            _arrowObject.transform.Rotate(0.0f, 0.0f, arrowRotation);
            _arrowObject.SetActive(true);
        }

        // Kept in a field so Close can remove this exact delegate from the button or blocker
        // listeners.
        _closeAction = () => { sequence.CloseCurrentEvent(); };
        if (closeClickCallback != null)
        {
            // This passes _closeAction.Invoke, so the RemoveAction in Close receives an equal
            // delegate.
            closeClickCallback.AddAction(InputManager.ActionButtonEventType.ButtonUp, _closeAction.Invoke);
            _closeClickCallbackOriginalPosition = closeClickCallback.transform.position;
            // Keeps x and y and sets z to 0.1 less than the blocker's z; with the blocker at z 5,
            // the callback moves to z 4.9.
            closeClickCallback.transform.position = new Vector3(_closeClickCallbackOriginalPosition.x, _closeClickCallbackOriginalPosition.y, M.UI.buttonBlocker.transform.position.z - 0.1f);
        }
        else if (closeButton != null)
        {
            closeButton.onClick.AddListener(_closeAction);
        }
        else
        {
            // With no close target, a click on the blocker's own button closes the step.
            M.UI.buttonBlocker.Button.onClick.AddListener(_closeAction);
        }

        if (closeClickCallback != null)
        {
            M.UI.buttonBlocker.Show(closeClickCallback);
        }
        else
        {
            // closeButton may be null here, when the step has no close target at all.
            M.UI.buttonBlocker.Show(closeButton);
        }

        open = true;
    }
    public void Close(UITutorialSequence sequence)
    {
        if (bubble != null)
        {
            bubble.Remove();
        }
        if (_arrowObject != null)
        {
            Object.Destroy(_arrowObject);
        }

        // The blocker is hidden for every close route, including routes where it was not the click
        // target.
        M.UI.buttonBlocker.Hide();
        if (closeClickCallback != null)
        {
            if (_closeAction != null)
            {
                closeClickCallback.RemoveAction(InputManager.ActionButtonEventType.ButtonUp, _closeAction.Invoke);
            }
            // Restores the position saved in Play.
            closeClickCallback.transform.position = new Vector3(_closeClickCallbackOriginalPosition.x, _closeClickCallbackOriginalPosition.y, _closeClickCallbackOriginalPosition.z);
        }
        else if (closeButton != null)
        {
            closeButton.onClick.RemoveListener(_closeAction);
        }
        else
        {
            M.UI.buttonBlocker.Button.onClick.RemoveListener(_closeAction);
        }

        open = false;
    }
    /// <summary>
    /// Reports movement of the first target that is set, in the order pointed object, close button,
    /// close callback; with none set it reports false.
    /// </summary>
    public bool PointedObjectMoved()
    {
        if (objectToPoint != null)
        {
            // Unity's hasChanged flag stays true until some code clears it; nothing here clears
            // it.
            return objectToPoint.transform.hasChanged;
        }
        else if (closeButton != null)
        {
            return closeButton.transform.hasChanged;
        }
        else if (closeClickCallback != null)
        {
            return closeClickCallback.transform.hasChanged;
        }
        return false;
    }
    public void RefreshArrowPosition()
    {
        if (_arrowObject != null && objectToPoint != null)
        {
            _arrowObject.transform.position = objectToPoint.transform.position;
            // The arrow takes the target's x and y but always sits at z -9, whatever the target's
            // depth.
            _arrowObject.transform.position = new Vector3(_arrowObject.transform.position.x, _arrowObject.transform.position.y, -9.0f);
        }
    }
}
[Serializable]
public class UITutorialSequence : MonoBehaviour
{
    /// <summary>
    /// A single trigger test: Check works out a fact about the game and compares it with value, so
    /// setting value to false inverts the test.
    /// </summary>
    [Serializable]
    public class UITutorialCondition
    {
        public ConditionType conditionType;
        public string argument;
        public bool value;
        public enum ConditionType
        {
            LevelComplete,
            CollectiblePurchased,
            PreviouslyPlayedLevel,
            SourceContent,
            StoryAchievementSeen,
            CurrentContent,
            ConfigParameterSet,
            CurrentMenu,
            LocationMarkerEnabled,
            PopupOpen,
            UITutorialSeen
        }

        /// <summary>
        /// Cases that reach break, such as an unknown level name or a missing config, end in the
        /// false at the bottom.
        /// </summary>
        public bool Check()
        {
            switch (conditionType)
            {
                case ConditionType.LevelComplete:
                    {
                        // An exact level ID match is checked first.
                        PlayerProfile.LevelData levelData = M.PP.GetLevelData(argument);
                        if (levelData != null)
                        {
                            return levelData.completed == value;
                        }
                        else if (argument == "" || argument == "[all]")
                        {
                            // The empty argument means "any level", and "[all]" means "every
                            // level".
                            Dictionary<string, PlayerProfile.LevelData> levels = M.PP.GetLevels();
                            int position = 0;
                            // For "": true at the first non-null level whose completed equals
                            // value. For "[all]": false at the first non-null level that differs,
                            // otherwise true only if the last entry is non-null; with three
                            // completed levels and value true it returns true at position 2. An
                            // empty dictionary gives false.
                            foreach (var level in levels.Values)
                            {
                                if (argument == "[all]" && level != null && level.completed != value)
                                {
                                    return false;
                                }
                                if (argument == "" || (argument == "[all]" && (position == levels.Values.Count - 1) ))
                                {
                                    if (level != null && level.completed == value)
                                    {
                                        return true;
                                    }
                                }
                                position++;
                            }
                            return false;
                        }
                    }
                    break;
                case ConditionType.CollectiblePurchased:
                    {
                        HashSet<string> collectibles = M.PP.GetPurchasedCollectibles();
                        // A null or empty argument tests whether any collectible has been
                        // purchased.
                        if (argument == null || argument == "")
                        {
                            return (collectibles.Count > 0) == value;
                        }
                        else
                        {
                            return collectibles.Contains(argument) == value;
                        }
                    }
                case ConditionType.PreviouslyPlayedLevel :
                    {
                        return (M.LM.LevelID == argument) == value;
                    }
                case ConditionType.SourceContent:
                    {
                        // The == operator groups left to right, so the name comparison is made
                        // first and its result is then compared with value.
                        return M.MM.GetSourceContentType.ToString() == argument == value;
                    }
                case ConditionType.StoryAchievementSeen:
                    {
                        // With no story config this case breaks and returns false.
                        if (M.CFG.storyAchievementsConfig != null)
                        {
                            StoryAchievement achievement = null;
                            foreach (var a in M.CFG.storyAchievementsConfig.storyAchievements)
                            {
                                if (a.title == argument)
                                {
                                    achievement = a;
                                    break;
                                }
                            }

                            List<string> seenAchievements = M.PP.GetSeenAchievements(true);

                            // When no achievement has that title, the test is whether any seen
                            // entry starts with "StoryAchievement". The lookup is by title, but
                            // seen entries are compared by the achievement's Type.
                            if (achievement == null)
                            {
                                return seenAchievements.Exists(s => { return s.StartsWith("StoryAchievement"); }) == value;
                            }
                            else
                            {
                                return seenAchievements.Contains(achievement.Type) == value;
                            }
                        }
                    }
                    break;
                case ConditionType.CurrentContent:
                    {
                        return M.MM.GetContentType.ToString() == argument == value;
                    }
                case ConditionType.ConfigParameterSet:
                    {
                        // Reads a non-public instance field of mainConfig by name. Only a bool
                        // field that is true passes, and value is not consulted; a missing field
                        // returns false.
                        FieldInfo field = M.CFG.mainConfig.GetType().GetField(argument, BindingFlags.Instance | BindingFlags.NonPublic);
                        if (field != null)
                        {
                            return field.FieldType == typeof(bool) && (bool)field.GetValue(M.CFG.mainConfig);
                        }
                    }
                    break;
                case ConditionType.CurrentMenu:
                    {
                        // && binds looser than ==, so with no current menu this is false even when
                        // value is false.
                        return (M.UI.currentMenu != null) && (M.UI.currentMenu.name == argument) == value;
                    }
                case ConditionType.LocationMarkerEnabled:
                    {
                        // No LevelMenuBackground in the scene counts as "not enabled". A marker
                        // counts as enabled when it is Current or Selected; if no marker has that
                        // name, the case breaks and returns false.
                        LevelMenuBackground lm = FindObjectOfType<LevelMenuBackground>();
                        if (lm == null)
                        {
                            return false == value;
                        }
                        else
                        {
                            foreach (var l in lm.groupLocationLevelMenu.locations)
                            {
                                if (l.name == argument)
                                {
                                    return (l.state == LocationMarker.State.Current || l.state == LocationMarker.State.Selected) == value;
                                }
                            }
                        }
                    }
                    break;
                case ConditionType.PopupOpen:
                    {
                        // An empty argument tests whether any popup is open. Otherwise a popup
                        // found by name returns value, and none found returns the negation of
                        // value.
                        if (argument == "")
                        {
                            return (M.UI.openPopups.Count > 0) == value;
                        }
                        else
                        {
                            foreach (var p in M.UI.openPopups)
                            {
                                if (p.name == argument)
                                {
                                    return value;
                                }
                            }

                            return false == value;
                        }
                    }
                case ConditionType.UITutorialSeen:
                    {
                        // Works the same way as PopupOpen, over the IDs of tutorials already seen.
                        if (argument == "")
                        {
                            return (M.PP.GetSeenUITutorials().Count > 0) == value;
                        }
                        else
                        {
                            foreach (var t in M.PP.GetSeenUITutorials())
                            {
                                if (t == argument)
                                {
                                    return value;
                                }
                            }

                            return false == value;
                        }
                    }
            }

            return false;
        }
    }
    /// <summary>
    /// Selects which M.EM event starts the check. None plays on enable; CloseButtonEnabled has no
    /// subscription and is polled in Update.
    /// </summary>
    public enum EventType
    {
        None,
        ContentLoaded,
        MLTransitionAnimationEnded,
        CollectiblePurchased,
        CollectibleUnlocked,
        MenuShown,
        MenuTransitionEnded,
        MenuBackgroundShown,
        LocationMarkerStateShown,
        CloseButtonEnabled,
        UITutorialSequenceFinished
    }


    /// <summary>
    /// When empty, the ID is built from the object name and the conditions; see GetSequeneID.
    /// </summary>
    [SerializeField]
    private string _customID;
    private bool _initialized;

    [HideInInspector]
    public UITutorialEvent currentEvent;
    /// <summary>
    /// Only ever increases, and it is not reset on disable, so re-enabling resumes at the first
    /// step not yet closed.
    /// </summary>
    private int _currentEventIndex;

    /// <summary>
    /// Captured on enable; Update ends the sequence once the content type differs from it.
    /// </summary>
    private MainManager.ContentType initialContent;

    public float triggerDelay;
    public EventType triggerEvent;
    public UITutorialCondition[] triggerConditions;

    public UITutorialEvent[] tutorialEvents;

    private float _timer;
    /// <summary>
    /// Seconds a step must be open before OnMouseClick may close it.
    /// </summary>
    private float _lifeTime = 1.0f;
    private bool _open;
    private bool _seen;

    /// <summary>
    /// Subscribes exactly one handler matching triggerEvent, and UnsubscribeFromEvents must mirror
    /// it. Init may override triggerEvent, and OnEnable runs Init before this.
    /// </summary>
    private void SubscribeToEvents()
    {
        if (triggerEvent == EventType.ContentLoaded)
        {
            M.EM.ContentLoaded += OnContentLoaded;
        }
        else if (triggerEvent == EventType.MLTransitionAnimationEnded)
        {
            M.EM.MLTransitionAnimationEnded += OnMLTransitionAnimationEnded;
        }
        else if (triggerEvent == EventType.CollectiblePurchased)
        {
            M.EM.CollectiblePurchased += OnCollectiblePurchased;
        }
        else if (triggerEvent == EventType.CollectibleUnlocked)
        {
            M.EM.CollectibleUnlocked += OnCollectibleUnlocked;
        }
        else if (triggerEvent == EventType.MenuShown)
        {
            M.EM.MenuShown += OnMenuShown;
        }
        else if (triggerEvent == EventType.MenuTransitionEnded)
        {
            M.EM.MenuTransitionEnded += OnMenuTransitionEnded;
        }
        else if (triggerEvent == EventType.MenuBackgroundShown)
        {
            M.EM.MenuBackgroundShown += OnMenuBackgroundShown;
        }
        else if (triggerEvent == EventType.LocationMarkerStateShown)
        {
            M.EM.LocationMarkerStateShown += OnLocationMarkerShown;
        }
        else if (triggerEvent == EventType.UITutorialSequenceFinished)
        {
            M.EM.UITutorialSequenceFinished += OnUITutorialSequenceFinished;
        }
    }

    private void UnsubscribeFromEvents()
    {
        if (triggerEvent == EventType.ContentLoaded)
        {
            M.EM.ContentLoaded -= OnContentLoaded;
        }
        else if (triggerEvent == EventType.MLTransitionAnimationEnded)
        {
            M.EM.MLTransitionAnimationEnded -= OnMLTransitionAnimationEnded;
        }
        else if (triggerEvent == EventType.CollectiblePurchased)
        {
            M.EM.CollectiblePurchased -= OnCollectiblePurchased;
        }
        else if (triggerEvent == EventType.CollectibleUnlocked)
        {
            M.EM.CollectibleUnlocked -= OnCollectibleUnlocked;
        }
        else if (triggerEvent == EventType.MenuShown)
        {
            M.EM.MenuShown -= OnMenuShown;
        }
        else if (triggerEvent == EventType.MenuTransitionEnded)
        {
            M.EM.MenuTransitionEnded -= OnMenuTransitionEnded;
        }
        else if (triggerEvent == EventType.MenuBackgroundShown)
        {
            M.EM.MenuBackgroundShown -= OnMenuBackgroundShown;
        }
        else if (triggerEvent == EventType.LocationMarkerStateShown)
        {
            M.EM.LocationMarkerStateShown -= OnLocationMarkerShown;
        }
        else if (triggerEvent == EventType.UITutorialSequenceFinished)
        {
            M.EM.UITutorialSequenceFinished -= OnUITutorialSequenceFinished;
        }
    }

    /// <summary>
    /// The arguments of each handler are ignored; every handler just starts the delayed condition
    /// check.
    /// </summary>
    private void OnUITutorialSequenceFinished(string sequenceID)
    {
        StartCoroutine(HandleEvent());
    }

    private void OnLocationMarkerShown(LocationMarker marker)
    {
        StartCoroutine(HandleEvent());
    }
    private void OnCollectibleUnlocked(string collectibleName)
    {
        StartCoroutine(HandleEvent());
    }

    /// <summary>
    /// Order matters: until the tutorial config is initialized, nothing runs and _initialized stays
    /// false, so Update also does nothing. Init runs once, the seen state is read from the profile,
    /// and only unseen sequences with the UI ready subscribe to events.
    /// </summary>
    private void OnEnable()
    {
        if (M.CFG.uiTutorialConfig != null && !M.CFG.uiTutorialConfig.Initialized)
        {
            return;
        }

        if (!_initialized)
        {
            Init();
        }

        _seen = M.PP.GetSeenUITutorials().Contains(GetSequeneID());

        if (!M.UI.Initialized || _seen)
        {
            return;
        }

        // An index past the end leaves currentEvent as it was.
        if (_currentEventIndex < tutorialEvents.Length)
        {
            currentEvent = tutorialEvents[_currentEventIndex];
        }
        initialContent = M.MM.GetContentType;

        SubscribeToEvents();

        // None-trigger sequences check their conditions at once, without triggerDelay.
        if (triggerEvent == EventType.None && CheckConditions(triggerConditions))
        {
            PlayCurrentEvent();
        }
    }

    private void OnDisable()
    {
        UnsubscribeFromEvents();

        if (M.IN.UITutorialSequences.Contains(this))
        {
            M.IN.UITutorialSequences.Remove(this);
        }
    }

    private void OnMLTransitionAnimationEnded()
    {
        StartCoroutine(HandleEvent());
    }

    private void OnCollectiblePurchased(Collectible collectible, bool allCollectiblesPurchased)
    {
        StartCoroutine(HandleEvent());
    }

    /// <summary>
    /// Called from outside. It only closes steps that have no close button and no close callback,
    /// and only after _lifeTime; a click at _timer 0.5 is ignored.
    /// </summary>
    public void OnMouseClick()
    {
        if (currentEvent == null)
        {
            return;
        }

        if (currentEvent.closeButton == null &&  currentEvent.closeClickCallback == null && _timer > _lifeTime)
        {
            CloseCurrentEvent();
        }
    }

    private void OnMenuShown(Menu menu, MainManager.ContentType contentType)
    {
        StartCoroutine(HandleEvent());
    }
    private void OnMenuBackgroundShown(MenuBackground menuBackground, MainManager.ContentType contentType, MainManager.ContentType sourceContent)
    {
        StartCoroutine(HandleEvent());
    }
    private void OnMenuTransitionEnded()
    {
        StartCoroutine(HandleEvent());
    }

    /// <summary>
    /// Several triggers can start overlapping coroutines; PlayCurrentEvent closes an open step
    /// before replaying it, so the bubbles and listeners do not pile up.
    /// </summary>
    private IEnumerator HandleEvent()
    {
        yield return new WaitForSeconds(triggerDelay);

        if (CheckConditions(triggerConditions))
        {
            PlayCurrentEvent();
        }
    }

    /// <summary>
    /// An empty array returns false, so a sequence without conditions never triggers by event.
    /// Otherwise every condition must pass, and the loop stops at the first that fails.
    /// </summary>
    private bool CheckConditions(UITutorialCondition[] conditions)
    {
        if (conditions.Length == 0)
        {
            return false;
        }

        foreach (var c in conditions)
        {
            if (!c.Check())
            {
                return false;
            }
        }

        return true;
    }

    private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string levelID)
    {
        StartCoroutine(HandleEvent());
    }

    /// <summary>
    /// Restarts the _timer used by OnMouseClick and Update, and registers the sequence with M.IN if
    /// it is not already there.
    /// </summary>
    private void PlayCurrentEvent()
    {
        if (currentEvent != null)
        {
            if (currentEvent.open)
            {
                currentEvent.Close(this);
            }

            _open = true;
            currentEvent.Play(this);

            if (!M.IN.UITutorialSequences.Contains(this))
            {
                M.IN.UITutorialSequences.Add(this);
            }

            _timer = 0.0f;
        }
    }
    /// <summary>
    /// Also reached from the close delegate set in Play. With three steps, closing step 2 makes the
    /// index 3; 3 &gt; 3 is false, so Finish runs. Passing true skips any remaining steps.
    /// </summary>
    public void CloseCurrentEvent(bool disableNextEvent = false)
    {
        if (currentEvent != null)
        {
            currentEvent.Close(this);
            _currentEventIndex++;
            M.IN.UITutorialSequences.Remove(this);
        }

        if (!disableNextEvent && tutorialEvents.Length > _currentEventIndex) 
        {
            currentEvent = tutorialEvents[_currentEventIndex];
            PlayCurrentEvent();
        }
        else
        {
            Finish();
        }
    }

    /// <summary>
    /// Clearing _open stops Update's tracking, and unsubscribing stops later triggers; the finished
    /// event passes this sequence's ID on to any listeners.
    /// </summary>
    private void Finish()
    {
        _open = false;
        _seen = true;
        currentEvent = null;
        UnsubscribeFromEvents();
        M.PP.SetSeenUITutorial(GetSequeneID());
        M.EM.OnUITutorialSequenceFinished(GetSequeneID());
    }

    /// <summary>
    /// Applies per-sequence overrides from the tutorial config. The ID is looked up before any
    /// override; with no custom ID, later calls build it from the overridden conditions.
    /// </summary>
    private void Init()
    {
        _initialized = true;
        UITutorialConfig.SequenceParams seqParams = null;
        if (M.CFG.uiTutorialConfig != null)
        {
            seqParams = M.CFG.uiTutorialConfig.GetSequenceParams(GetSequeneID());
        }

        if (seqParams != null)
        {
            if (seqParams.OverrideTriggerEvent)
            {
                triggerEvent = seqParams.triggerEvent;
                
            }

            if (seqParams.OverrideTriggerConditions)
            {
                triggerConditions = seqParams.triggerConditions;
            }

            if (seqParams.OverrideTutorialEvents)
            {
                tutorialEvents = seqParams.tutorialEvents;
            }
        }
    }

    private void Update()
    {
        if (!_initialized)
        {
            return;
        }

        if (_open)
        {
            _timer += Time.deltaTime;
            // Re-shows the blocker when something hid it or the target moved, and moves the arrow
            // after the pointed object.
            if (!M.UI.buttonBlocker.gameObject.activeSelf || currentEvent.PointedObjectMoved())
            { 
                if (currentEvent.closeClickCallback != null)
                {
                    M.UI.buttonBlocker.Show(currentEvent.closeClickCallback);
                }
                else
                {
                    M.UI.buttonBlocker.Show(currentEvent.closeButton);
                }

                if (currentEvent.PointedObjectMoved())
                {
                    currentEvent.RefreshArrowPosition();
                }
            }
            // A content change ends the whole sequence without playing the remaining steps.
            if (M.MM.GetContentType != initialContent)
            {
                CloseCurrentEvent(true);
            }
        }
        else if (!_seen)
        {
            // Polling for the CloseButtonEnabled trigger: a step's close button that has become
            // active starts the delayed check.
            bool anyActive = false;
            for (int i = 0; i < tutorialEvents.Length; i++)
            {
                var ev = tutorialEvents[i];
                if (ev.closeButton != null && ev.closeButton.gameObject.activeSelf)
                {
                    anyActive = true;
                    break;
                }
            }
            if (anyActive && triggerEvent == EventType.CloseButtonEnabled && CheckConditions(triggerConditions))
            {
                StartCoroutine(HandleEvent());
                // Set only in memory to stop polling; the profile is updated only when Finish
                // runs.
                _seen = true;
            }
        }
    }

    private string GetSequeneID()
    {
        if (_customID != null && _customID != "")
        {
            return _customID;
        }

        // For example, name "Intro" with one LevelComplete condition, argument "1-1" and value
        // true gives "IntroLevelComplete1-1True".
        string triggerConditionString = name;
        foreach (var tc in triggerConditions)
        {
            triggerConditionString += tc.conditionType.ToString() + tc.argument + tc.value.ToString();
        }
        return triggerConditionString;
    }
}
