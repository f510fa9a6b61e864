using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Used to store the player's progress throught the game.
/// The constructor will load the player preferences from previous saves
/// </summary>
public class PlayerProfile
{
    #region Class Definition
    /// <summary>
    /// Saving class for PlayerProfile.LevelData, it represents the data stored for each level, a list of LevelData
    /// is stored in the profile, using the lvlId as the key for each dictionary entry
    /// It has the current stats for the level, as well as the Decoding/Encoding methods for saving
    /// </summary>
    public class LevelData: IJSONSerialized
    {
        /// <summary> The best score for this level. </summary>
        public int bestScore;
        /// <summary> The difficulty at which each star was reached, -1 if not reached yet </summary>
        public List<int> stars;
        /// <summary>The medal indicates the difficulty at which the critter was found</summary>
        public int critter;
        /// <summary>The medal indicates the difficulty at which the diamond was collected</summary>
        public int diamond;
        /// <summary> Indicates wether this level has been Completed (ie. Goal Complete was reached in some attempt) </summary>
        public bool completed;
        /// <summary> Indicates wether this level has been Unlocked (ie. When the player arrives to the level the first time) </summary>
        public bool unlocked;
        /// <summary> Indicates wether the unlock animation was played for this level </summary>
        public bool unlockAnimationPlayed;
        /// <summary>List of the ids of all the products in the box the first time it is completed</summary>
        public List<int> products;
        /// <summary>List of the ids of all the upgrades in the box the first time it is completed</summary>
        public List<int> upgrades;
        /// <summary>
        /// 0 if wasnt watched
        /// 1 if started watching
        /// 2 if finished it!
        /// </summary>
        public int introWatched;
        /// <summary>
        /// 0 if wasnt watched
        /// 1 if started watching
        /// 2 if finished it!
        /// </summary>
        public int outroWatched;

        /// <summary>
        /// Constructor, all values start with their default value <br />
        /// stars, critter and diamond are set to -1 as not reached initially
        /// </summary>
        public LevelData()
        {
            bestScore = 0;
            stars = new List<int>(){-1, -1, -1};
            critter = -1;
            diamond = -1;
            completed = false;
            unlocked = false;
            unlockAnimationPlayed = false;
            products = new List<int>();
            upgrades = new List<int>();
            introWatched = 0;
            outroWatched = 0;
        }
        public string TranslateToJSON()
        {
            JSONSerializationMethods methods = new JSONSerializationMethods();
            methods.AppendVariable("bestScore", bestScore);
            methods.AppendContinue();
            methods.AppendVariable("stars", stars.ToArray());
            methods.AppendContinue();
            // The critter value is stored under the key "racoon", and Decode reads that same key.
            // Renaming either side would drop the value from existing saves.
            methods.AppendVariable("racoon", critter);
            methods.AppendContinue();
            methods.AppendVariable("diamond", diamond);
            methods.AppendContinue();
            methods.AppendVariable("completed", completed);
            methods.AppendContinue();
            methods.AppendVariable("unlocked", unlocked);
            methods.AppendContinue();
            methods.AppendVariable("unlockAnimationPlayed", unlockAnimationPlayed);
            methods.AppendContinue();
            methods.AppendVariable("products", products.ToArray());
            methods.AppendContinue();
            methods.AppendVariable("upgrades", upgrades.ToArray());
            methods.AppendContinue();
            methods.AppendVariable("introWatched", introWatched);
            methods.AppendContinue();
            methods.AppendVariable("outroWatched", outroWatched);
            return methods.GetCurrentString();
        }
        
        public void Decode(IDictionary<string, object> jsonDict)
        {
            bestScore = C.GetValue(jsonDict, "bestScore", 0);
            stars = C.GetListWhithValuesOf<int>(jsonDict, "stars");
            // This key must match the one written in TranslateToJSON, or saved critter medals load
            // as -1.
            critter = C.GetValue(jsonDict, "racoon", -1);
            diamond = C.GetValue(jsonDict, "diamond", -1);
            completed = C.GetValue(jsonDict, "completed", false);
            unlocked = C.GetValue(jsonDict, "unlocked", false);
            unlockAnimationPlayed = C.GetValue(jsonDict, "unlockAnimationPlayed", false);
            products = C.GetListWhithValuesOf<int>(jsonDict, "products");
            upgrades = C.GetListWhithValuesOf<int>(jsonDict, "upgrades");
            introWatched = C.GetValue(jsonDict, "introWatched", 0);
            outroWatched = C.GetValue(jsonDict, "outroWatched", 0);
        }

        public List<int> GetStars()
        {
            return stars;
        }
    }

    public class Slot : IJSONSerialized
    {
        #region DEFAULT VALUES
        private string defaultPlayerName = "#blank_slot_name";
        private string defaultLevel = "1_1";
        private float defaultSoundVolume = 0.5f;
        private float defaultMusicVolume = 0.5f;
        private bool defaultFullscreen = true;
        private bool defaultShowHints = true; // Check for hint text on first level also
        private int defaultDifficulty = 1;
        #endregion DEFAULT VALUES
        public string name;
        /// <summary> The current level that the player is stoped in, depending of the progress he chose a different scene
        /// will be put in the stack for him to play </summary>
        public string currentLevel;
        /// <summary> The obtained achievements. </summary>
        public Dictionary<string, int> achievements;
        /// <summary> Displayed achievements. </summary>
        public List<string> seenAchievements;
        /// <summary> Claimed achievements. </summary>
        public List<string> unlockedAchievements;
        /// <summary> The obtained achievement trophies. </summary>
        public List<int> trophies;
        /// <summary> A dictionary containing all the levels information</summary>
        public Dictionary<string, LevelData> levels;
        /// <summary> Enabled hints. </summary>
        public bool showHints;
        /// <summary> The current game difficulty. </summary>
        public int difficulty;
        /// <summary> The location target names that the player has visited. </summary>
        public List<string> visitedOperativeTargets;
        /// <summary> The UI Tutorials the player has seen </summary>
        public List<string> seenUITutorials;
        /// <summary> True if the player has answered to the Hey Scientist question, show Tutorial </summary>
        public bool showTutorialAnswered;
        /// <summary> Should we need to show the tutorial on level start until player has answer to Hey Scientists question of should we simply not show it? </summary>
        public bool showTutorial;
        
        public HashSet<string> discoveredLocations;

        public int coins;

        public HashSet<string> purchasedCollectibles;
        public int cheapestCollectiblePrice;

        public string lastLevelName;

        public int introIsWatched;
        public int outroIsWatched;

        /// <summary>
        /// Constructor, default values are setted for all the variables of the user.
        /// </summary>
        public Slot(string n)
        {
            name = n == null ? defaultPlayerName : n;
            showHints = defaultShowHints;
            difficulty = defaultDifficulty;
            
            if (M.MM.LevelSheet.rows.ContainsKey(defaultLevel))
            {
                currentLevel = defaultLevel;
            }
            achievements = new Dictionary<string, int>();
            seenAchievements = new List<string>();
            unlockedAchievements = new List<string>();
            trophies = new List<int>();
            levels = new Dictionary<string, LevelData>();
            visitedOperativeTargets = new List<string>();
            seenUITutorials = new List<string>();
            discoveredLocations = new HashSet<string>();
            purchasedCollectibles = new HashSet<string>();
            cheapestCollectiblePrice = 999;
            showTutorial = false;
            showTutorialAnswered = false;
            introIsWatched = 0;
            outroIsWatched = 0;
            
            coins = 0;
            
            // Cutscene rows of type "CS" get no LevelData. currentLevel falls back to the first
            // non-CS row only when defaultLevel is not in the sheet. lastLevelName ends as the
            // last non-CS row in key order.
            foreach (string level in M.MM.LevelSheet.rows.Keys)
            {
                if(M.MM.LevelSheet.rows[level].type == "CS") continue;
               
                if(currentLevel == null) currentLevel = level;

                LevelData data = new LevelData();
                levels.Add(level, data);

                lastLevelName = level;
            }

            // Unlock first leve;
            if (currentLevel != null && currentLevel != "" && levels.ContainsKey(currentLevel))
            {
                // Only the starting level begins unlocked. Later levels unlock through
                // SetCurrentLevel.
                levels[currentLevel].unlocked = true;
            }
        }

        public string TranslateToJSON()
        {
            JSONSerializationMethods methods = new JSONSerializationMethods();
            methods.AppendBeginObject();
            methods.AppendVariable("name", methods.RemoveEscapeChars(name));
            methods.AppendContinue();
            methods.AppendVariable("showHints", showHints);
            methods.AppendContinue();
            methods.AppendVariable("difficulty", difficulty);
            methods.AppendContinue();
            methods.AppendVariable("currentLevel", currentLevel);
            methods.AppendContinue();
            methods.AppendVariable("coins", coins);
            methods.AppendContinue();
            methods.AppendVariable("visitedOperativeTargets", visitedOperativeTargets.ToArray());
            methods.AppendContinue();
            methods.AppendVariable("seenUITutorials", seenUITutorials.ToArray());
            methods.AppendContinue();
            // HashSet has no defined order, so the order of the saved array can differ between
            // saves.
            string[] discoveredLocationsList = new string[discoveredLocations.Count];
            discoveredLocations.CopyTo(discoveredLocationsList);
            methods.AppendVariable("discoveredLocations", discoveredLocationsList);
            methods.AppendContinue();
            string[] purchasedCollectiblesList = new string[purchasedCollectibles.Count];
            purchasedCollectibles.CopyTo(purchasedCollectiblesList);
            methods.AppendVariable("purchasedCollectibles", purchasedCollectiblesList);
            methods.AppendContinue();
            methods.AppendVariable("introIsWatched", introIsWatched);
            methods.AppendContinue();
            methods.AppendVariable("outroIsWatched", outroIsWatched);
            methods.AppendContinue();
            methods.AppendVariable("cheapestCollectiblePrice", cheapestCollectiblePrice);
            methods.AppendContinue();
            methods.AppendVariable("achievements", achievements);
            methods.AppendContinue();
            methods.AppendVariable("seenAchievements", seenAchievements.ToArray());
            methods.AppendContinue();
            methods.AppendVariable("unlockedAchievements", unlockedAchievements.ToArray());
            methods.AppendContinue();
            methods.AppendVariable("trophies", trophies.ToArray());
            methods.AppendContinue();
            // Dictionary<string, LevelData> cannot be passed where Dictionary<string,
            // IJSONSerialized> is expected, because generic types are invariant, so the entries
            // are copied.
            Dictionary<string, IJSONSerialized> levelsDictionary = new Dictionary<string, IJSONSerialized>();
            foreach (var level in levels)
            {
                levelsDictionary.Add(level.Key, level.Value);
            }
            methods.AppendVariable("levels", levelsDictionary);
            methods.AppendEndObject();
            return methods.GetCurrentString();
        }

        public string Encode()
        {
            return TranslateToJSON();
        }

        public void Decode(string data)
        {
            IDictionary<string, object> jsonDict = C.DeserializeJson(data);
            Dictionary<string, object> levelsData = null;
            Dictionary<string, object> achievementsData = null;

            if (jsonDict != null)
            {
                name = C.GetValue(jsonDict, "name", defaultPlayerName);
                currentLevel = C.GetValue(jsonDict, "currentLevel", defaultLevel);
                showHints = C.GetValue(jsonDict, "showHints", defaultShowHints);
                difficulty = C.GetValue(jsonDict, "difficulty", defaultDifficulty);
                seenAchievements = C.GetListWhithValuesOf<string>(jsonDict, "seenAchievements");
                unlockedAchievements = C.GetListWhithValuesOf<string>(jsonDict, "unlockedAchievements");
                trophies = C.GetListWhithValuesOf<int>(jsonDict, "trophies");
                visitedOperativeTargets = C.GetListWhithValuesOf<string>(jsonDict, "visitedOperativeTargets");
                seenUITutorials = C.GetListWhithValuesOf<string>(jsonDict, "seenUITutorials");
                discoveredLocations = new HashSet<string>(C.GetListWhithValuesOf<string>(jsonDict, "discoveredLocations"));
                purchasedCollectibles = new HashSet<string>(C.GetListWhithValuesOf<string>(jsonDict, "purchasedCollectibles"));
                cheapestCollectiblePrice= C.GetValue(jsonDict, "cheapestCollectiblePrice", 999);
                coins = C.GetValue(jsonDict, "coins", 0);
                introIsWatched = C.GetValue(jsonDict, "introIsWatched", 0);
                outroIsWatched = C.GetValue(jsonDict, "outroIsWatched", 0);

                levelsData = C.GetValue<Dictionary<string, object>>(jsonDict, "levels", null);
                achievementsData = C.GetValue(jsonDict, "achievements", new Dictionary<string, object>());
            }
            // When the save has a levels entry, it replaces the level table. Sheet levels
            // absent from the save are added back with default data.
            if (levelsData != null)
            {
                // Replace all levels with the decoded ones.
                levels.Clear();
                foreach(var level in levelsData)
                {
                    LevelData levelData;
                    try
                    {
                        levelData = new LevelData();
                        // A level entry that fails the cast is logged and skipped, so the other
                        // levels still load.
                        levelData.Decode(level.Value as IDictionary<string, object>);
                        levels.Add(level.Key, levelData);
                    }
                    catch (InvalidCastException e)
                    {
                        Debug.LogError(string.Format("Error casting LevelData{0}", e.Message));
                    }
                } 
                foreach (string level in M.MM.LevelSheet.rows.Keys)
                {
                    if (M.MM.LevelSheet.rows[level].type == "CS" || levels.ContainsKey(level)) continue;
                    levels.Add(level, new LevelData());
                }
            }

            // Initialize achievements dictionary, check if there are any new achievements compared to what was save to player prefs.
            if (achievements != null)
            {
                // Achievements are rebuilt from the configs. Saved scores whose type is not in
                // either config are dropped, and new config types start at 0.
                achievements.Clear();

                if (M.CFG.achievementConfig != null)
                    foreach (Achievement achievement in M.CFG.achievementConfig.achievements)
                    {
                        if (!achievements.ContainsKey(achievement.Type))
                        {
                            if (achievementsData != null && achievementsData.ContainsKey(achievement.Type))
                            {
                                int score = Convert.ToInt32(achievementsData[achievement.Type]);
                                achievements.Add(achievement.Type, score);
                            }
                            else achievements.Add(achievement.Type, 0);
                        }
                    }

                if (M.CFG.storyAchievementsConfig != null)
                    foreach (StoryAchievement achievement in M.CFG.storyAchievementsConfig.storyAchievements)
                    {
                        // A type already added from the regular config is skipped here, so it
                        // keeps its first value.
                        if (!achievements.ContainsKey(achievement.Type))
                        {
                            if (achievementsData != null && achievementsData.ContainsKey(achievement.Type))
                            {
                                int score = Convert.ToInt32(achievementsData[achievement.Type]);
                                achievements.Add(achievement.Type, score);
                            }
                            else achievements.Add(achievement.Type, 0);
                        }
                    }
            }
        }
        public string GetDefaultLevelName()
        {
            return defaultLevel;
        }
    }

    #endregion Class Definition

    #region Variables
    /// <summary> The list of slots, containing all preferences for each one of the player </summary>
    private List<Slot> slots = new List<Slot>();
    /// <summary> The current version of the save system </summary>
    private string version = "1";
    /// <summary> Index of the selected slot </summary>
    private int selectedSlot;

    /// <summary> Is used for displaying the relevant translations in the locationEntryWindow</summary>
    private string _locationTransitionTo = "";
    private string _locationTransitionFrom = "";

    /// <summary> Maximum number of slots </summary>
    private int maxSlots = 4;
    /// <summary> Used to turn off the Intro Tutorial </summary>
    private bool firstLaunch = true;

    #endregion Variables
    
    /// <summary>
    /// <b>Class Constructor</b><br />
    /// Initialize the profile with empty values, and if there is an available
    /// saved profile it will be loaded into the profile
    /// </summary>
    public PlayerProfile()
    {
        InitSlots();

        // The key defaults to 1 when it is absent, so a device with no saves counts as a first
        // launch.
        firstLaunch = PlayerPrefs.GetInt("FIRST_LAUNCH_KEY", 1) == 1;
        for (int r = 0; r < maxSlots; r++)
        {
            string slotData = PlayerPrefs.GetString("PlayerProfile" + r, "");
            // Slot 0 is always decoded, even with no saved data. An empty string leaves the
            // constructor defaults in place, because Decode only reads fields when it gets a
            // dictionary.
            if (slotData != "" || r == 0)
            {
                // Add slots>
                if (r >= slots.Count)
                {
                    var addSlot = new Slot(null);
                    slots.Add(addSlot);
                }

                slots[r].Decode(slotData);
            }
        }
    }

    /// <summary>
    /// Saves the current player preferences for all slots and the global settings
    /// </summary>
    /// <param name="cleanFirst">If the slots' player prefs should be cleared first - it should be done whenever a slot changes otherwise there would be memory leakage.</param>
    public void Save(bool cleanFirst = false)
    {
        // Only keys 0..Count-1 are written below, so after a slot is removed, the key of the old
        // last index would stay and be reloaded by the constructor: the slot keys are cleared.
        if (cleanFirst) 
            for (int r = 0; r < maxSlots; r++)
                PlayerPrefs.DeleteKey("PlayerProfile" + r);
        PlayerPrefs.SetString("version", version);
        PlayerPrefs.SetInt("selectedSlot", selectedSlot);
        PlayerPrefs.SetInt("FIRST_LAUNCH_KEY", firstLaunch ? 1 : 0);
        for (int i = 0; i < slots.Count; i++)
        {
            PlayerPrefs.SetString("PlayerProfile" + i, slots[i].Encode());
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Remove the slot from the slots list
    /// </summary>
    /// <param name="slotIndex">The index of the slot to erase</param>
    public void DeleteSlot(int slotIndex)
    {
        // Create a default slot if this was the only one
        if (slots.Count == 1)
        {
            // With one slot, a blank slot is added first. The recursive call then sees two slots
            // and removes index 0, so the list never becomes empty.
            M.PP.AddSlot("#blank_slot_name");
            DeleteSlot(0); // Remove old slot.
            // Open the player naming dialog
            M.UI.changeProfilePopup.Close();
            M.UI.newProfilePopup.Open();
        }
        else if (slotIndex < slots.Count)
        {
            slots.RemoveAt(slotIndex);
        }

        Save(true);
        // When the removed slot was the last index, selectedSlot now points one past the end, so
        // the new last slot is selected instead, read back from what was just saved, and the
        // selection is saved.
        if (slots.Count == selectedSlot)
        { 
            SelectLastSlot();
            Save();
        }
    }

    /// <summary>
    /// Clears all slot data and puts the profile to initial state
    /// </summary>
    public void ResetAll()
    {
        InitSlots();
        Save(true);
    }

    /// <summary>
    /// Selects the slot by slotIndex and puts the current preferences from the slot to play <br />
    /// It also checks if there are new achievements that were not in the PlayerPrefs before and adds them
    /// </summary>
    /// <param name="slotIndex">The index of the slot to select</param>
    public void SelectSlot(int slotIndex)
    {
        if (slotIndex < slots.Count)
        {
            // This reloads the slot from what was last saved, so unsaved in-memory changes to that
            // slot are replaced. An index at or beyond Count is ignored.
            var storedValue = PlayerPrefs.GetString("PlayerProfile" + slotIndex, "");
            slots[slotIndex].Decode(storedValue);

            selectedSlot = slotIndex;

            // Load achievements
            if (M.CFG.achievementConfig.Initialized)
                M.CFG.achievementConfig.LoadAchievements();

            if (M.CFG.storyAchievementsConfig.Initialized)
                M.CFG.storyAchievementsConfig.LoadAchievements();

            M.EM.OnPlayerProfileSelected(GetCurrentName());
        }
    }

    public bool IsFirstLaunch()
    {
        return firstLaunch;
    }

    public void NotFirstLaunch()
    {
        firstLaunch = false;
    }

    /// <summary>
    /// Short-hand method for selecting the latest slot
    /// </summary>
    public void SelectLastSlot()
    {
        SelectSlot(slots.Count - 1);
    }

    /// <summary>
    /// Used for adding an entry to the levels dictionary in the current selected slot
    /// </summary>
    /// <param name="level">Name of the level</param>
    public void AddLevelData(string level)
    {
        LevelData levelData = new LevelData();
        slots[selectedSlot].levels.Add(level, levelData);
    }

    /// <summary>
    /// Adds a new slot
    /// </summary>
    /// <param name="name">The name for the slot</param>
    public void AddSlot(string name)
    {
        if (slots.Count < maxSlots)
        {
            slots.Add(new Slot(name));
        }
    }

    /// <summary>
    /// Clears all slot data and puts the slots to initial state
    /// </summary>
    void InitSlots()
    {
        slots.Clear();
        slots.Add(new Slot(null));
    }

    /// <summary>
    /// Gets the LevelData from the current slot using the level name
    /// </summary>
    /// <returns>The LevelData for the specified level if present</returns>
    /// <param name="level">The name of the level to search LevelData for</param>
    public LevelData GetLevelData(string level)
    {
        var slot = slots[selectedSlot];
        LevelData levelData;
        if (!slots[selectedSlot].levels.TryGetValue(level, out levelData))
        {
            return null;
        }
        return levelData;
    }

    /// <summary>
    /// Gets the current-slot's set level
    /// </summary>
    /// <returns>The current level.</returns>
    public string GetCurrentLevel()
    {
        return slots[selectedSlot].currentLevel;
    }

    public string GetCurrentName()
    {
        // This guards the empty list, while the other accessors index slots directly.
        if (slots.Count > 0)
        {
            return slots[selectedSlot].name;
        }
        else
        {
            return "";
        }
    }

    public void SetCurrentName(string name)
    {
        slots[selectedSlot].name = name;
    }

    /// <summary>
    /// Stores the current level of the slot.
    /// </summary>
    /// <param name="nextLevel">Next level.</param>
    public void SetCurrentLevel(string nextLevel)
    {
        Slot slot = slots[selectedSlot];
        slot.currentLevel = nextLevel;
        if(slot.levels.ContainsKey(nextLevel))
            slot.levels[nextLevel].unlocked = true;
    }

    /// <summary>
    /// Gets the showHint state from the current profile
    /// </summary>
    /// <returns><c>true</c>, if currently enabled, <c>false</c> otherwise.</returns>
    public bool GetCurrentShowHints()
    {
        return slots[selectedSlot].showHints;
    }

    /// <summary>
    /// Sets if the hints should be shown
    /// </summary>
    /// <param name="value">If the check should be accounted, <c>true</c> activate hints otherwise, false</param>
    public void SetCurrentShowHints(bool value)
    {
        slots[selectedSlot].showHints = value;
        Save();
    }

    /// <summary>
    /// Gets the difficulty.
    /// </summary>
    /// <returns>The difficulty.</returns>
    public int GetCurrentDifficulty()
    {
        return slots[selectedSlot].difficulty;
    }

    /// <summary>
    /// Sets the game difficulty.
    /// </summary>
    /// <param name="diff">Difficulty. 0 = Easy, 1 = Normal, 2 = Hard</param>
    public void SetCurrentDifficulty(int diff)
    {
        slots[selectedSlot].difficulty = diff;
    }

    public bool GetCurrentShowTutorial(out bool showTutorial)
    {
        // The return value says whether the question was answered. The out value is the chosen
        // answer and is meaningful only when it returns true.
        showTutorial = slots[selectedSlot].showTutorial;
        return slots[selectedSlot].showTutorialAnswered;
    }


    public void SetCurrentShowTutorial(bool showTutorial)
    {
        slots[selectedSlot].showTutorial = showTutorial;
        // Setting the choice also marks the question as answered.
        slots[selectedSlot].showTutorialAnswered = true;
    }

    /// <summary>
    /// Used to get the names of all the slots
    /// </summary>
    /// <returns>List of slots names</returns>
    public string[] GetSlotsNames()
    {
        string[] names = new string[slots.Count];
        for (int i = 0; i < slots.Count; i++)
        {
            names[i] = slots[i].name;
        }
        return names;
    }

    /// <summary>
    /// Gets the number of the active slots
    /// </summary>
    /// <returns>The slots count</returns>
    public int GetSlotsCount()
    {
        return slots.Count;
    }

    /// <summary>
    /// Checks if there are available slots to create a new one
    /// </summary>
    /// <returns><c>true</c>, if there are available slots <c>false</c> otherwise</returns>
    public bool AvailableSlots()
    {
        return slots.Count < maxSlots;
    }

    /// <summary>
    /// Checks if a level was unlocked
    /// </summary>
    /// <param name="levelName">Name of the level to check</param>
    /// <returns><c>true</c> for sure (if exists) <c>false</c> otherwise</returns>
    public bool IsLevelUnlocked(string levelName)
    {
        return slots[selectedSlot].levels.ContainsKey(levelName) && slots[selectedSlot].levels[levelName].unlocked;
    }

    /// <summary>
    /// Checks if a level has been completed
    /// </summary>
    /// <returns><c>true</c> for sure (if exists) <c>false</c> otherwise</returns>
    /// <param name="levelName">Name of the level to check</param>
    public bool IsLevelCompleted(string levelName)
    {
        return slots[selectedSlot].levels.ContainsKey(levelName) && slots[selectedSlot].levels[levelName].completed;
    }

    /// <summary>
    /// Given a level name returns the next level order in which progress to the next level must be created <br/>
    /// This shortcut method is also used in MenuScript
    /// </summary>
    /// <param name="currentLevelName">Name of the level you want to find out the subsequent level from</param>
    public string GetNextLevel(string currentLevelName)
    {
        return GetOffsetLevel(currentLevelName, 1);
    }
    /// <summary>
    /// Get the previous level in the campaign
    /// </summary>
    /// <param name="currentLevelName">Current level you are in</param>
    public string GetPreviousLevel(string currentLevelName)
    {
        return GetOffsetLevel(currentLevelName, -1);
    }

    public string GetOffsetLevel(string currentLevelName, int offset)
    {
        string nextLevel = "";
        List<string> levels = new List<string>();
        foreach (string name in M.MM.LevelSheet.rows.Keys)
        {
            levels.Add(name);
        }
        // The order here is the key order of the level sheet and includes "CS" rows. An unknown
        // name gives index -1, so an offset of 1 returns the first row. For example, with rows
        // 0_1, 1_1 and 1_2, next of 1_1 is 1_2 and previous of 0_1 is "".
        int index = Array.FindIndex(levels.ToArray(), l => l == currentLevelName);
        if (index + offset < levels.Count && index + offset >= 0)
        {
            nextLevel = levels[index + offset];
        }
        return nextLevel;
    }

    public string GetLevelByNumber(int levelNumber)
    {
        // Names starting with "0_" are skipped, and levelNumber is 1-based. For example, with rows
        // 0_1, 1_1 and 1_2, number 2 gives 1_2 and number 3 gives "".
        List<string> levels = new List<string>();
        foreach (string name in M.MM.LevelSheet.rows.Keys)
        {
            if (name.StartsWith("0_")) continue;
            else levels.Add(name);
        }
        if (levels.Count > levelNumber - 1)
        {
            return levels[levelNumber - 1];
        }
        else return "";
    }
    
    /// <summary>
    /// Returns the number of this level.
    /// </summary>
    public int GetLevelNumber(string levelName)
    {
        // This counts 1-based and skips "0_" rows, matching GetLevelByNumber. In the example, 1_2
        // gives 2, and an unknown name gives -1.
        int levelNumber = 0;
        foreach (string name in M.MM.LevelSheet.rows.Keys)
        {
            if (name.StartsWith("0_")) continue;
            levelNumber++;
            if (name == levelName)
                return levelNumber;
        }
        return -1;
    }
    /// <summary>
    /// Attempts to mark a level as completed, if achieved the goal<br />
    /// Also unlocks the next level and records the best score
    /// </summary>
    /// <param name="levelName">Name of the level</param>
    public void CompleteLevel(string levelName, bool forceComplete = false)
    {
        if (!slots[selectedSlot].levels.ContainsKey(levelName))
        {
            return;
        }

        LevelData levelData = slots[selectedSlot].levels[levelName];

        bool firstComplete = false;

        // No, it is not possible to uncomplete a level
        if (!levelData.completed && levelData.stars[0] >= 0 || forceComplete)
        {
            levelData.completed = true;
            firstComplete = true;

            // A completed level holds at least one star at index 0.
            if (levelData.stars[0] < 1)
                levelData.stars[0] = 1; // Give minimum 1 star.
        }

        // Test this on current level to be sure it hasnt been unlocked before.
        // Then get the next one.
        string nextLevel = GetNextLevel(levelName);
        // For the last level, nextLevel is "" and no next level is set.
        if (nextLevel != "" && !IsLevelUnlocked(nextLevel) && levelData.completed)
        {
            SetCurrentLevel(nextLevel);
            // We only want to have the location transition windows if we're heading to a new location.
            // Remember that the first part of the name denotes the location, like "1_1"
            if (levelName.Split('_')[0] != nextLevel.Split('_')[0])
            {
                _locationTransitionFrom = levelName;
                _locationTransitionTo = nextLevel;
            }
        }

        if (M.GM.score > levelData.bestScore)
            levelData.bestScore = M.GM.score;

        HandleHintAutoDisable(levelName, firstComplete);

        Save();
        M.EM.OnLevelComplete(levelName, firstComplete, M.GM.CoinsEarned);
    }

    private void HandleHintAutoDisable(string levelName, bool firstComplete)
    {

        // Hints are turned off only on the first completion of the configured level, so replays do
        // not turn them off again after the player re-enables them.
        if (!firstComplete) return;
        if (M.CFG.mainConfig.DisableHintsAfterCertainLevel && M.CFG.mainConfig.LastLevelWithHints == levelName)
        {
            SetCurrentShowHints(false);
        }
    }

    /// <summary>
    /// Updates the stage medals for the level, and returns if a certain medal is new
    /// </summary>
    /// <param name="levelName">Current level</param>
    public bool[] HandleScore(string levelName, out int coinsCount)
    {
        coinsCount = 0;
        var levelData = slots[selectedSlot].levels[levelName];
        bool[] newItems = new bool[5];
        // Indices 0-2 of newItems are the stars, index 3 is the critter and index 4 is the
        // diamond. A star pays a coin only the first time it is reached, not when it is raised to
        // a higher difficulty.
        for (int i = 0; i < levelData.stars.Count; i++)
        {
            bool isFirstTime = levelData.stars[i] < 0;
            bool newStar = TrySetStar(levelName, i);
            if (isFirstTime && newStar)
            {
                newItems[i] = true;
                AddCoins(1);
                coinsCount++;
            }
        }

        // Unlike stars, the critter and the diamond add a coin on every call where they are found,
        // not only the first time. Only newItems marks whether it is new.
        if (M.GM.CritterFound)
        {
            bool firstTime = levelData.critter < 0;
            levelData.critter = M.GM.currentDifficulty;
            newItems[3] = firstTime;
            coinsCount++;
            AddCoins(1);
        }

        if (M.GM.currentSideObjective != null && M.GM.currentSideObjective.Success)
        {
            bool firstTime = levelData.diamond < 0;
            levelData.diamond = M.GM.currentDifficulty;
            newItems[4] = firstTime;
            coinsCount++;
            AddCoins(1);
            M.EM.OnDiamondEarned(levelName);
        }

        return newItems;
    }

    public void GetLocationTransition(out string from, out string to)
    {
        from = _locationTransitionFrom;
        to = _locationTransitionTo;
    }

    public void ResetLocationTransition()
    {
        _locationTransitionTo = "";
        _locationTransitionFrom = "";
    }

    private bool TrySetStar(string levelName, int starIndex)
    {
        // A star slot holds the highest difficulty it was reached at, and -1 means never reached.
        // It is raised only when the current difficulty is higher. For example, stored 0 and
        // current 1 updates to 1, while stored 1 and current 1 changes nothing.
        if (M.GM.starsReached > starIndex && slots[selectedSlot].levels[levelName].stars[starIndex] < M.GM.currentDifficulty)
        {
            // Not if the level stage is -1, or stage medal is lower than the current stage completed
            slots[selectedSlot].levels[levelName].stars[starIndex] = M.GM.currentDifficulty;
            return true;
        }

        return false;
    }

    public Dictionary<string, LevelData> GetLevels() {
        // This returns the live dictionary, so callers' changes go into the next save.
        return slots[selectedSlot].levels;
    }

    public void VisitOperativeTarget(string otName)
    {
        if (!slots[selectedSlot].visitedOperativeTargets.Contains(otName))
        {
            slots[selectedSlot].visitedOperativeTargets.Add(otName);
        }
    }

    public void DiscoverLocation(string locationName)
    {
        slots[selectedSlot].discoveredLocations.Add(locationName);
        Save();
    }
    public bool IsLocationDiscovered(string locationName)
    {
        return slots[selectedSlot].discoveredLocations.Contains(locationName);
    }

    public List<string> GetVisitedOperativeTargetNames()
    {
        return slots[selectedSlot].visitedOperativeTargets;
    }

    public void SetUnlockAnimationPlayed(string levelName)
    {
        slots[selectedSlot].levels[levelName].unlockAnimationPlayed = true;
        Save();
    }

    public int GetCoins()
    {
        return slots[selectedSlot].coins;
    }
    
    public void AddCoins(int c)
    {
        // Every change saves immediately, so HandleScore writes PlayerPrefs once per coin.
        slots[selectedSlot].coins += c;
        Save();
    }

    public void SpendCoins(int c)
    {
        AddCoins(-c);
    }

    public void PurchaseCollectible(string collectibleName)
    {
        slots[selectedSlot].purchasedCollectibles.Add(collectibleName);
        Save();
    }

    public HashSet<string> GetPurchasedCollectibles()
    {
        return slots[selectedSlot].purchasedCollectibles;
    }

    public void UnlockAchievement(string type)
    {
        slots[selectedSlot].unlockedAchievements.Add(type);
        Save();
    }

    public Dictionary<string, int> GetAchievements()
    {
        return slots[selectedSlot].achievements;
    }

    /// <summary>
    /// Achievement types which are currently scored and seen.
    /// </summary>
    /// <param name="includeStory"></param>
    public List<string> GetSeenAchievements(bool includeStory = true)
    {
        if (includeStory)
            return slots[selectedSlot].seenAchievements;
        else
        {
            List<string> filtered = new List<string>();
            foreach (var achievement in slots[selectedSlot].seenAchievements)
            {
                // Story achievements are recognised by a type name prefix of the StoryAchievement
                // class name.
                if (!achievement.StartsWith(typeof(StoryAchievement).ToString()))
                    filtered.Add(achievement);
            }

            return filtered;
        }
    }

    /// <summary>
    /// Achievement types which are currently scored and unlocked.
    /// </summary>
    /// <param name="includeStory"></param>
    public List<string> GetUnlockedAchievements(bool includeStory = true)
    {
        if (includeStory)
            return slots[selectedSlot].unlockedAchievements;
        else
        {
            List<string> filtered = new List<string>();
            foreach (var achievement in slots[selectedSlot].unlockedAchievements)
            {
                if (!achievement.StartsWith(typeof(StoryAchievement).ToString()))
                    filtered.Add(achievement);
            }

            return filtered;
        }
    }

    public void OnAchievementSeen(string type)
    {
        slots[selectedSlot].seenAchievements.Add(type);
        Save();
    }

    public void AddAchievementScore(string type, int score)
    {
        // The += indexer requires the type to be present already. Types from the configs are
        // present after Decode.
        slots[selectedSlot].achievements[type] += score;
    }

    public void SetAchievementScore(string type, int score)
    {
        slots[selectedSlot].achievements[type] = score;
    }

    public Slot GetSelectedSlot()
    {
        return slots[selectedSlot];
    }

    public void ResetCoins()
    {
        slots[selectedSlot].coins = 0;
        Save();
    }

    public string GetDefaultLevelName()
    {
        return slots[selectedSlot].GetDefaultLevelName();
    }

    public string GetLastLevel()
    {
        return slots[selectedSlot].lastLevelName;
    }

    public void SetCutsceneAsWatched(string levelName, LevelManager.TimelineType timelineType, int state, int lastStepNumber)
    {
        // Watch states are 0, 1 and 2 and only ever increase. Levels 0_1 and 0_2 use the slot-wide
        // fields. A lower state for 0_1 or 0_2 falls through to the later checks.
        if (levelName == "0_1" && state > slots[selectedSlot].introIsWatched) // only make the state bigger
            slots[selectedSlot].introIsWatched = state;
        else if (levelName == "0_2" && state > slots[selectedSlot].outroIsWatched) // only make the state bigger
            slots[selectedSlot].outroIsWatched = state;
        else if (M.MM.LevelSheet.rows[levelName].type != "CS")
        {
            // GetLevelData returns null for a name not in the selected slot's levels.
            var levelData = GetLevelData(levelName);
            if (timelineType == LevelManager.TimelineType.Intro && state > levelData.introWatched)
            {
                levelData.introWatched = state;
            }
            else if (timelineType == LevelManager.TimelineType.Outro && state > levelData.outroWatched)
            {
                levelData.outroWatched = state;
            }
        }
        
        Save();
        M.EM.OnCutsceneWatched(levelName, timelineType, state, lastStepNumber);
    }

    public int GetCheapestCollectiblePrice()
    {
        return slots[selectedSlot].cheapestCollectiblePrice;
    }

    public void SetCheapestCollectiblePrice(int value)
    {
        slots[selectedSlot].cheapestCollectiblePrice = value;
        Save();
    }

    public void SetSeenUITutorial(string tutorialID)
    {
        // dont display the same twice.
        if (slots[selectedSlot].seenUITutorials.Contains(tutorialID)) return;
        // Duplicates are prevented here, but not in OnAchievementSeen or UnlockAchievement.
        slots[selectedSlot].seenUITutorials.Add(tutorialID);
        Save();
    }

    public List<string> GetSeenUITutorials()
    {
        return slots[selectedSlot].seenUITutorials;
    }

    public string GetLevelType(string levelName)
    {
        return M.MM.LevelSheet.rows[levelName].type;
    }
}
