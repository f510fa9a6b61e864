/*
 * Turns a TimelineSheet into timed game events and plays them in groups called blocks, one frame
 * at a time. Init clones the sheet, and CreateEvent builds one event component per row, deciding
 * from a "..." marker or the row's event name whether the row joins the previous block or opens a
 * new one. LateUpdate then starts the current block's events in order as their delays elapse and
 * advances once all of them have finished. BREAK rows split the timeline into numbered steps that
 * ManageBrakes counts off, and Skip, SkipToBreak and TutorialSkip jump ahead. After the last block
 * ends and no customer is active, the timeline records the cutscene as watched, destroys itself
 * and starts the next timeline.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using System.Linq;
using UnityEngine;

public class Timeline : MonoBehaviour
{
    #region INTERNAL CLASSES
    /// <summary>
    /// A group of events that LateUpdate starts in order; the timeline only moves to the next block
    /// once every event here has finished.
    /// </summary>
    private class Block
    {
        public List<TimelineEvent> events = new List<TimelineEvent>();
        /// <summary>
        /// Holds the sheet row of each event, one entry per entry in events. Several entries can
        /// share a row, because a SPAWN row with several actors adds one event per actor.
        /// </summary>
        public List<int> eventIndices = new List<int>();
        /// <summary>
        /// TrueForAll returns true for an empty list, so an empty block counts as finished at once.
        /// </summary>
        public bool Finished
        {
            get
            {
                return events.TrueForAll((TimelineEvent e) => e.finished);
            }
        }

        /// <summary>
        /// Also true for an empty block, so LateUpdate never waits on an empty block to start.
        /// </summary>
        public bool AllStarted
        {
            get
            {
                return events.TrueForAll((TimelineEvent e) => e.started);
            }
        }
    }

    /// <summary>
    /// CurrentBlock appends an event to the last block in _blocks, and NewBlock opens a new block
    /// first.
    /// </summary>
    private enum BlockType
    {
        CurrentBlock,
        NewBlock
    }
    #endregion

    private Block _backgroundEvents = new Block();
    /// <summary>
    /// Starts as an empty Block that is not in _blocks. CreateBlocks replaces it with the first
    /// real block, but only if the sheet produced any events.
    /// </summary>
    private Block _currentBlock = new Block();
    /// <summary>
    /// Blocks in sheet order. CurrentBlockIndex, Skip and LateUpdate all find a block's place by a
    /// linear search through this list.
    /// </summary>
    private List<Block> _blocks = new List<Block>();
    public List<string> spawnedActors = new List<string>();
    public List<GameObject> spawnedCustomers = new List<GameObject>();
    public List<Togglable> usedTogglables = new List<Togglable>();

    private bool _started;
    private bool _finished;
    /// <summary>
    /// Set one frame after the last block finishes. LateUpdate only finishes the timeline on a
    /// later frame, once this flag is set and no customer is active.
    /// </summary>
    private bool _allEventsFinished;

    private List<string> _currentActors = new List<string>();
    private List<string> _nextActors = new List<string>();

    /// <summary>
    /// Row indices of BREAK rows, added in row order and therefore ascending. ManageBrakes removes
    /// the front entry each time the event index reaches it.
    /// </summary>
    private List<int> _breaks = new List<int>();
    /// <summary>
    /// Starts at 1 and goes up by one for each break that is passed. It is stored with the watched
    /// flag and compared with _lastSkippedStep at the end.
    /// </summary>
    private int _currentStepNumber = 1;
    /// <summary>
    /// While this list holds any customer, LateUpdate keeps the finished last block open instead of
    /// ending the timeline.
    /// </summary>
    private List<Customer> _activeCustomers = new List<Customer>();

    private bool _initialFadeInDone;
    public bool resetTheme;
    public bool sheetThemeChanged;

    /// <summary>
    /// The TUTORIAL event found during block creation; starting it stops the HUD clock in
    /// UpdateTutorialSetup.
    /// </summary>
    private TimelineEvent _tutorialEvent;
    private TimelineEvent _tutorialEndEvent;
    /// <summary>
    /// Row at which the tutorial ends, computed as tutorial row + steps - 1. Both CreateEvent and
    /// CalculateWholeTime write it.
    /// </summary>
    private int _tutorialEndIndex;
    /// <summary>
    /// Row of the last TUTORIAL row seen by CalculateWholeTime. Rows from here up to
    /// _tutorialEndIndex are left out of the whole time.
    /// </summary>
    private int _tutorialIndex;

    public bool Finished
    {
        get
        {
            return _finished;
        }
    }

    public bool AllEventsFinished
    {
        get
        {
            return _allEventsFinished;
        }
    }

    public bool Started
    {
        get
        {
            return _started;
        }
    }

    public int CurrentBlockIndex
    {
        get
        {
            return GetBlockIndex(_currentBlock);
        }
    }

    public int CurrentEventIndex
    {
        get
        {
            return _currentEventIndex;
        }
    }

    public int CurrentStepNumber
    {
        get
        {
            return _currentStepNumber;
        }
    }

    /// <summary>
    /// Duplicates are ignored, so one RemoveActiveCustomer call always takes a customer out.
    /// </summary>
    public void AddActiveCustomer(Customer c)
    {
        if (!_activeCustomers.Contains(c))
        {
            _activeCustomers.Add(c);
        }
    }

    public void RemoveActiveCustomer(Customer c)
    {
        _activeCustomers.Remove(c);
    }

    /// <summary>
    /// Holds the sheet row of the event most recently started or skipped. It is compared against
    /// _breaks and moved forward by TutorialSkip.
    /// </summary>
    private int _currentEventIndex = 0; // default
    private int _sheetSize;
    /// <summary>
    /// CreateEvent edits rows of this clone: it strips the "..." markers, zeroes SPAWN delays and
    /// dequeues args. CalculateWholeTime reads _sheetOriginal instead.
    /// </summary>
    private TimelineSheet _sheetWorkingCopy;
    private TimelineSheet _sheetOriginal;

    /// <summary>
    /// Seconds since the last event in the current block started, or since the block became
    /// current. Event delays are measured against it.
    /// </summary>
    private float blockTimer;

    /// <summary>
    /// Carries over from one row to the next: when it is true, the next row joins the current
    /// block. A trailing "..." sets it, and so do the ORDER, ORDERTABLE, SIMPLE_SERVICE, CRITTER
    /// and ENDLEVEL events.
    /// </summary>
    private bool continueBlock = true;

    /// <summary>
    /// The step number at the time of the most recent skip. At the end, OnTimelineFinished is told
    /// whether the final step was skipped.
    /// </summary>
    private int _lastSkippedStep = 0;

    public LevelManager.TimelineType type;

    private bool _dayEndShowed = false;

    /// <summary>
    /// Set by any Skip call. SetCutsceneAsWatched then stores 1 instead of 2.
    /// </summary>
    private bool _skippedEvents = false;
    private bool existsEndlevel = false;

    /// <summary>
    /// Init appends blocks without clearing _blocks, so Clear empties them before it calls Init
    /// again. continueBlock is reset to true so that the first row joins the block that
    /// GetLastBlock creates, and does not leave an empty block ahead of it.
    /// </summary>
    public void Init(TimelineSheet sheet)
    {
        continueBlock = true;
        _sheetOriginal = sheet;
        // Rows are changed while events are built, so the events are built from this clone and
        // _sheetOriginal is kept for Clear and CalculateWholeTime.
        _sheetWorkingCopy = sheet.Clone();
        _sheetSize = _sheetWorkingCopy.data.Count;
        _currentEventIndex = 0;
        // CreateBlocks moves _currentEventIndex to each row in turn and also fills _breaks and the
        // tutorial fields. The index is set back to 0 afterwards so that playback starts at the
        // first row.
        CreateBlocks();
        _currentEventIndex = 0;
        // Runs after CreateBlocks and overwrites _tutorialEndIndex using the unmodified sheet.
        CalculateWholeTime();
        _dayEndShowed = false;

        _currentStepNumber = 1;
        _lastSkippedStep = 0;
    }

    /// <summary>
    /// Puts the timeline back to its unplayed state. It destroys every event component, restores
    /// the togglables it used, removes the actors and customers it spawned, then rebuilds the
    /// blocks from the original sheet.
    /// </summary>
    public void Clear()
    {
        _started = false;
        _finished = false;
        _currentEventIndex = 0;
        ClearBlock(_currentBlock);

        foreach (Block b in _blocks)
        {
            ClearBlock(b);
        }
        _blocks.Clear();
        ClearUsedTogglables();
        ClearSpawnedActors();
        ClearSpawnedCustomers();
        blockTimer = 0;
        M.LM.storyBubble = false;
        M.UI.bubbleCanvas.RemoveAllBubbles();
        M.UI.storyTextPopup.Close();

        _breaks.Clear();
        // Init rebuilds the blocks and _breaks (which was just emptied), and resets the step
        // counters.
        Init(_sheetOriginal);
    }

    /// <summary>
    /// Calling Play on a finished timeline first asks the level manager for the next timeline, then
    /// marks this one started anyway. For gameplay timelines the HUD clock is initialised.
    /// </summary>
    public void Play()
    {
        if (_finished)
        {
            M.LM.StartNextTimeline(false);
        }

        _started = true;

        if (type == LevelManager.TimelineType.Gameplay)
        {
            Clock clock = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>().Clock;

            if (clock != null)
            {
                clock.Init();
            }
        }
    }

    /// <summary>
    /// Only clears _started, so LateUpdate stops advancing. blockTimer keeps its value and resumes
    /// from it on the next Play.
    /// </summary>
    public void Pause()
    {
        _started = false;
    }

    /// <summary>
    /// When the current block is unfinished, it skips that block's skipable events. When the block
    /// is finished and is the last one, it ends the timeline. Either way it then steps to the next
    /// block, or stays on the same block if there is none.
    /// </summary>
    public void Skip()
    {
        if (!_currentBlock.Finished)
        {
            SkipCurrentBlock();
        }
        else if (GetBlockIndex(_currentBlock) == _blocks.Count - 1)
        {
            _finished = true;
        }

        // GetOffsetBlock returns _currentBlock when there is no next block, so on the last block
        // this line does not change anything.
        _currentBlock = GetOffsetBlock(_currentBlock, 1);

        M.LM.storyBubble = false;
        M.UI.bubbleCanvas.RemoveAllBubbles();
        _skippedEvents = true;
    }

    /// <summary>
    /// Runs once per frame and drives playback. It first starts the current block's events, then
    /// waits until they finish, then moves to the next block. After the last block it waits one
    /// more frame, and then waits for active customers, before it closes the timeline.
    /// </summary>
    private void LateUpdate()
    {
        if (!_started || _finished)
        {
            return;
        }
       
        // Accumulated before the checks below, so an event whose delay is 0 can start on the frame
        // its block becomes current.
        blockTimer += Time.deltaTime;
        bool started = _currentBlock.AllStarted;
        bool finished = _currentBlock.Finished;
        // While any event in the block has not started, the frame only tries to start events. The
        // block cannot advance on the same frame.
        if (!started)
        {
            // can't start next block till all events have started
            if (!PlayCurrentBlock())
            {
                InitialActions();
            }
            return;
        }
        else if (!finished)
        {
            InitialActions();
        }

        // On every block but the last, a finished block simply hands over to the next one and the
        // delay timer restarts from 0.
        if (GetBlockIndex(_currentBlock) < _blocks.Count - 1)
        {
            if (finished)
            {
                _currentBlock = GetOffsetBlock(_currentBlock, 1);
                blockTimer = 0;
            }
        }
        else if (finished && !AllEventsFinished)
        {
            // The first frame on which the last block is seen as finished only sets this flag.
            // Ending the timeline happens on a later frame.
            _allEventsFinished = true;
        }
        else if (finished && AllEventsFinished && _activeCustomers.Count == 0)
        {
            // Done before _finished is set and before the component is destroyed, so that the
            // watched state is saved with the final step number.
            SetCutsceneAsWatched(_skippedEvents);
            _finished = true;

            DestroyEvents();

            // Unity defers Destroy until the end of the frame, so the event and next-timeline
            // calls below still run on this component.
            Destroy(this);
            M.EM.OnTimelineFinished(type, this, _lastSkippedStep == CurrentStepNumber);
            M.LM.StartNextTimeline(false);
        }
        else if (_activeCustomers.Count > 0 && C.IF_DEBUG_MODE)
        {
            M.DM.Log("Customer still active");
        }
    }

    /// <summary>
    /// Stores 1 for a skipped cutscene and 2 for a fully watched one. Because a value is only
    /// written when the stored value is lower, a watched cutscene never drops back to skipped. Only
    /// a full watch raises the first-time event.
    /// </summary>
    private void SetCutsceneAsWatched(bool skipped)
    {
        int watched = skipped ? 1 : 2;

        PlayerProfile.LevelData data = M.PP.GetLevelData(M.LM.LevelID);
        string levelType = M.MM.LevelSheet.rows[M.LM.LevelID].type;
        // For intro and outro timelines it compares against the level's saved data. The levels
        // "0_1" and "0_2" are checked against flags on the selected slot instead, whatever the
        // timeline type.
        if ((data != null && type == LevelManager.TimelineType.Intro && data.introWatched < watched) ||
            (data != null && type == LevelManager.TimelineType.Outro && data.outroWatched < watched) ||
            (M.LM.LevelID == "0_1" && M.PP.GetSelectedSlot().introIsWatched < watched) ||
            (M.LM.LevelID == "0_2" && M.PP.GetSelectedSlot().outroIsWatched < watched))
        {
            if (!skipped)
            {
                M.EM.OnCutsceneWatchedFirstTime(M.LM.LevelID, type, levelType);
            }
            M.PP.SetCutsceneAsWatched(M.LM.LevelID, type, watched, _currentStepNumber);
        }
    }

    /// <summary>
    /// Destroys the event components in every block, iterating each list from the end. The lists
    /// themselves are left as they are.
    /// </summary>
    public void DestroyEvents()
    {
        foreach (Block b in _blocks)
        {
            for (int i = b.events.Count - 1; i >= 0; i--)
            {
                Destroy(b.events[i]);
            }
        }
    }

    /// <summary>
    /// Builds one event per row and files each event, together with its row index, into a block.
    /// Rows that produce no event, such as BREAK, belong to no block.
    /// </summary>
    private void CreateBlocks()
    {
        for (int i = 0; i < _sheetWorkingCopy.data.Count; i++)
        {
            // Keeps _currentEventIndex pointing at the row being built while CreateEvent runs.
            _currentEventIndex = i;
            BlockType blockType;
            TimelineEvent te = CreateEventAtIndex(i, out blockType);
            if (te != null)
            {
                AddEventToBlock(te, blockType);
                AddEventIndexToBlock(i);
            }
        }

        // With no events, _currentBlock stays as the empty placeholder. LateUpdate then treats it
        // as the finished last block and ends the timeline within two frames.
        if (_blocks.Count > 0)
        {
            _currentBlock = _blocks[0];
        }
    }

    /// <summary>
    /// AddEventIndexToBlock must follow each call, so that eventIndices stays one-to-one with
    /// events in the same block.
    /// </summary>
    private void AddEventToBlock(TimelineEvent te, BlockType blockType)
    {
        if (blockType == BlockType.NewBlock)
        {
            AddNewBlock();
        }
        GetLastBlock().events.Add(te);
    }

    private void AddEventIndexToBlock(int index)
    {
        GetLastBlock().eventIndices.Add(index);
    }

    /// <summary>
    /// Falls back to _currentBlock rather than sourceBlock when the target is out of range. For
    /// example, offset 1 from the last of 3 blocks gives index 3, so the current block is returned.
    /// </summary>
    private Block GetOffsetBlock(Block sourceBlock, int offset)
    {
        int blockIndex = GetBlockIndex(sourceBlock) + offset;
        if (blockIndex >= 0 && blockIndex < _blocks.Count)
        {
            return _blocks[blockIndex];
        }

        return _currentBlock;
    }

    /// <summary>
    /// Creates the first block on demand, which is how a CurrentBlock event on row 0 gets a block
    /// to join.
    /// </summary>
    private Block GetLastBlock()
    {
        if (_blocks.Count == 0)
        {
            AddNewBlock();
        }
        return _blocks[_blocks.Count - 1];
    }

    /// <summary>
    /// Returns the first block that lists the row, or null for a row that has no event, such as a
    /// BREAK row.
    /// </summary>
    private Block GetBlockByEventIndex(int index)
    {
        foreach(Block b in _blocks)
        {
            if(b.eventIndices.Contains(index))
            {
                return b;
            }
        }
        return null;
    }

    private void AddNewBlock()
    {
        Block b = new Block();
        _blocks.Add(b);
    }

    /// <summary>
    /// A block that is not in the list gives 0, the same as the first block, and it makes
    /// GetOffsetBlock step from block 0.
    /// </summary>
    private int GetBlockIndex(Block block)
    {
        for (int i = 0; i < _blocks.Count; i++)
        {
            if (_blocks[i] == block)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns null for a row index past the end of the working copy; otherwise the row goes to
    /// CreateEvent.
    /// </summary>
    private TimelineEvent CreateEventAtIndex(int index, out BlockType blockType)
    {
        blockType = BlockType.CurrentBlock;
        if (index >= _sheetWorkingCopy.data.Count)
        {
            return null;
        }
        TimelineSheet.Row row = _sheetWorkingCopy.data[index];
        return CreateEvent(row, out blockType, index);
    }

    /// <summary>
    /// Destroys the block's event components and empties events, but leaves eventIndices as they
    /// are.
    /// </summary>
    private void ClearBlock(Block block)
    {
        foreach (TimelineEvent x in block.events)
        {
            Destroy(x);
        }
        block.events.Clear();
    }

    /// <summary>
    /// For each name this timeline spawned that is still in the level manager's actor dictionary,
    /// it releases an operative slot, destroys the object unless it is a togglable, and removes the
    /// dictionary entry.
    /// </summary>
    private void ClearSpawnedActors()
    {
        foreach (string actor in spawnedActors)
        {
            GameObject a = null;
            if (M.LM.spawnedActors.ContainsKey(actor))
            {
                a = M.LM.spawnedActors[actor];

                if (a != null)
                {
                    if (a.GetComponent<Operative>() != null)
                    {
                        // Clears the last non-null entry in the operatives array, not the entry
                        // that belongs to this actor.
                        M.LM.operatives[System.Array.FindLastIndex(M.LM.operatives, o => o != null)] = null;
                    }


                    if (a.GetComponent<Togglable>() == null)
                    {
                        // Destroy only takes effect at the end of the frame, so renaming the
                        // object first stops lookups by the old name, such as GameObject.Find,
                        // from matching it in the meantime.
                        a.name += "_BeingDestroyed"; 
                        Destroy(a);
                    }
                }

                M.LM.spawnedActors.Remove(actor);
            }
        }
        spawnedActors.Clear();
        M.LM.ClearAllActorsDictionary();
    }

    private void ClearSpawnedCustomers()
    {
        foreach (GameObject actor in spawnedCustomers)
        {
            Destroy(actor);
        }
        spawnedCustomers.Clear();
    }

    /// <summary>
    /// Calls Init on each togglable that events switched during play, then forgets them.
    /// </summary>
    private void ClearUsedTogglables()
    {
        foreach (Togglable t in usedTogglables)
        {
            t.Init();
        }   
        usedTogglables.Clear();
    }

    // Returns true if started any events
    private bool PlayCurrentBlock()
    {
        // Starts unstarted events in list order as long as blockTimer has reached each one's
        // delay, and stops at the first event that is not yet due. The timer restarts at every
        // start, so each delay counts from the previous start. For example, delays 0, 2, 1 start
        // at 0 s, 2 s and 3 s.
        bool anyStarted = false;
        foreach (TimelineEvent te in _currentBlock.events)
        {
            if (te.started)
            {
                continue;
            }
            // Started events are passed over by the continue above, so a later event never starts
            // before an earlier one.
            if (blockTimer >= te.delay)
            {
                _currentEventIndex = te.sourceRow;
                // Resetting here means the next event in this loop sees 0, so it only starts on
                // the same frame if its delay is 0.
                blockTimer = 0f;
                te.Play();
                ManageBrakes();
                anyStarted = true;
                UpdateTutorialSetup(te);
            }
            else
            {
                return anyStarted;
            }
        }
        return anyStarted;
    }

    /// <summary>
    /// Calls Skip on every skipable event in the block, whether or not it has started. Unskipable
    /// events are left to finish on their own.
    /// </summary>
    private void SkipCurrentBlock()
    {
        foreach (TimelineEvent te in _currentBlock.events)
        {
            if (te.Skipable)
            {
                _lastSkippedStep = _currentStepNumber;
                // Sets the index to two rows past the skipped event's row. For example, an event
                // on row 5 gives 7, so a break on row 6 or 7 is counted as passed.
                _currentEventIndex = te.sourceRow + 2;
                te.Skip();
                ManageBrakes();
            }
        }
    }

    #region BREAKS
    /// <summary>
    /// Counts at most one break per call. With breaks [4, 9] and index 12, one call raises the step
    /// number by one and leaves [9]. The next start or skip removes 9 as well.
    /// </summary>
    private void ManageBrakes()
    {
        if (_breaks.Count < 1)
        {
            return;
        }

        // Uses >=, so reaching the BREAK row itself is enough to pass the break.
        if (_currentEventIndex >= _breaks[0])
        {
            _currentStepNumber++;
            _breaks.RemoveAt(0);
        }
    }

    /// <summary>
    /// Calls Skip repeatedly until the event index moves past the first break, or until the end of
    /// the sheet if there are no breaks. The loop also stops when the timeline finishes or a Skip
    /// makes no progress.
    /// </summary>
    public void SkipToBreak(bool startNextTimeline = false, bool ignoreBrakes = false)
    {
        // Read once before the loop. Skip can remove this break from _breaks through ManageBrakes,
        // but the loop keeps comparing against this saved value.
        int currentBreak = _breaks.Count > 0 ? _breaks[0] : _sheetSize;
        // Stops once Skip neither moves the event index or the block forward nor sets the finished
        // flag. With ignoreBrakes set, it otherwise runs until the timeline finishes.
        while (!_finished && (ignoreBrakes ||  _currentEventIndex <= currentBreak))
        {
            int indexBeforeSkip = _currentEventIndex;
            Block blockBeforeSkip = _currentBlock;
            Skip();
            if (!_finished && _currentEventIndex == indexBeforeSkip && _currentBlock == blockBeforeSkip)
            {
                break;
            }
        }

        // A timeline that finished during the skips destroys itself here, and starts the next
        // timeline only when asked to. LateUpdate would have done the same on a later frame.
        if (_finished)
        {
            if(startNextTimeline)
            {
                M.LM.StartNextTimeline(true);
            }
            Destroy(this);
            return;
        }
    }
    #endregion

    #region CREATE EVENTS
    /// <summary>
    /// Builds the event component for one row and decides whether it goes into the current block or
    /// a new one. The block type comes from continueBlock as the previous row left it. A trailing
    /// "..." makes the next row continue this block, and a leading "..." pulls this row into the
    /// previous block.
    /// </summary>
    private TimelineEvent CreateEvent(TimelineSheet.Row row, out BlockType eventType, int index)
    {
        // Saved before the trailing marker changes continueBlock. ACT uses it to tell whether this
        // row joined the running block.
        bool prevContinueBlock = continueBlock;
        eventType = continueBlock ? BlockType.CurrentBlock : BlockType.NewBlock;
        // Strips the marker from the working-copy row, so the switch sees the bare event name. For
        // example, "ACT..." is handled as "ACT", and the next row joins this block.
        if (row.ev.EndsWith("..."))
        {
            continueBlock = true;
            row.ev = row.ev.Remove(row.ev.Length - 3);
        }
        else
        {
            continueBlock = false;
        }

        // A leading "..." overrides the choice made from continueBlock. "...ACT" therefore joins
        // the current block even after a row with no trailing marker.
        if (row.ev.StartsWith("..."))
        {
            eventType = BlockType.CurrentBlock;
            row.ev = row.ev.Remove(0, 3);
        }

        TimelineEvent te = null;
        // Several cases set continueBlock to true after the marker handling above. For those
        // events, the next row always shares their block.
        switch (row.ev)
        {
            #region SPAWN
            case "SPAWN":
                {
                    string place = "";
                    // One SPAWN component is added per actor. All but the last are put in the block
                    // here with the row delay on the first only, and the last one is returned. When
                    // there are fewer places than actors, the previous
                    // place is reused; the first actor with no place at all gets an empty place.
                    for (int i = 0; i < row.actors.Length; i++)
                    {
                        TimelineEventSPAWN spawn = gameObject.AddComponent<TimelineEventSPAWN>();
                        if (i < row.places.Length)
                        {
                            place = row.places[i];
                        }
                        Vector3 loc = Vector3.zero;
                        // A place that parses as a location is passed as a position. Any other
                        // place is looked up as a scene object that carries a PathTarget. When
                        // neither works, the error is logged and the spawn is not initialised.
                        if (!TimelineSheet.TryParseLocation(place, out loc))
                        {
                            GameObject target = GameObject.Find(place);
                            PathTarget pt = null;
                            if (target != null)
                            {
                                pt = target.GetComponent<PathTarget>();
                            }

                            if (pt != null)
                            {
                                spawn.Init(row.actors[i], pt);
                            }
                            else
                            {
                                M.DM.LogTimelineError("SPAWN set valid place", place);
                            }
                        }
                        else
                        {
                            spawn.Init(row.actors[i], loc);
                        }

                        // With actors [a, b, c] and a delay of 2, a is added with delay 2, b is
                        // added with delay 0, and c is returned. The later te.delay = row.delay
                        // gives c a delay of 0 as well, since row.delay was cleared.
                        if (i < row.actors.Length - 1)
                        {
                            spawn.delay = row.delay;
                            spawn.sourceRow = index;
                            AddEventToBlock(spawn, eventType);
                            AddEventIndexToBlock(index);
                            eventType = BlockType.CurrentBlock;
                            row.delay = 0;
                        }

                        te = spawn;
                    }
                }
                break;
            #endregion

            #region ACT
            case "ACT":
            case "ACT_R":
            case "DIALOGUE":
            case "DESPAWN":
                {
                    TimelineEventACT act = null;
                    if (row.ev == "DESPAWN")
                    {
                        act = gameObject.AddComponent<TimelineEventDESPAWN>();
                    }
                    else
                    {
                        act = gameObject.AddComponent<TimelineEventACT>();
                    }

                    // parse args
                    string operativeType = "";
                    Queue<string> leftoverArgs = new Queue<string>();
                    // An arg starting with "~" gives the operative type with the "~" removed; the
                    // last such arg wins. All other args keep their order in the queue that goes
                    // to Init.
                    foreach (string arg in row.args)
                    {
                        if (arg.StartsWith("~"))
                        {
                            operativeType = arg.Remove(0, 1);
                        }
                        else
                        {
                            leftoverArgs.Enqueue(arg);
                        }
                    }

                    // Only logs the mismatch. The event is still built for row.actors[0] alone.
                    if (row.actors.Length != 1)
                    {
                        M.DM.LogTimelineError(row.ev + " supports exactly one actor", string.Join(" ", row.actors));
                    }

                    string text = "";
                    if (row.text.Length > 0)
                    {
                        text = row.text;
                    }
                    if (row.ev == "DIALOGUE" && text == "")
                    {
                        M.DM.LogTimelineError("DIALOGUE event has to have text.", text);
                    }
                    if (row.ev == "ACT" && text != "")
                    {
                        M.DM.LogTimelineWarning("ACT with text is obsolete. Use DIALOGUE instead.","");
                    }

                    string textModifier = "";
                    if (row.textModifier != null && row.textModifier.Length > 0)
                    {
                        textModifier = row.textModifier;
                    }

                    Queue<TimelineEventACT.ActTarget> targets = new Queue<TimelineEventACT.ActTarget>();
                    Queue<string> moveTypes = new Queue<string>();
                    string moveType = "walk";
                    if (row.ev == "ACT_R")
                    {
                        M.DM.LogTimelineWarning("ACT_R is obsolete. Use ACT instead.","");
                        moveType = "run";
                    }

                    for (int i = 0; i < row.places.Length; i++)
                    {
                        // A place written as "Bar@run" gives the place "Bar" and the move type
                        // "run". That move type also applies to later places that have no "@",
                        // while places before it keep the default walk, or run for ACT_R.
                        string[] submoveType = row.places[i].Split(new char[] { '@' });
                        string place = submoveType[0];
                        //moveType manage
                        string subMoveType = "";
                        // Everything after the first '@' is joined back together, so "A@b@c" gives
                        // the move type "b@c".
                        if (submoveType.Length > 1)
                        {
                            char chSpl = '@';
                            subMoveType = string.Join(chSpl.ToString(), submoveType, 1, submoveType.Length - 1);
                            moveType = subMoveType;
                            M.DM.LogTimelineWarning("You are using an obsolete way for setting movement animation: ", "@" + subMoveType);
                        }
                        else
                        {
                            subMoveType = moveType;
                        }

                        //PathTarget manage
                        PathTarget target = C.FindActiveListElementByName<PathTarget>(M.LM.pathTargets, place);

                        // The place is looked up first among active path targets by name, then as
                        // a location. An empty place gives Vector3.zero with no target and logs
                        // nothing.
                        Vector3 loc = Vector3.zero;
                        if (target == null && !TimelineSheet.TryParseLocation(place, out loc) && place != "")
                        {
                            M.DM.LogTimelineError("ACT bad unknown place", place);
                        }

                        targets.Enqueue(new TimelineEventACT.ActTarget(loc, target));
                        moveTypes.Enqueue(subMoveType);
                    }

                    act.Init(row.actors[0], targets, text, leftoverArgs, row.duration, moveTypes, operativeType, textModifier);

                    // The actor goes into _currentActors when the row joined the running block,
                    // and into _nextActors otherwise.
                    if (prevContinueBlock)
                    {
                        _currentActors.Add(row.actors[0]);
                    }
                    else
                    {
                        _nextActors.Add(row.actors[0]);
                    }

                    te = act;
                }
                break;
            #endregion

            case "TOGGLE":
                {
                    // The args are copied into a new queue, so reading them does not empty the
                    // row's own queue.
                    Queue<string> arguments = new Queue<string>(row.args);
                    TimelineEventTOGGLE ttToggle = gameObject.AddComponent<TimelineEventTOGGLE>();
                    if (row.actors.Length < 1)
                    {
                        M.DM.LogTimelineError("TOGGLE event has to have actor", "");
                    }
                    ttToggle.Init(row.actors[0], arguments);
                    te = ttToggle;
                }
                break;
			
            case "FADEOUT":
                {
                    TimelineEventFADEOUT ttFadeOut = gameObject.AddComponent<TimelineEventFADEOUT>();
                    ttFadeOut.Init(row.duration);
                    te = ttFadeOut;
                }
                break;

            case "FADEIN":
                {
                    TimelineEventFADEIN ttFadeIn = gameObject.AddComponent<TimelineEventFADEIN>();
                    ttFadeIn.Init(row.duration);
                    te = ttFadeIn;
                }
                break;

            case "INIT_PC":
                {
                    TimelineEventINITPC ttInitPC = gameObject.AddComponent<TimelineEventINITPC>();
                    ttInitPC.Init(row.actors[0]);
                    te = ttInitPC;
                }
                break;

            #region ORDERTABLE
            case "ORDERTABLE":
                {
                    TimelineEventORDER ttOrderTable = gameObject.AddComponent<TimelineEventORDER>();
                    List<string> models = new List<string>();
                    for (int i = 1; i < row.actors.Length - 1; i++)
                    {
                       models.Add(row.actors[i]);
                    }
                    // Sets continueBlock so that the row after this one shares its block. The
                    // component's Init is not called here.
                    continueBlock = true;
                    te = ttOrderTable;
                }
                break;
            #endregion

            #region ORDER
            case "ORDER":
                {
                    TimelineEventORDER ttOrder = gameObject.AddComponent<TimelineEventORDER>();
                    List<string> models = new List<string>();
                    for (int i = 1; i < row.actors.Length; i++)
                    {
                        models.Add(row.actors[i]);
                    }

                    // All places are concatenated with no separator, so places ["T", "1"] give the
                    // table "T1". actors[0] goes to Init first, and the remaining actors are
                    // passed as the model list.
                    string table = "";
                    for (int i = 0; i < row.places.Length; i++)
                    {
                        table += row.places[i].ToString();
                    }

                    ttOrder.Init(row.actors[0], table, models, row.args, row.text);
                    te = ttOrder;
                    // ORDER always continues the block, so the row after an ORDER starts together
                    // with it.
                    continueBlock = true;
                }
                break;
            #endregion

            #region SIMPLE SERVIVE
            case "SIMPLE_SERVICE":
                {
                    TimelineEventSIMPLESERVICE ttService = gameObject.AddComponent<TimelineEventSIMPLESERVICE>();
                    List<string> models = new List<string>();
                    for (int i = 1; i < row.actors.Length; i++)
                    {
                        models.Add(row.actors[i]);
                    }

                    string table = (row.places.Length != 0) ? row.places[0] : "";
                    ttService.Init(row.actors[0], table, models, row.args, row.text);
                    te = ttService;
                    // Like ORDER, the next row joins this block. Only the first place is used as
                    // the table, or "" when there is none.
                    continueBlock = true;
                }
                break;
            #endregion

            #region CAMERA
            case "CAMERA":
            {
                TimelineEventCAMERA ttcam = gameObject.AddComponent<TimelineEventCAMERA>();
                // The first three places are read as x, y and size with the invariant culture, so
                // "2.5" parses the same in any locale. A missing or empty place keeps the default:
                // 0 for x and y, 1 for size.
                float x = 0;
                if (row.places.Length > 0 && row.places[0] != "")
                {
                    x = float.Parse(row.places[0], System.Globalization.CultureInfo.InvariantCulture);
                }

                float y = 0;
                if (row.places.Length > 1 && row.places[1] != "")
                {
                    y = float.Parse(row.places[1], System.Globalization.CultureInfo.InvariantCulture);
                }

                float size = 1;
                if (row.places.Length > 2 && row.places[2] != "")
                {
                    size = float.Parse(row.places[2], System.Globalization.CultureInfo.InvariantCulture);
                    if (size <= 0 )
                    {
                        M.DM.LogTimelineError("CAMERA size(third number in #place) must be greater than 0", size.ToString());
                    }
                }
                // A non-positive size is replaced by 1 after the error is logged. For example,
                // places "2.5", "-1", "0" give the centre (2.5, -1) with size 1.
                if (size <= 0)
                {
                    size = 1;
                }
                ttcam.Init(new Vector2(x, y), size, row.duration);
                te = ttcam;
            }
            break;
            #endregion
            #region MINIGAME
            case "MINIGAME":
            case "POPUP":
                {
                    TimelineEventMINIGAME ttMinigame = gameObject.AddComponent<TimelineEventMINIGAME>();
                    // When this check or the minigame lookup fails, the case exits with te still
                    // null, so CreateBlocks adds no event for the row.
                    if (row.args.Count < 1)
                    {
                        M.DM.LogTimelineWarning(row.ev + " missing arg, skipping", "");
                        break;
                    }
                    string minigameName = row.args.Dequeue();

                    string optionalArg = "";
                    if (row.places.Length > 0)
                    {
                        optionalArg = row.places[0];
                    }

                    Minigame minigame = null;
                    // The first arg names the minigame in M.MGM.minigames. The first place, if
                    // any, is passed on as an optional argument.
                    if (!M.MGM.minigames.TryGetValue(minigameName, out minigame))
                    {
                        M.DM.LogTimelineWarning(row.ev + " cannot find minigame, skipping", "");
                        break;
                    }
                    ttMinigame.Init(minigame, row.actors, optionalArg, row.text);
                    te = ttMinigame;
                }
                break;
            #endregion

            #region INVENTORY
            case "INVENTORY":
                {
                    TimelineEventINVENTORY ttInventory = gameObject.AddComponent<TimelineEventINVENTORY>();
                    // Takes the first arg as the count. Text that is not an integer is logged, and
                    // the count stays 0.
                    string arg = row.args.Dequeue();
                    int count = 0;
                    try
                    {
                        count = int.Parse(arg);
                    }
                    catch (System.FormatException)
                    {
                        M.DM.LogTimelineError("INVENTORY unable to set this count", arg);
                    }

                    ttInventory.Init(row.actors[0], count);
                    te = ttInventory;
                }
                break;
            #endregion

            #region STOCKER
            case "STOCKER":
                {
                    TimelineEventSETUP ttStocker = gameObject.AddComponent<TimelineEventSETUP>();
                    Stocker barItem = FindOfName<Stocker>(row.actors[0]);
                    if (barItem != null)
                    {
                        string arg = row.args.Dequeue();
                        // A leading '+' or '-' turns the arg into a relative change, so "+3" adds
                        // 3 and "-2" subtracts 2. A bare "5" sets the counter to 5.
                        char symbol = ' ';
                        if (arg[0] == '+' || arg[0] == '-')
                        {
                            symbol = arg[0];
                            arg = arg.Remove(0, 1);
                        }

                        int count = 0;
                        try
                        {
                            count = int.Parse(arg);

                            // The lambda reads barItem.Count when the event runs, not when the
                            // sheet is parsed, so the change applies to the stock as it is at that
                            // moment.
                            if (symbol == '+')
                            {
                                ttStocker.Init(() =>
                                {
                                    barItem.SetCounter(barItem.Count + count);
                                });
                            }
                            else if (symbol == '-')
                            {
                                ttStocker.Init(() =>
                                {
                                    barItem.SetCounter(barItem.Count - count);
                                });
                            }
                            else
                            {
                                ttStocker.Init(() =>
                                {
                                    barItem.SetCounter(count);
                                });
                            }

                        }
                        catch (System.FormatException)
                        {
                            M.DM.LogTimelineError("STOCKER unsupported arg", arg);
                        }
                    }
                    te = ttStocker;
                }
                break;
            #endregion

            #region TELEPORT
            case "TELEPORT":
                {
                    TimelineEventTELEPORT ttTeleport = gameObject.AddComponent<TimelineEventTELEPORT>();
                    string placename = "";
                    if (row.places.Length != 0)
                    {
                        placename = row.places[0];
                    }

                    // An active path target with the given name takes precedence. Otherwise the
                    // place is read as a location in StoryGrid space.
                    PathTarget target = C.FindActiveListElementByName<PathTarget>(M.LM.pathTargets, placename);

                    Vector3 loc = Vector3.zero;
                    if (target == null)
                    {
                        var storyGrid = Object.FindObjectOfType<StoryGrid>().transform;
                        if (!TimelineSheet.TryParseLocation(placename, out loc) && placename != "")
                        {
                            M.DM.LogTimelineError("TELEPORT bad unknown place", placename);
                        }

                        // x and y are transformed from StoryGrid space to world space with z set
                        // to 0, and the parsed z is then added back unchanged. For example, (2, 3,
                        // 5) becomes the grid point (2, 3) in world space with z raised by 5.
                        Vector3 pos = loc;
                        pos.z = 0;
                        Vector3 worldPosition = storyGrid.TransformPoint(pos);
                        worldPosition.z += loc.z;

                        loc = worldPosition;
                    }
                    else if (target.seat != null)
                    {
                        // A target that has a seat sends the actor to the seat's position.
                        // Otherwise the actor goes to the target's node.
                        loc = target.seat.transform.position;
                    }
                    else
                    {
                        loc = target.node.transform.position;
                    }
                    string type = "";
                    // Drains the args queue and keeps only the last arg as the teleport type.
                    while (row.args.Count > 0)
                    {
                        type = row.args.Dequeue();
                    }

                    string operativeName = "";
                    if (row.actors.Length != 0)
                    {
                        operativeName = row.actors[0];
                    }

                    ttTeleport.Init(operativeName, loc, type, target);
                    te = ttTeleport;
                }
                break;
            #endregion

            case "INIT_SC":
                {
                    TimelineEventINITSC ttStoryChooser = gameObject.AddComponent<TimelineEventINITSC>();
                    ttStoryChooser.Init(row.actors, row.places[0]);
                    te = ttStoryChooser;
                }
                break;
            case "CLICKABLE_ACTOR":
                {
                    TimelineEventCLICKABLEACTOR clickableActor = gameObject.AddComponent<TimelineEventCLICKABLEACTOR>();
                    // Gamepad handling is chosen only when the row has an "igc" arg and the main
                    // config has the controller enabled.
                    bool isGamepad = row.args != null && row.args.Contains("igc") && M.CFG.mainConfig.useController;
                    
                    clickableActor.Init(row.actors[0], row.places[0], isGamepad);
                    te = clickableActor;
                }
                break;

            #region TRY_REACH_TARGET
            case "TRY_REACH_TARGET":
            {
                TimelineEventTRYREACHTARGET ttReachTar = gameObject.AddComponent<TimelineEventTRYREACHTARGET>();
                string triggerAnimation = "";
                // Only the last arg is used as the trigger animation.
                while (row.args.Count > 0)
                {
                    triggerAnimation = row.args.Dequeue();                    
                }

                ttReachTar.Init(row.actors, triggerAnimation, row.places);
                te = ttReachTar;
            }
                break;
                #endregion
                #region TUTORIAL
                case "TUTORIAL":
                    {
                        TimelineEventTUTORIAL ttTutorial = gameObject.AddComponent<TimelineEventTUTORIAL>();
                        // The first arg gives the number of rows the tutorial covers, counting the
                        // TUTORIAL row itself.
                        string stepsToTheEnd = "";

                        if (row.args.Count > 0)
                        {
                            stepsToTheEnd = row.args.Dequeue();
                        }

                        string place = "";
                        if (row.actors.Length != 0)
                        {
                            place = row.actors[0];
                        }

                        string title = row.text;

                        ttTutorial.Init(title, this, stepsToTheEnd, place);
                        te = ttTutorial;
                        int intStepsToTheEnd = 0;
                        int.TryParse(stepsToTheEnd, out intStepsToTheEnd);

                        // For example, a TUTORIAL on row 10 with arg "4" ends at row 13. With "1"
                        // the end row is the TUTORIAL row itself, and a missing or unparsable arg
                        // gives row 9.
                        _tutorialEndIndex = index + intStepsToTheEnd - 1;
                        _tutorialEvent = ttTutorial;
                    }
                    break;

                #endregion

                #region TUTORIAL_HINT
                case "TUTORIAL_HINT":
                    {
                        TimelineEventTUTORIALHINT ttTutorial = gameObject.AddComponent<TimelineEventTUTORIALHINT>();
                        string alignmentX = (row.places.Length != 0) ? row.places[0] : "";
                        string alignmentY = (row.actors.Length != 0) ? row.actors[0] : "";
                        // The first place is passed as the X alignment and the first actor as the
                        // Y alignment, with Y given to Init first.
                        ttTutorial.Init(alignmentY,alignmentX, row.text, (row.args.Count > 0) ? row.args.Dequeue() : "");
                        te = ttTutorial;
                    }
                    break;
                #endregion

                #region OBJECTIVE
                case "SHOW_DESCRIPTION":
                case "HIDE_DESCRIPTION":
                case "OBJECTIVE":
                    if (row.ev == "SHOW_DESCRIPTION")
                    {
                        M.DM.LogTimelineWarning("SHOW_DESCRIPTION is obsolete. Use OBJECTIVE instead","");
                    }
                    if (row.ev == "HIDE_DESCRIPTION")
                    {
                        M.DM.LogTimelineWarning("HIDE_DESCRIPTION is obsolete. Use OBJECTIVE instead","");
                    }
                    TimelineEventOBJECTIVE ttObjective = gameObject.AddComponent<TimelineEventOBJECTIVE>();
                    string color = "";
                    // The first arg, if any, is passed as the colour for the objective text.
                    if (row.args.Count > 0)
                    {
                        color = row.args.Dequeue();
                    }
                    ttObjective.Init(row.text, color);
                    te = ttObjective;
                    break;
                #endregion

                #region CRITTER
                case "CRITTER":
                    TimelineEventCRITTER critter = gameObject.AddComponent<TimelineEventCRITTER>();
                    critter.Init(row.actors, row.args);
                    te = critter;

                    // Like ORDER, a CRITTER continues the block, so the following row starts
                    // alongside it.
                    continueBlock = true;
                    break;
                #endregion

                case "ATTACH":
                    TimelineEventATTACH attachSpawnedActor = gameObject.AddComponent<TimelineEventATTACH>();
                    attachSpawnedActor.Init(row.actors[0], (row.args.ToArray()));
                    te = attachSpawnedActor;
                    break;
                case "DETACH":
                    TimelineEventDETACH detachSpawnedActor = gameObject.AddComponent<TimelineEventDETACH>();
                    detachSpawnedActor.Init(row.actors[0], (row.args.ToArray()));
                    te = detachSpawnedActor;
                    break;
            #region BREAK ENDLEVEL
            case "BREAK":
                // A BREAK produces no event. Only its row index is kept, and ManageBrakes compares
                // the playing row against that index.
                _breaks.Add(index);
                break;
            case "ENDLEVEL":
                // The warning is shown for a second ENDLEVEL in the sheet, but both rows still get
                // an event.
                if (existsEndlevel)
                {
                    M.DM.LogTimelineWarning("Duplicated ENDLEVEL Event","");
                }
                existsEndlevel = true;
                te = gameObject.AddComponent<TimelineEventDummy>();
                // The dummy event keeps a place in the block, and the following row shares its
                // block.
                continueBlock = true;
                break;
            #endregion

            #region THEME
            case "THEME":
                {
                    TimelineEventTHEME ttTheme = gameObject.AddComponent<TimelineEventTHEME>();
                    string themeToFind = "";
                    if (row.actors.Length >= 1)
                    {
                        themeToFind = row.actors[0];
                    }
                    ttTheme.Init(themeToFind, row.duration);
                    te = ttTheme;
                }
                break;
            #endregion

            #region CREDITS
            case "CREDITS_LINE":
                {
                    TimelineEventCREDITSLINE credits = gameObject.AddComponent<TimelineEventCREDITSLINE>();
                    credits.Init(row.text);
                    te = credits;
                }
                break;
            #endregion

            #region ACHIEVEMENT
            case "ACHIEVEMENT":
                {
                    TimelineEventSTORYACHIEVEMENT t_ach = gameObject.AddComponent<TimelineEventSTORYACHIEVEMENT>();
                    string id = "";
                    // Only the last arg is used as the achievement id.
                    while (row.args.Count > 0)
                    {
                        id = row.args.Dequeue();
                    }
                    t_ach.Init(id);
                    te = t_ach;
                }
                break;
            #endregion
            #region SOUND
            case "SOUND":
                {
                    TimelineEventSOUND t_sound = gameObject.AddComponent<TimelineEventSOUND>();
                    if (row.args.Count < 1)
                    {
                        M.DM.LogTimelineError("SOUND event can't have empty #arg field", "");
                    }
                    string soundID = "";
                    // Only the last arg is used. With no args, the error is logged and the sound
                    // id stays "".
                    while (row.args.Count > 0)
                    {
                        soundID = row.args.Dequeue();
                    }

                    t_sound.Init(soundID);
                    te = t_sound;
                }
                break;
            #endregion

            #region TEXT
            case "TEXT":
                {
                    TimelineEventTEXT text = gameObject.AddComponent<TimelineEventTEXT>();
                    string txt = row.text;
                    string textAlignment = "";
                    if (row.places.Length != 0)
                    {
                        textAlignment = row.places[0];
                    }
                    text.Init(textAlignment, txt);
                    te = text;
                }
                break;
            #endregion

            #region DEFAULT
            default:
                M.DM.LogTimelineError("Unrecognized timeline event name", row.ev);
                // An unknown name still produces a dummy event, so the row keeps its place and its
                // delay in the block.
                te = gameObject.AddComponent<TimelineEventDummy>();
                break;
            #endregion
        }

        // Delay and source row are applied to the returned event only. Extra SPAWN events already
        // received their values inside the SPAWN case.
        if (te != null)
        {
            te.delay = row.delay;
            te.sourceRow = index;
        }

        // Also matches when no TUTORIAL row has set _tutorialEndIndex yet. It still holds its last
        // value then, which is 0 on a new component, so row 0's event is stored as the end event.
        if(index == _tutorialEndIndex)
        {
            _tutorialEndEvent = te;
        }
        return te;
    }
    #endregion

    #region UTILS
    // An event named with ... at the start or end is continuing the previous block of events
    // and all events in those blocks start simultaneously. The delay fields show the offset
    // of their start times.
    //
    // Each block ends when all of its events are done playing


    // When the new (non-blocking) event starts, the timer is reset and the next block is accumulating
    // waiting for it's start time represented by its delay field.

    #endregion

    private float _timeline_whole_time = -1;
    /// <summary>
    /// Estimates how long the timeline runs by adding row delays up to the first ENDLEVEL. Delays
    /// of other rows are held back and only counted when an ORDER or ENDLEVEL follows. Rows inside
    /// a tutorial's range are skipped. The result also resets the countdown read by
    /// CalculateLeftClockTime.
    /// </summary>
    private void CalculateWholeTime()
    {
        float time = 0;
        float timeAdd = 0;
        // Reads the unmodified sheet, so each name still carries its "..." markers and
        // GetEventName strips them.
        for (int index = 0; index < _sheetOriginal.data.Count; index++)
        {
            TimelineSheet.Row row = _sheetOriginal.data[index];
            string name = GetEventName(row.ev);
            if (name == "TUTORIAL")
            {           
                _tutorialIndex = index;
                int intStepsToTheEnd = 0;
                // Reads the first arg of the unmodified sheet. A TUTORIAL row with no args gives 0,
                // as in CreateEvent.
                int.TryParse(row.args.Count > 0 ? row.args.Peek() : "", out intStepsToTheEnd);
                _tutorialEndIndex = index + intStepsToTheEnd - 1;
            }

            // A TUTORIAL on row 10 with 4 steps leaves rows 10 to 12 out, and from row 13 on
            // delays count again. Before the first TUTORIAL both fields are 0 on a new component,
            // so every row counts.
            if (index < _tutorialIndex || index >= _tutorialEndIndex)
            {
                // For example, delays ACT 2, ORDER 3, ACT 1, ENDLEVEL 4 give (3 + 2) + (4 + 1) =
                // 10. Delays after the last ORDER that are not followed by an ENDLEVEL are never
                // added.
                if (name == "ORDER" || name == "ENDLEVEL")
                {
                    time += row.delay;
                    time += timeAdd;
                    timeAdd = 0;
                }
                else
                {
                    timeAdd += row.delay;
                }
            }
            // Stops after the first ENDLEVEL, once its delay has been counted.
            if (name == "ENDLEVEL")
            {
                break;
            }
        }

        // The countdown starts from the whole time and is measured from Time.time at this moment.
        _timeline_whole_time = time;
        _timeline_left_time = time;
        _left_clock_time = time;
        _check_timestamp = Time.time;
    }

    /// <summary>
    /// -1 marks a time that has not been calculated yet. Init always calculates it, so the lazy
    /// path only matters before Init.
    /// </summary>
    public float GetWholeTime()
    {
        if (_timeline_whole_time == -1)
        {
            CalculateWholeTime();
        }
        return _timeline_whole_time;
    }
    private float _timeline_left_time = 0;
    private float _left_clock_time = 0;
    private float _check_timestamp = 0;

    /// <summary>
    /// Subtracts the game time passed since the previous call or since CalculateWholeTime. The
    /// countdown keeps running while the timeline is paused, and nothing stops it at zero.
    /// </summary>
    public float CalculateLeftClockTime()
    {
        float checkTime = Time.time;

        _left_clock_time -= (checkTime - _check_timestamp);
        _check_timestamp = checkTime;

        return _left_clock_time;
    }

    /// <summary>
    /// Returns null for an empty name, for a name with no object in the scene, or for an object
    /// that lacks the component.
    /// </summary>
    public T FindOfName<T>(string name) where T : MonoBehaviour
    {
        if (name == "")
        {
            return null;
        }

        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            return null;
        }
        return go.GetComponent<T>();
    }

    #region NEW LEVEL LOGIC
    /// <summary>
    /// Strips the trailing "..." and then the leading "...", so "...ORDER..." gives "ORDER". Unlike
    /// CreateEvent, it leaves the row unchanged.
    /// </summary>
    private string GetEventName(string eventName)
    {
        string outputName = eventName;
        outputName = RemoveContinueBlockModifier(outputName);
        outputName = RemoveCurrentBlockModifier(outputName);

        return outputName;
    }
    private string RemoveContinueBlockModifier(string eventName)
    {
        string outputName = eventName;
        if (outputName.EndsWith("..."))
        {
            outputName = outputName.Remove(outputName.Length - 3);
        }

        return outputName;
    }

    private string RemoveCurrentBlockModifier(string eventName)
    {
        string outputName = eventName;
        if (outputName.StartsWith("..."))
        {
            outputName = outputName.Remove(0, 3);
        }

        return outputName;
    }
    #endregion

    #region TUTORIAL
    /// <summary>
    /// Makes the landing block current without resetting blockTimer. For example, from row 10 with
    /// a count of 3 it lands on row 13's block, or on the first block that holds any row at or
    /// after 13.
    /// </summary>
    public void TutorialSkip(int count)
    {
        // Jumps the index forward by the given count. If the landing row is in no block, the
        // next block is used, or the last block past the end of the sheet.
        _currentEventIndex += count;
        Block landing = GetBlockByEventIndex(_currentEventIndex);
        if (landing == null)
        {
            landing = _blocks.Find(b => b.eventIndices.Exists(i => i >= _currentEventIndex));
            if (landing == null && _blocks.Count > 0)
            {
                landing = _blocks[_blocks.Count - 1];
            }
        }
        if (landing != null)
        {
            _currentBlock = landing;
        }
        M.EM.OnTutorialFinished(true);
    }
    #endregion

    #region CLOCK
    /// <summary>
    /// Called each time an event starts. The TUTORIAL event stops the HUD clock and blocks input
    /// for the tutorial. A later event restarts the clock and releases that block when tutorials
    /// are off. On gameplay timelines the same happens at the tutorial end event, or on any event
    /// when no tutorial end row is set.
    /// </summary>
    private void UpdateTutorialSetup(TimelineEvent currentTE)
    {
        HUD hud = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>();
        Clock clock = null;

        if (hud != null)
        {
            clock = hud.Clock;
        }

        bool showTutorial;
        M.PP.GetCurrentShowTutorial(out showTutorial);

        if (currentTE == _tutorialEvent)
        {
            if (clock != null)
            {
                clock.StopClock();
            }

            M.IN.TutorialBlockActive = true;
        }
        else if (!showTutorial || ((currentTE == _tutorialEndEvent || _tutorialEndIndex == 0) && type == LevelManager.TimelineType.Gameplay))
        {
            // When tutorials are turned off, this runs on every event start, so the clock is
            // restarted each time an event starts.
            if (clock != null)
            {
                clock.StartClock();
            }
            M.IN.TutorialBlockActive = false;
            if (showTutorial)
            {
                M.EM.OnTutorialFinished(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Called every frame while a block is waiting or running, but each action happens only once.
    /// The fade-in is guarded by a flag on this component, and the theme by the level manager's
    /// themeChanged flag.
    /// </summary>
    private void InitialActions()
    {
        if (!_initialFadeInDone)
        {
            M.UI.FadeIn(0.5f);
            _initialFadeInDone = true;
        }

        if (!M.LM.themeChanged)
        {
            M.TM.SetCurrentTheme(0.5f);
            M.LM.themeChanged = true;
        }
    }

    /// <summary>
    /// Only sets _finished. LateUpdate then returns at once, so the watched state, event cleanup,
    /// self-destroy and next timeline steps are all left out.
    /// </summary>
    public void ForceFinish()
    {
        _finished = true;
    }
}
