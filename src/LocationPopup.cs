using System.Collections.Specialized;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Popup displaying and handling level buttons
/// </summary>
public class LocationPopup : Popup
{

    /// <summary>
    /// Location name of levels to be displayed
    /// </summary>
    [HideInInspector]
    public string locationName;

    /// <summary>
    /// Holds currently displayed page of level buttons
    /// </summary>
    private int _pageIndex;

    /// <summary>
    /// Calculated maximum number of available pages
    /// </summary>
    private int _maxPageIndex;

    /// <summary>
    /// Calculated value of level number that user is currently playing
    /// This will also include taking Mystery location into account when calculating the level number
    /// </summary>
    private int _currentLevelNumber = 1;

    /// <summary>
    /// Calculated value of max level number that is available
    /// </summary>
    private int _maxLevelNumber = 1;

    /// <summary>
    /// Holds all available level data
    /// </summary>
    private OrderedDictionary _levels;

#pragma warning disable 0649

    /// <summary>
    /// Location preview image
    /// </summary>
    public Image locationPreview;

    /// <summary>
    /// Location name text label
    /// </summary>
    public Text locationNameLabel;

    /// <summary>
    /// All level buttons in a group of a single location
    /// </summary>
    public LevelButton[] levelButtons;

    /// <summary>
    /// All Mystery location buttons in a group of a single location
    /// There is at most 1 per location group
    /// </summary>
    public LevelButton[] mysteryLocationButtons;

    /// <summary>
    /// Previous page button
    /// </summary>
    public Root.SkinableButton previousPage;

    /// <summary>
    /// Next page button
    /// </summary>
    public Root.SkinableButton nextPage;

#pragma warning restore 0649

    /// <summary>
    /// In case player has already played certain level and he already received location star rating which triggered some animation of level stars
    /// Animation is being player only once and after that this flag becomes true
    /// </summary>
    public bool scoreAnimated;

    /// <summary>
    /// Initiaisation
    /// </summary>
    public override void Init()
    {
        base.Init();

        for (int i = 0; i < levelButtons.Length; i++)
        {
            // Copy of the loop index so each listener captures its own button rather than the
            // final value of i.
            int levelIndex = i;
            levelButtons[i].Init();
            Button button = levelButtons[i].GetComponent<Button>();
            // Init can run more than once (every Enable runs it), so old listeners are cleared
            // before adding to avoid duplicate clicks.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnButtonClick(levelButtons[levelIndex]));
        }

        for (int i = 0; i < mysteryLocationButtons.Length; i++)
        {
            int mysteryLocationIndex = i;
            mysteryLocationButtons[i].Init();
            Button button = mysteryLocationButtons[i].GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnButtonClick(mysteryLocationButtons[mysteryLocationIndex]));
            // Mystery location buttons also close this popup, since they open the location
            // directly instead of a briefing.
            button.onClick.AddListener(Close); // no briefing for ML
        }

        // The level cache is rebuilt on every Init and refilled in Open.
        _levels = new OrderedDictionary();
    }

    /// <summary>
    /// On level button click event handler
    /// </summary>
    /// <param name="levelButton"></param>
    private void OnButtonClick(LevelButton levelButton)
    {
        if (levelButton.IsActive)
        {
            // Refresh first so any previously selected button loses its selected state before this
            // one is marked.
            UpdateButtons();
            levelButton.SetButtonState("Selected");
            if (levelButton.type == LevelButton.Type.mysteryLocation)
            {
                ShowMysteryLocation(levelButton.levelData);
            }
            else
            {
                ShowBriefingPopup(levelButton.levelName);
            }
            levelButton.ChangeEnvironment(levelButton.levelData.enviroBefore, false);
        }
        else
        {
            // Locked buttons stay clickable and only show an info popup with a single OK button.
            string headerText = M.LANG["ui_navbar_locked_header"];
            string bodyText = M.LANG["ui_navbar_locked"];
            string buttonText = M.LANG["ui_ok"];
            M.UI.confirmationPopup.Open(null, headerText, bodyText, buttonText);
        }
    }

    /// <summary>
    /// Handling Mystery Location level button click
    /// There is no briefing oper for ML...
    /// </summary>
    /// <param name="levelData"></param>
    private void ShowMysteryLocation(LevelData levelData)
    {
        // The location part of the level id is normalised to two digits, e.g. "3_ML" gives 3 and
        // then "03", to match marker names that start with a padded number.
        int mysteryLocationLocationInt = System.Int32.Parse(levelData.levelId.Split('_')[0]);
        string mysteryLocationLocation = mysteryLocationLocationInt.ToString().PadLeft(2, '0');
        // in order to Open ML we need to search for all LocationMarkers on the level map
        GroupLocationLevelMenu groupLocationLevelMenu = Object.FindObjectOfType<GroupLocationLevelMenu>();
        // The popup is closed before the marker search; if no marker matches, nothing else opens.
        Close();
        foreach (LocationMarker button in groupLocationLevelMenu.locations)
        {
            if (button.location.StartsWith(mysteryLocationLocation))
            {
                button.OpenML(levelData.levelId);
                return;
            }
        }
    }

    /// <summary>
    /// Preparation for opening briefing popup
    /// </summary>
    /// <param name="levelName"></param>
    public void ShowBriefingPopup(string levelName)
    {
        string chapterName = levelName.Split('_')[0];
        string levelNumber = levelName.Split('_')[1];
        LevelManager.TimelineType introTimeline = LevelManager.TimelineType.Intro;
        M.UI.mapMenu.briefingPopup.Open(chapterName, levelNumber, introTimeline);
    }

    /// <summary>
    /// Open
    /// </summary>
    public override void Open()
    {
        // Levels are cached once per id; later opens only refresh progress, so sheet changes after
        // the first Open are not picked up.
        foreach (LevelSheet.LevelSheetData level in M.MM.LevelSheet.rows.Values)
        {
            if (!_levels.Contains(level.level))
            {
                LevelData ld = new LevelData();
                ld.levelId = level.level;
                ld.type = level.type;
                ld.levelOrder = level.levelOrder;
                _levels[level.level] = ld;
                ld.enviroAfter = level.enviroAfter;
                ld.enviroBefore = level.enviroBefore;
                ld.chapter = level.chapter;
            }
            // The check runs after the demo's last level is added, so that level is still listed
            // and everything after it is dropped.
            if (M.CFG.publishingManager.IsDemo && level.level == M.CFG.publishingManager.DemoLastLevel &&
                M.CFG.publishingManager.IfHideFullContentInDemo)
            {
                // dont't show beyond demo end
                break;
            }
        }

        // Profile progress is applied only to levels already in the cache; profile entries for
        // hidden or unknown levels are ignored.
        foreach (KeyValuePair<string, PlayerProfile.LevelData> levelData in M.PP.GetLevels())
        {
            if (_levels.Contains(levelData.Key))
            {
                LevelData ld = (LevelData)_levels[levelData.Key];
                ld.active = levelData.Value.unlocked;
                ld.critter = levelData.Value.critter;
                ld.diamond = levelData.Value.diamond;
                // Every level is cleared first so only the profile's current level ends up marked
                // current below.
                ld.current = false;
                ld.unlockAnimationPlayed = levelData.Value.unlockAnimationPlayed;
                ld.stars = levelData.Value.stars;
            }
        }

        string currentLevel = M.PP.GetCurrentLevel();
        if (_levels.Contains(currentLevel))
        {
            LevelData ld = (LevelData)_levels[currentLevel];
            ld.current = true;
        }

        base.Open();
        locationNameLabel.text = M.LANG[locationName];

        bool locked = false;
        int i = 1;
        _maxLevelNumber = 0;
        // The location prefix is stripped of leading zeros, e.g. "03_x" gives "3", because level
        // ids use the unpadded form such as "3_1".
        string location = int.Parse(locationName.Split('_')[0]).ToString();

        // Levels are counted from 1 upward until the first missing number, so a gap in numbering
        // hides every later level.
        while (_levels.Contains(location + "_" + i.ToString()))
        {
            LevelData ld = (LevelData)_levels[location + "_" + i.ToString()];
            // Only regular ("") and "TM" levels get a numbered slot; other types such as mystery
            // locations are skipped in the count.
            if (ld.type == "" || ld.type == "TM")
            {
                _maxLevelNumber++;
            }

            if (!locked)
            {
                if (ld.active)
                {
                    // The current level number stops advancing at the first inactive level; later
                    // active levels do not move it.
                    _currentLevelNumber = _maxLevelNumber;
                }
                else
                {
                    locked = true;
                }
            }
            i++;
        }

        // Shows the page that holds the current level, e.g. with 6 buttons level 7 is on page
        // (7-1)/6 = 1.
        if (_currentLevelNumber > 0)
        {
            _pageIndex = (_currentLevelNumber - 1) / levelButtons.Length;
        }
        else
        {
            _pageIndex = 0;
        }
        // With no levels _maxLevelNumber is 0, and (0-1)/6 truncates toward zero, so the max page
        // is 0.
        _maxPageIndex = (_maxLevelNumber - 1) / levelButtons.Length;

        ManagePageButtonsVisibility();

        gameObject.SetActive(true);
        UpdateButtons();
    }

    /// <summary>
    /// Page next button click event handler
    /// </summary>
    public void NextPage()
    {
        TurnPage(1);
    }

    /// <summary>
    /// Page previous button click event handler
    /// </summary>
    public void PreviousPage()
    {
        TurnPage(-1);
    }

    /// <summary>
    /// Turn page currently displayed level buttons by 1
    /// </summary>
    /// <param name="increment"></param>
    private void TurnPage(int increment)
    {
        // The clamp keeps the index between the first and last page; a click at either end changes
        // nothing.
        int newPageIndex = Mathf.Clamp(_pageIndex + increment, 0, _maxPageIndex);
        if (newPageIndex != _pageIndex)
        {
            _pageIndex = newPageIndex;
            UpdateButtons();
            ManagePageButtonsVisibility();
        }
    }

    /// <summary>
    /// Hide or show previous/next page buttons depending on page index and max page index
    /// </summary>
    private void ManagePageButtonsVisibility()
    {
        previousPage.SetVisible(_pageIndex > 0);
        nextPage.SetVisible(_pageIndex < _maxPageIndex);
    }

    /// <summary>
    /// Refresh buttons content
    /// </summary>
    public void UpdateButtons()
    {
        string location = "";

        if (locationName != "")
        {
            location = int.Parse(locationName.Split('_')[0]).ToString();
        }

        for (int level = 0; level < mysteryLocationButtons.Length; level++)
        {
            mysteryLocationButtons[level].gameObject.SetActive(false);
        }

        for (int level = 0; level < levelButtons.Length; level++)
        {
            levelButtons[level].gameObject.SetActive(false);
        }

        int j = 0;

        int i = 0;
        int displayedLevelCounter = 0;

        // i walks level numbers and j walks button slots; the loop ends when the buttons are full
        // or a level number is missing.
        while (i < _levels.Count && j < levelButtons.Length)
        {
            string levelNumber = (i + 1).ToString();
            string levelName = location + "_" + levelNumber;

            LevelData ld = null;
            if (_levels.Contains(levelName))
            {
                ld = (LevelData)_levels[levelName];
            }
            else
            {
                for (int level = j; level < levelButtons.Length; level++)
                {
                    levelButtons[level].gameObject.SetActive(false);
                }
                break;
            }

            if (ld.type == "" || ld.type == "TM")
            {
                displayedLevelCounter++;
                // Numbered levels on earlier pages are counted but skipped, e.g. on page 1 with 6
                // buttons the first 6 are passed over.
                if (displayedLevelCounter <= _pageIndex * levelButtons.Length)
                {
                    levelButtons[j].gameObject.SetActive(false);
                    i++;
                    continue;
                }

                levelButtons[j].gameObject.SetActive(true);
                levelButtons[j].levelData = (LevelData)_levels[levelName];

                // The mystery location button for a slot is taken from the entry right after this
                // level in sheet order, and only when that entry's type is "ML".
                int index = C.IndexOfKey<string, LevelData>(_levels, levelName);
                if (_levels.Count >= index + 1)
                {
                    string[] keys = new string[_levels.Count];
                    _levels.Keys.CopyTo(keys, 0);
                    LevelData[] values = new LevelData[_levels.Count];
                    _levels.Values.CopyTo(values, 0);
                    if (values.Length > index + 1 && values[index + 1].type == "ML")
                    {
                        // The mystery button is shown only when that level is active, but its data
                        // is assigned either way.
                        mysteryLocationButtons[j].gameObject.SetActive(values[index+1].active);
                        mysteryLocationButtons[j].levelData = values[index + 1];
                    }
                }
                j++;
            }
            else
            {
                // Non-numbered entries take no slot; j is not advanced, so the next level can fill
                // it.
                levelButtons[j].gameObject.SetActive(false);
                i++;
                continue;
            }
            i++;
        }

        RefreshButtonsLabels(levelButtons);
        RefreshButtonsLabels(mysteryLocationButtons);
    }

    /// <summary>
    /// Level number and locked animations rely strongly on level name therefore it has to be a specific value for each button
    /// However some buttons may not be used therefore it is being cleared and applied
    /// </summary>
    /// <param name="buttons"></param>
    private void RefreshButtonsLabels(LevelButton[] buttons)
    {
        // All names are cleared first so buttons left over from another page do not keep a stale
        // level name that GetLevelButton could match.
        foreach (LevelButton button in buttons)
        {
            button.levelName = "";
        }
        foreach (LevelButton button in buttons)
        {
            if (button.levelData != null)
            {
                button.levelName = button.levelData.levelId;
            }
        }
        foreach (LevelButton button in buttons)
        {
            if (button.levelData != null)
            {
                button.RefreshLabel();
            }
        }
    }

    /// <summary>
    /// Might be used...
    /// </summary>
    /// <param name="levelName"></param>
    public void OnScoreAnimationEnd(string levelName)
    {
        scoreAnimated = true;

        M.UI.buttonBlocker.Hide();

        // The unlock flow runs only when the finished level's successor is the profile's current
        // level.
        if (M.PP.GetNextLevel(levelName) != M.PP.GetCurrentLevel())
        {
            return;
        }

        LevelButton levelButton = GetNextLevelButton(levelName);
        if (levelButton != null)
        {
            if (levelButton.type == LevelButton.Type.timeManagement)
            {
                UnlockNextLevel(levelName);
            }
            else
            {
                ShowMysteryLocation(levelButton.levelData);
                M.PP.SetUnlockAnimationPlayed(levelButton.levelName);
            }
        }
        else
        {
            // No button for the next level is on this page or location, so the map handles
            // discovering a new location.
            Object.FindObjectOfType<GroupLocationLevelMenu>().HandleLocationDiscovery(levelName);
        }
    }

    public void UnlockNextLevel(string levelName)
    {
        LevelButton levelButton = GetNextLevelButton(levelName);
        if (levelButton != null)
        {
            levelButton.HandleUnlock();
        }
    }

    /// <summary>
    /// Returns null when the next level has no button on the current page.
    /// </summary>
    private LevelButton GetNextLevelButton(string levelName)
    {
        string nextLevelName = M.PP.GetNextLevel(levelName);
        return GetLevelButton(nextLevelName);
    }

    public LevelButton GetLevelButton(string levelName)
    {
        // Regular buttons are searched first; when names repeat, the last match wins.
        LevelButton levelButton = null;
        foreach (LevelButton btn in levelButtons)
        {
            if (btn.levelName == levelName)
            {
                levelButton = btn;
            }
        }
        if (levelButton == null)
        {
            foreach (LevelButton btn in mysteryLocationButtons)
            {
                if (btn.levelName == levelName)
                {
                    levelButton = btn;
                }
            }
        }
        return levelButton;
    }

    public class LevelData
    {
        public string levelId;
        public int levelOrder;
        public string type;
        public List<int> stars;
        public int critter;
        public int diamond;
        public bool active;
        public bool current;
        public bool unlockAnimationPlayed;
        public string enviroBefore;
        public string enviroAfter;
        public string chapter;
    }

    /// <summary>
    /// Overridden to do nothing so the map behind stays undimmed.
    /// </summary>
    public override void ShowPopupDim()
    {
        // not dimmed
    }

}
