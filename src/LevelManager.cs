/*
 * Drives one level's life cycle. InitCoroutine resets and rebuilds the scene lookups (togglables,
 * items, actors, targets, makers), then StartNextTimeline walks the stages Intro, Gameplay, Outro
 * and Summary in enum order, playing each through a Timeline component added to this object.
 * currentTimelineType holds the stage that the next StartNextTimeline call will handle, and
 * StartCurrentTimeline advances it as soon as a stage starts. Stages whose sheets are missing or
 * empty are passed over, and the outro plays only when the score reaches the first star threshold.
 * The sequence ends in a summary or failure popup, then the level-finished event, and SoftRestart
 * reuses the same path with a target stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    #region Enums

    /// <summary>
    /// Order matters: StartCurrentTimeline advances stages with ++ and StartNextTimeline compares
    /// their integer values, so any new stage must sit in play order.
    /// </summary>
    public enum TimelineType
    {
        None,
        Intro,
        Gameplay,
        Outro,
        Summary
    }

    #endregion

    #region Delegates Events

    #endregion

    #region Public Members

    public List<ItemMaker> itemMakers = new List<ItemMaker>();
    public List<ItemCooker> itemCookers = new List<ItemCooker>();

    public Dictionary<string, GameObject> actorPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Four fixed slots; Clear empties them in place rather than resizing, and GetOperativeByRole
    /// skips empty slots.
    /// </summary>
    public Operative[] operatives = new Operative[4];

    public Transform customersParent;

    /// <summary>
    /// Keyed by GameObject name and rebuilt by Clear, which keeps the first object seen for each
    /// name.
    /// </summary>
    public Dictionary<string, Togglable> togglableObjects;
    public Dictionary<string, GameObject> spawnedActors = new Dictionary<string, GameObject>();
    public List<Togglable> usedTogglables = new List<Togglable>();

    public List<PathTarget> pathTargets;
    public ProgressPoint[] progressPoints;

    public Stageable[] stageables;

    public CustomerTarget globalSpawn;
    public CustomerTarget globalDespawn;

    public bool themeChanged = false;

    public Timeline currentTimeline;

    public Dictionary<string, Item> availableItems = new Dictionary<string, Item>();
    public List<string> newItems = new List<string>();

    public LevelSheet.LevelSheetData levelData;

    public const int INVENTORY_DEFAULT_SIZE = 4;
    public const int INVENTORY_MAX_SIZE = 6;

    /// <summary>
    /// The stage the next StartNextTimeline call will handle, not the one playing now;
    /// StartCurrentTimeline increments it when a stage starts.
    /// </summary>
    public TimelineType currentTimelineType;
    /// <summary>
    /// None means play from the current stage; any other value makes StartCurrentTimeline skip
    /// stages until this one is reached.
    /// </summary>
    public TimelineType targetTimelineType;

    #endregion

    #region Private Members

    private TimelineSheet _gameplaySheet;
    private TimelineSheet _introSheet;
    private TimelineSheet _outroSheet;

    private ChanceSheet _orderSheet;
    private ChanceSheet _customersSheet;
    private OrderTargetsSheet _orderTargetSheet;
    private LevelModifiersSheet _levelModifierSheet;

    public OrderTarget[] orderTargetsOnScene;

    private Dictionary<string, Item> _allItems = new Dictionary<string, Item>();

    private Dictionary<string, Mechanics> _allMechanics = new Dictionary<string, Mechanics>();

    private Dictionary<string, Actor> _allActors = new Dictionary<string, Actor>();

    /// <summary>
    /// Stages after this one are not run, because StartNextTimeline jumps to None once
    /// currentTimelineType is greater than it.
    /// </summary>
    public TimelineType timelineTypeToFinishAfter = TimelineType.Summary;

    private ItemCatalogue itemCatalogue;

    private CheckoutRegister _checkoutRegister;
    /// <summary>
    /// Looked up lazily and cached; Clear drops the cache so the next read finds the register in
    /// the newly loaded scene.
    /// </summary>
    public CheckoutRegister CheckoutRegister
    {
        get
        {
            if (_checkoutRegister == null)
                _checkoutRegister = FindObjectOfType<CheckoutRegister>();
            return _checkoutRegister;
        }
    }

    private bool _showTutorial = false;
    private bool _showTutorialAnswered = false;
    /// <summary>
    /// Returns whether the tutorial question has been answered and puts the answer in the out
    /// parameter; Clear resets both to false.
    /// </summary>
    public bool GetCurrentShowTutorial(out bool showTutorial)
    {
        showTutorial = _showTutorial;
        return _showTutorialAnswered;
    }
    public void SetCurrentShowTutorial(bool showTutorial)
    {
        _showTutorial = showTutorial;
        _showTutorialAnswered = true;
    }

    public bool gameplayStarted;

    #endregion

    #region Properties

    public string LevelID { get { return _levelId; } }
    private string _levelId;

    private string _levelNumber;
    public bool storyBubble;

    private bool LevelComplete
    {
        get
        {
            // For example, a score of 120 against a threshold of 100 counts as complete, and equal
            // values count as well.
            return M.GM.score >= M.GM.star1Treshold;
        }
    }

    public Dictionary<string, float> LevelModifiers
    {
        get
        {
            // Null when no modifier sheet has been loaded.
            if (_levelModifierSheet != null)
                return _levelModifierSheet.levelModifiers;

            return null;
        }
    }

    #endregion

    #region Util Functions
    public ItemMaker[] GetItemMakersForItem(Item producedItem)
    {
        // The catalogue is built only near the end of InitCoroutine, so these lookups throw before
        // that.
        ThrowExceptionIfCatalogueNonInitialized();

        return itemCatalogue[producedItem];
    }

    public ItemCooker[] GetItemCookersForItem(Item producedItem)
    {
        ThrowExceptionIfCatalogueNonInitialized();

        // The extra index argument selects the catalogue's cooker lookup instead of the maker one.
        return itemCatalogue[producedItem, 0];
    }

    private void ThrowExceptionIfCatalogueNonInitialized()
    {
        if (itemCatalogue == null)
            throw new System.NullReferenceException("Item Catalogue has not been initialized");
    }
    #endregion

    #region Main Methods

    /// <summary>
    /// Registers an actor under its name. An entry whose object was destroyed is filled with this
    /// actor, and a different actor under the same name is only logged, not stored.
    /// </summary>
    public void ActorNamesValidate(Actor actor)
    {
        if (_allActors.ContainsKey(actor.name))
        {
            if (_allActors[actor.name] == null)
                _allActors[actor.name] = actor;

            if (_allActors[actor.name] != actor)
                M.DM.LogTimelineWarning("Duplicated Actor names on the scene", actor.name);
        }
        else
        {
            _allActors.Add(actor.name, actor);
        }
    }

    public void ClearAllActorsDictionary()
    {
        _allActors.Clear();
    }

    public void UpdateData(string levelId, string lsIntro, string lsOutro, string lsGameplay, string lsOrders, string lsCustomers, Dictionary<string, GameObject> actors)
    {
        // Expects at least one underscore: for the id "a_b", _levelNumber becomes "b", and an id
        // with no underscore throws.
        _levelNumber = levelId.Split('_')[1];
        _levelId = levelId;
        actorPrefabs = actors;
    }

    public void UpdateData(Dictionary<string, GameObject> actors)
    {
        _levelNumber = M.MM.LevelNo.ToString();
        _levelId = M.MM.LevelID;

        _gameplaySheet = M.MM.GameplaySheet;
        _introSheet = M.MM.IntroSheet;
        _outroSheet = M.MM.OutroSheet;

        _orderSheet = M.MM.OrderSheet;
        _customersSheet = M.MM.CustomerSheet;
        _orderTargetSheet = M.MM.OrderTargetsSheet;
        _levelModifierSheet = M.MM.LevelModifiersSheet;

        actorPrefabs = actors;

        // Takes the first stage with a valid sheet among Intro, Gameplay and Outro. Each failed
        // try logs a warning and sets the type to None, which stays the result if all three fail.
        if (TrySetCurrentTimelineType(TimelineType.Intro))
            return;
        if (TrySetCurrentTimelineType(TimelineType.Gameplay))
            return;

        TrySetCurrentTimelineType(TimelineType.Outro);
    }

    private bool TrySetCurrentTimelineType(TimelineType timelineType)
    {
        TimelineSheet sheet = GetTimelineSheet(timelineType);
        if (IsSheetValid(sheet))
        {
            currentTimelineType = timelineType;
            return true;
        }
        else
        {
            Debug.LogWarning("Could not read Sheet: " + timelineType + " for level: " + _levelId);
            currentTimelineType = TimelineType.None;
            return false;
        }
    }

    private TimelineSheet GetTimelineSheet(TimelineType timelineType)
    {
        switch (timelineType)
        {
            case TimelineType.Intro:
                return _introSheet;
            case TimelineType.Gameplay:
                return _gameplaySheet;
            case TimelineType.Outro:
                return _outroSheet;
            default:
                return null;
        }
    }

    public void Init(LevelSheet.LevelSheetData levelSheetData)
    {
        themeChanged = false;
        StartCoroutine(InitCoroutine(levelSheetData));
    }

    IEnumerator StartCurrentTimeline(string levelType, float delay = 0)
    {
        // Even with a delay of zero, yielding here defers the rest of the method past the current
        // frame.
        yield return new WaitForSeconds(delay);
        bool hasIntro = currentTimelineType == TimelineType.Intro;
        bool hasOutro = currentTimelineType == TimelineType.Outro;
        // The cutscene UI opens only for the intro and outro stages, and the level type code picks
        // which menu call handles it.
        if (hasIntro || hasOutro) {
            switch (levelType)
            {
                case "CS":
                    M.UI.gamePlayMenu.StartGameCutscene();
                    break;
                case "ML":
                    M.UI.gamePlayMenu.StartMysteryLocation();
                    break;
                case "HnS":
                    // The first argument is true for an intro, or for an outro when gameplay was
                    // interrupted.
                    M.UI.gamePlayMenu.StartLevelCutscene(hasIntro || (hasOutro && M.GM.Interrupted), true, hasIntro);
                    break;
                default:
                    M.UI.gamePlayMenu.StartLevelCutscene(hasIntro || (hasOutro && M.GM.Interrupted), true, true);
                    break;
            }
        }
        
        // Each stage gets a fresh Timeline component on this object, which DestroyCurrentTimeline
        // or Clear removes later.
        Timeline timelineComponent = gameObject.AddComponent<Timeline>();
        currentTimeline = timelineComponent;
        timelineComponent.type = currentTimelineType;
        TimelineSheet currentSheet = GetTimelineSheet(currentTimelineType);
        timelineComponent.Init(currentSheet);

        if (currentTimelineType == targetTimelineType || targetTimelineType == TimelineType.None)
        {
            // Input is enabled only for the gameplay sheet and only while the game is not paused.
            M.IN.controlAllowed = currentSheet == _gameplaySheet && !M.MM.IsPaused;
            // Advanced before Play, so currentTimelineType already names the next stage; the
            // started event therefore passes the value minus one, which is the stage just started.
            ++currentTimelineType;
            timelineComponent.Play();
            targetTimelineType = TimelineType.None;
            M.EM.OnTimelineStarted(currentTimelineType - 1, currentTimeline);
        }
        else
        {
            // A target stage is set but not reached yet, so the type advances and this timeline is
            // skipped with the next one requested. SoftRestart thereby runs through the earlier
            // stages until currentTimelineType equals the target.
            ++ currentTimelineType;
            SkipCurrentTimeline(true, true);
        }
    }

    void SkipTimeline(TimelineSheet sheet)
    {
        Timeline timelineComponent = gameObject.AddComponent<Timeline>();
        currentTimeline = timelineComponent;
        timelineComponent.type = currentTimelineType;
        timelineComponent.Init(sheet);
        timelineComponent.SkipToBreak(false, false);
    }

    public void SkipCurrentTimeline(bool startNextTimeline, bool ignoreBreaks = false)
    {
        Timeline timeline = currentTimeline;
        M.PP.GetLevelData(M.LM.LevelID);
        // With no timeline present, the next stage starts at once and is flagged as following a
        // skip.
        if (timeline != null)
        {
            M.EM.OnTimelineSkipped(timeline.type, timeline, timeline.CurrentStepNumber);
            timeline.SkipToBreak(startNextTimeline, ignoreBreaks);
        }
        else
        {
            StartNextTimeline(true);
        }
    }

    public void StartNextTimeline(bool afterSkip = false)
    {
        // Bubbles, popups and the per-stage managers are reset, and the previous Timeline is
        // removed, before the next stage begins.
        M.UI.bubbleCanvas.HideAllBubbles();
        M.UI.clickToContinuePopup.Close(true);
        M.UI.clickToContinueTutorialPopup.Close(true);
        M.OM.Init();
        M.HM.Clear();
        DestroyCurrentTimeline();
        M.UI.gamePlayMenu.ingameBriefing.Hide();

        string levelType = M.MM.LevelSheet.rows[_levelId].type;

        // With the default Summary limit nothing is cut off; a lower limit such as Gameplay turns
        // Outro into None here, so the level finishes straight after gameplay.
        if ((int)currentTimelineType > (int)timelineTypeToFinishAfter)
        {
            currentTimelineType = TimelineType.None;
            M.UI.UnlockCurtain();
        }

        // Each fallback below moves to a later stage and calls this method again, so the recursion
        // reaches None within at most four further calls.
        switch (currentTimelineType)
        {
            case TimelineType.None:
                M.EM.OnLevelFinished(LevelID);

                if (levelType == "CS")
                    M.MM.PlayContentAfterCutscene();
                else
                    M.MM.PlayContentAfterLevel();
                break;

            case TimelineType.Intro:
                M.GM.seenSummary = false;
                if (IsSheetValid(_introSheet))
                {
                    StartCoroutine(StartCurrentTimeline(levelType));
                }
                else
                {
                    currentTimelineType = TimelineType.Gameplay;
                    Debug.LogWarning("Could not read Intro Sheet for level: " + _levelId);
                    StartNextTimeline();
                }
                break;
            case TimelineType.Gameplay:
                if (IsSheetValid(_gameplaySheet))
                {
                    gameplayStarted = true;

                    M.HM.Init();
                    M.UI.gamePlayMenu.StartGameplay();
                    M.GM.Activate();

                    StartCoroutine(StartCurrentTimeline(levelType));
                }
                else
                {
                    // Without a gameplay sheet the level is still marked complete, with a flag for
                    // whether its type is the ML code, and the flow moves on to the outro.
                    bool isMysteryLocation = M.MM.LevelSheet.rows[_levelId].type == "ML";

                    M.PP.CompleteLevel(_levelId, isMysteryLocation);
                    currentTimelineType = TimelineType.Outro;
                    Debug.LogWarning("Could not read Gameplay Sheet for level: " + _levelId);
                    StartNextTimeline();
                }
                break;
            case TimelineType.Outro:
                // Only levels whose gameplay actually started are finished and completed here, and
                // the skip flag is passed through to FinishGameplay.
                if (gameplayStarted)
                {
                    M.GM.FinishGameplay(_levelId, afterSkip);
                    M.PP.CompleteLevel(_levelId);
                }

                // The outro plays only for a completed level, after the delay the game manager
                // reports for ending gameplay; otherwise the flow goes straight to the summary.
                if (IsSheetValid(_outroSheet) && LevelComplete)
                {
                    float delay = M.GM.GetGameplayEndDelay();
                    StartCoroutine(StartCurrentTimeline(levelType, delay));
                }
                else
                {
                    currentTimelineType = TimelineType.Summary;

                    if (!IsSheetValid(_outroSheet))
                        Debug.LogWarning("Could not read Outro Sheet for level: " + _levelId);

                    StartNextTimeline();
                }
                break;

            case TimelineType.Summary:
                // Set to None before the popups so that a later StartNextTimeline call ends the
                // level; when gameplay never started, that call is made right away.
                currentTimelineType = TimelineType.None;
                M.UI.UnlockCurtain();
                if (gameplayStarted)
                {
                    M.HM.Clear();
                    if (LevelComplete)
                        OnLevelComplete();
                    else
                        OnLevelFailed();
                }
                else
                {
                    StartNextTimeline();
                }

                // Clears any SoftRestart target so that the next run plays from the start.
                targetTimelineType = TimelineType.None;
                break;
        }
    }

    private void OnLevelComplete()
    {
        // Takes the part before the first underscore: for "a_b" the popup gets "a" alongside the
        // stored level number.
        string levelNo = _levelId.Split('_')[0];
        M.UI.summaryPopup.Open(levelNo, _levelNumber);
    }

    private void OnLevelFailed()
    {
        // The first callback replays the level; the second goes to the map menu and only then
        // raises the level-finished event.
        M.UI.confirmationPopup.Open(
        () =>
        {
            M.MM.ReplayContent();
        },
        () =>
        {
            M.MM.PlayContent(MainManager.ContentType.MapMenu);
            M.EM.OnLevelFinished(LevelID);
        },
        M.LANG["ui_level_failed"], M.LANG["ui_try_again"], M.LANG["ui_yes"], M.LANG["ui_no"]);

        M.EM.OnLevelFailed(_levelId);
    }

    void DestroyCurrentTimeline()
    {
        Timeline timeline = GetComponent<Timeline>();
        if (timeline != null)
        {
            // Disabled first because Destroy takes effect only at the end of the frame; only the
            // first Timeline found is removed here.
            timeline.enabled = false;
            Destroy(timeline);
        }
    }

    /// <summary>
    /// Removes added timelines and actors. Resets all the DATA
    /// </summary>
    public void Clear(bool resetTimeline = true)
    {
        // Reactivated before the lookup below because FindObjectsOfType skips inactive objects, so
        // stages hidden last time are found again.
        foreach (Stageable stageable in stageables)
        {
            if (stageable != null)
            {
                stageable.gameObject.SetActive(true);
            }
        }

        stageables = FindObjectsOfType<Stageable>();

        if (togglableObjects == null)
            togglableObjects = new Dictionary<string, Togglable>();

        // Keys are copied to a list because removing from a dictionary while enumerating it
        // throws; destroyed objects compare equal to null and are pruned.
        foreach (string name in new List<string>(togglableObjects.Keys))
        {
            if (togglableObjects[name] == null)
                togglableObjects.Remove(name);
        }

        usedTogglables.Clear();

        // Keeps the first togglable for each name; a different object with the same name is only
        // logged.
        foreach (Togglable it in FindObjectsOfType<Togglable>())
        {
            if (togglableObjects.ContainsKey(it.name))
            {
                if (togglableObjects[it.name] != it)
                    M.DM.LogWarning("TOGGLABLE: two togglables the same name " + it.name);
            }
            else
            {
                togglableObjects.Add(it.name, it);
            }
        }

        foreach (Togglable it in togglableObjects.Values)
        {
            it.Init();
        }

        // Removes every Timeline component, not just the first one as DestroyCurrentTimeline does,
        // and calls Clear on each before destroying it.
        foreach (Timeline timeline in GetComponents<Timeline>())
        {
            timeline.Clear();
            Destroy(timeline);
        }

        gameplayStarted = false;

        foreach (TimelineEvent item in GetComponents<TimelineEvent>())
        {
            Destroy(item);
        }

        foreach (var item in spawnedActors)
        {
            Destroy(item.Value);
        }

        spawnedActors.Clear();

        _allActors.Clear();

        foreach (string name in new List<string>(_allItems.Keys))
        {
            if (_allItems[name] == null)
                _allItems.Remove(name);
        }

        foreach (Item item in FindObjectsOfType<Item>())
        {
            if (_allItems.ContainsKey(item.name))
            {
                if (_allItems[item.name] != item)
                    M.DM.Log("Duplicated item name on scene : " + item.name);
            }
            else
            {
                _allItems.Add(item.name, item);
            }
        }
        // availableItems starts as a copy of all scene items; items the order sheet disables are
        // then deactivated and removed, and its new items are listed.
        availableItems.Clear();
        foreach (string item in _allItems.Keys)
        {
            availableItems[item] = _allItems[item];
        }
        newItems.Clear();
        if (_orderSheet != null)
        {
            foreach (string item in _orderSheet.Disabled)
            {
                if (availableItems.ContainsKey(item))
                {
                    availableItems[item].gameObject.SetActive(false);
                    availableItems.Remove(item);
                }
            }
            foreach (string item in _orderSheet.NewItems)
            {
                newItems.Add(item);
            }
        }

        pathTargets.Clear();

        // Slots are emptied in place, so the array keeps its four entries.
        for (int i = 0; i < operatives.Length; i++)
        {
            operatives[i] = null;
        }

        _showTutorial = false;
        _showTutorialAnswered = false;
        itemMakers.Clear();
        itemCookers.Clear();
        _checkoutRegister = null;

        M.UI.mapBar.GetComponent<LocationPopup>().scoreAnimated = false;
        M.HM.Clear();
        M.GM.Clear();
    }

    public Item GetOrderItem(string groupName)
    {
        // Returns null when the sheet gives an empty name or when the item is not available, for
        // example because Clear removed it as disabled.
        string itemName = _orderSheet.GetRandom(groupName);
        if (itemName == "")
        {
            return null;
        }

        if (availableItems.ContainsKey(itemName))
        {
            return availableItems[itemName];
        }

        return null;
    }

    public string GetCustomerName(string groupName)
    {
        return _customersSheet.GetRandom(groupName);
    }

    public Operative GetMainOperative()
    {
        return GetOperativeByRole(Operative.Role.Main);
    }

    public Operative GetOperativeByRole(Operative.Role role)
    {
        // Returns the first slot with the given role, so slot order decides between matches, and
        // empty slots are skipped.
        for (int i = 0; i < operatives.Length; i++)
        {
            if (operatives[i] != null && operatives[i].role == role)
            {
                return operatives[i];
            }
        }

        return null;
    }

    void HideDisabledItems()
    {
    }
    #endregion

    #region Util Functions


    public void PauseGame(bool unpause = false)
    {
        M.MM.TimeScaleGameplayPause(!unpause);
        // True only when unpausing and either no timeline exists or the current one is the
        // gameplay stage.
        M.IN.controlAllowed = unpause && (M.LM.currentTimeline == null || M.LM.currentTimeline.type == TimelineType.Gameplay);
    }

    public void Restart()
    {
        M.GM.Clear();
        M.MM.PlayActiveLevel();
    }

    public void SoftRestart(TimelineType targetTimeline)
    {
        M.GM.Clear();
        // Starts again from Intro with a target stage; StartCurrentTimeline then skips stages
        // until it reaches the target, reusing the sheets already held because UpdateData is not
        // called.
        currentTimelineType = TimelineType.Intro;
        targetTimelineType = targetTimeline;
        M.GM.Init();
        Init(levelData);
    }

    void ResetTogglables()
    {
        foreach (Togglable it in togglableObjects.Values)
        {
            it.Init();
        }
    }

    bool IsSheetValid(TimelineSheet ts)
    {
        // A sheet counts only if it exists and has at least one data entry.
        return ts != null && ts.data.Count >= 1;
    }

    #endregion

    #region Enumerator
    private IEnumerator InitCoroutine(LevelSheet.LevelSheetData levelSheetData)
    {
        // Clear runs first so that every lookup below is rebuilt from the current scene.
        Clear();
        levelData = levelSheetData;

        M.BM.AddModifiers(LevelModifiers);

        M.GM.Init();
        M.MGM.Init();

        orderTargetsOnScene = FindObjectsOfType<OrderTarget>();
        foreach (OrderTarget orderTarget in orderTargetsOnScene)
        {
            orderTarget.Init();
            // Disabled wins over locked: a disabled target has its parent object deactivated and
            // is never locked.
            if (_orderTargetSheet.Disabled.Contains(orderTarget.name))
            {
                orderTarget.transform.parent.gameObject.SetActive(false);
            }
            else if (_orderTargetSheet.Locked.Contains(orderTarget.name))
            {
                orderTarget.locked = true;
            }
        }

        foreach (Stocker stocker in FindObjectsOfType<Stocker>())
        {
            stocker.Init();
        }

        GameObject customers = GameObject.Find("Customers");

        if (customers != null)
        {
            customersParent = customers.transform;
        }

        PathTarget[] pathTargetsInScene = FindObjectsOfType<PathTarget>();
        pathTargets.AddRange(pathTargetsInScene);

        progressPoints = FindObjectsOfType<ProgressPoint>();
        for (int i = 0; i < progressPoints.Length; i++)
        {
            progressPoints[i].Init();
        }

        M.EM.OnLevelStarted(LevelID);
        // The stage flow starts here, before the spawn points, makers, cookers and catalogue below
        // are assigned; the Timeline component itself is created only after StartCurrentTimeline's
        // first yield.
        M.LM.StartNextTimeline();

        GameObject spawn = GameObject.FindGameObjectWithTag("Spawn");
        GameObject despawn = GameObject.FindGameObjectWithTag("Despawn");

        if (spawn != null)
        {
            globalSpawn = spawn.GetComponent<CustomerTarget>();
        }

        if (despawn != null)
        {
            globalDespawn = despawn.GetComponent<CustomerTarget>();
        }

        ItemMaker[] itemMakersOnScene = FindObjectsOfType<ItemMaker>();
        itemMakers.AddRange(itemMakersOnScene);

        ItemCooker[] itemCookersOnScene = FindObjectsOfType<ItemCooker>();
        itemCookers.AddRange(itemCookersOnScene);

        // Built only at this point, so GetItemMakersForItem and GetItemCookersForItem throw if
        // they are called earlier.
        itemCatalogue = new ItemCatalogue(false);

        _checkoutRegister = FindObjectOfType<CheckoutRegister>();

        yield return null;
    }

    public void ForceTimelineFinish()
    {
        if (currentTimeline != null)
            currentTimeline.ForceFinish();
    }
    #endregion
}
