using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// Map controller: opens the location for the current level and plays the chapter transitions and
/// location discovery.
/// </summary>
public class GroupLocationLevelMenu : MonoBehaviour
{
    [HideInInspector]
    public LocationMarker[] locations;
    [HideInInspector]
    public LocationMarker openedLocation;

    [HideInInspector]
    public LocationMarker locationToOpenAfterTransition;
    [HideInInspector]
    private LocationMarker transitionStartLocation;

    public void Init(MainManager.ContentType sourceContent)
    {
        // Commit this class to main UI class
        M.UI.groupLocationLevelMenu = this;

        // Clear up state variables
        locations = transform.GetComponentsInChildren<LocationMarker>();
        Dictionary<string, PlayerProfile.LevelData> levelInfo = M.PP.GetLevels();
        openedLocation = null;

        // Init all locations before anything
        // NOTE: Completing this procedure after this point can result in errors, since all the locations are in place
        for (int i = 0; i < locations.Length; i++)
        {
            // Every marker must be initialised before the loop below, because it completes,
            // activates or updates other markers.
            locations[i].Init();
        }

        LocationMarker prev = null;
        LocationMarker transitionEndLocation = null;
        transitionStartLocation = null;
        string offset = "";

        // For each location, levels chapter_1, chapter_2 and so on are walked until a name is
        // missing from the profile.
        for (int i = 0; i < locations.Length; i++)
        {
            LocationMarker location = locations[i];
            // The transition start marker was already set up by an earlier iteration and must keep
            // its transition state.
            if (location == transitionStartLocation) continue;

            // Parsing strips leading zeros, so location "03_x" gives chapter "3" and level names
            // like "3_1".
            string chapter = int.Parse(location.location.Split('_')[0]).ToString();
            string index = "";
            LocationMarker locationToOpen = location;
            bool done = false;
            for (int j = 1; !done; j++)
            {
                // Increase index in row if possible
                index = j.ToString();

                string levelName = chapter + "_" + index;

                if (levelInfo.ContainsKey(levelName))
                {
                    if (levelName == M.PP.GetCurrentLevel())
                    {
                        // Current active level
                        // Declare in proper priority what to open
                        locationToOpen = location;
                        bool displayedFromGameplay = sourceContent == MainManager.ContentType.GamePlay;
                        locationToOpen = GetLocationToOpen(levelName, displayedFromGameplay);
                        if (locationToOpen == null)
                        {
                            locationToOpen = location;
                        }

                        done = true;

                        string transitionLevel, fallbackLevel;
                        M.PP.GetLocationTransition(out transitionLevel, out fallbackLevel);

                        // This is necessary due to transition handling through M.UI.preservedPopup
                        if (transitionLevel != "" && fallbackLevel != "")
                        {
                            M.PP.ResetLocationTransition();
                        }

                        // Store openedLocation for further use
                        openedLocation = locationToOpen;
                        
                        // Get level data
                        LevelSheet.LevelSheetData data = displayedFromGameplay ?
                            M.MM.LevelSheet.rows[M.LM.LevelID] :
                            M.MM.LevelSheet.rows[M.PP.GetCurrentLevel()];

                        if (data.type == "" || data.type == "TM")
                        {
                            // Open new location
                            // NOTE: We should mostly open LocationMarker coming from Gameplay | M.GM.seenSummary
                            // NOTE: For example: to prevent player from seeing unnecessary transition animations when opening Map
                            locationToOpen.Open(displayedFromGameplay);
                        }
                        else
                        {
                            if (data.type == "ML")
                            {
                                // Check if this is really our MyLocation
                                locationToOpen = GetLocationByLevel(levelName, 0);

                                // If we just came from gameplay (inside of this Mystery). Else, we opened this Map scene from LevelMenu
                                if ((M.LM.LevelID != null && M.LM.LevelID != "" && M.LM.LevelID != levelName) || (M.LM.LevelID == levelName && M.PP.GetLevelData(levelName).completed))
                                {
                                    // For a completed mystery, the transition goes from the
                                    // mystery's own location (offset 0) to the next one (+1).
                                    // Otherwise it goes from the previous one (-1) to the
                                    // mystery's (0).
                                    int t1 = M.PP.GetLevelData(data.level).completed ? 0 : -1;
                                    int t2 = M.PP.GetLevelData(data.level).completed ? 1 : 0;

                                    #region Transition

                                    // We just came into location, as a result of mystery
                                    transitionStartLocation = GetLocationByLevel(data.level, t1);
                                    transitionEndLocation = GetLocationByLevel(data.level, t2);
                                    offset = M.PP.GetOffsetLevel(levelName, t2);

                                    // Open from early
                                    transitionStartLocation.Complete();

                                    // Make transition beginning with shown "h-mark"
                                    transitionStartLocation.ShowState(LocationMarker.State.Selected, true);

                                    // If we dont specify, we just update locations (not necessary in case of transition)
                                    if (location != transitionStartLocation) { location.UpdateState(); }

                                    // Allow OnClicks after we came from somewhere (popup)
                                    locationToOpen.Activate();

                                    #endregion
                                } else if (M.LM.LevelID == null || M.LM.LevelID == "" || M.LM.LevelID == levelName)
                                {
                                    // Opening the map again inside the same mystery makes start
                                    // and target the same marker, so no chapter transition is
                                    // played.
                                    transitionStartLocation = locationToOpen;
                                    location = locationToOpen;
                                    locationToOpenAfterTransition = locationToOpen;

                                    // We opened this map from level menu - show us 'h-mark'
                                    // This is a case of transition happening inside one mystery location
                                    if (M.LM.LevelID == levelName)
                                    {
                                        HideUninvolvedLocations(transitionStartLocation, locationToOpenAfterTransition);
                                    }

                                    locationToOpen.OpenML(levelName, true);
                                    location.DisplayMLIcon(levelName);
                                }
                            }
                        }

                        // This is just a failsafe for case where somehow transition is missing here
                        if (transitionStartLocation == null && locationToOpen.type != LocationMarker.Type.mysteryLocation)
                        {
                            locationToOpen.Activate();
                        }

                        prev = locationToOpen;
                        // The transition start marker is left alone so the transition keeps the
                        // state it set.
                        if (location != transitionStartLocation)
                        {
                            location.UpdateState();
                        }
                    }
                    else if (levelInfo[levelName].unlocked && location != prev)
                    {
                        // We did not open this Map right after we ended a level
                        // Visually complete all previous levels
                        location.Complete();
                    }
                    else if (location != transitionStartLocation)
                    {
                        // Show last opened location even after being complete
                        location.UpdateState();
                    }
                }
                else
                {
                    done = true;
                    break;
                }
            }
        }

        // After all Map stuff is done - apply transition if necessary
        if (transitionStartLocation != null && transitionEndLocation != null)
        {
            // This will do all transition visuals if possible
            // NOTE: M.GM.seenSummary | Player completed this level
            if (!TryPlayTransitionAnimation(transitionStartLocation, transitionEndLocation, offset))
            {
                transitionEndLocation.OnTransitionAnimationEnd();
            }
        }

        // Actualize our popup scale state
        if (openedLocation != null)
        {
            if (M.UI.mapMenu.locationPopup.isOpen)
            {
                openedLocation.ShowState(LocationMarker.State.Selected, false);
            }
        }
    }

    /// <summary>
    /// Trigger names have the form "from_&lt;chapter&gt;_to_&lt;chapter&gt;", for example
    /// "from_02_to_03". The method returns false when the controller has no such trigger.
    /// </summary>
    public bool TryPlayTransitionAnimation(LocationMarker from, LocationMarker to, string levelName)
    {
        HideUninvolvedLocations(from, to);

        if (to.type == LocationMarker.Type.timeManagement)
            to.DisplayMLIcon(levelName);

        if (from.type == LocationMarker.Type.timeManagement)
            from.DisplayMLIcon(M.PP.GetPreviousLevel(levelName));

        string f = from.location.Split('_')[0];
        string t = to.location.Split('_')[0];
        string tName = "from_" + f + "_to_" + t;

        // Needed for smooth transition - leftovers from popup.UnlockNextLevel which happens before this
        // It resets local us state inside a popup which makes in esnsible to pre-activate locations to open
        openedLocation = null;

        // Close transition start pivot
        from.Close();
        from.ShowState(LocationMarker.State.Selected, true);

        // Play transition between locations
        Animator animator = GetComponent<Animator>();
        bool transitionAnimationExists = false;
        // The target must be active during the animation, even though HideUninvolvedLocations may
        // have hidden it earlier.
        to.gameObject.SetActive(true);

        if (animator != null)
        {
            animator.SetTrigger(tName);
            transitionAnimationExists = animator.GetBool(tName);
            locationToOpenAfterTransition = to;
        }

        return transitionAnimationExists;
    }

    public LocationMarker GetLocationToOpen(string levelName, bool displayedFromGameplay = false)
    {
        // Open corresponding location
        LocationMarker targetLocation = GetLocationByLevel(levelName, 0);
        LocationMarker locationToOpen = targetLocation;

        string levelToDecideLocation = levelName;

        // This whole section is made exclusively due to mixing consequences with GetComplete when Player is coming from mystery location
        // In one hand: mystery location completion should trigger open of new section, but should not remove MyLocation altogether

        // Determine if we are going to open via default (targetLocation) or header (prev) location pivot
        if (CheckIfLocationChanged(levelToDecideLocation))
        {
            // After a real level end, the map opens at the location of the level just played
            // rather than the new one, so the transition can run from there.
            if (displayedFromGameplay && transitionStartLocation == null)
            {
                levelToDecideLocation = M.LM.LevelID != null ? M.LM.LevelID : M.PP.GetPreviousLevel(levelToDecideLocation);

                // Null level check
                if (levelToDecideLocation == null || levelToDecideLocation == "")
                {
                    levelToDecideLocation = levelName;
                }

                locationToOpen = GetLocationByLevel(levelToDecideLocation, 0);
                if (locationToOpen == null) { locationToOpen = targetLocation; }
            }
        }

        // One more circumstance for when we want to display chapter header instead of mystery location
        if (displayedFromGameplay)
        {
            // Mystery levels have no chapter header of their own, so the previous level's location
            // is opened instead.
            if (locationToOpen.type == LocationMarker.Type.mysteryLocation || (M.MM.LevelSheet.rows[levelToDecideLocation].type != "" && M.MM.LevelSheet.rows[levelToDecideLocation].type != "TM"))
            {
                locationToOpen = GetLocationByLevel(levelToDecideLocation, -1);
            }
        }

        return locationToOpen;
    }

    /// <summary>
    /// Get location obj according to level parameters
    /// </summary>
    /// <param name="levelName"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public LocationMarker GetLocationByLevel(string levelName, int offset = 0)
    {
        // An empty string means the offset went before the first level.
        string level = M.PP.GetOffsetLevel(levelName, offset);

        // This covers case where we are requesting previous level, while already being on the very first level in the game
        if (level == "") { return null; }

        // Get target chapter
        int chapter = int.Parse(level.Split('_')[0]);
        // Markers are named with a two-digit chapter prefix, so chapter 3 matches "03". The match
        // is StartsWith, so chapter 1 as "01" could also match a longer prefix such as "010" if
        // one existed.
        string pivot = chapter.ToString().PadLeft(2, '0');

        // Get header level marker from chapter
        foreach (LocationMarker marker in locations)
        {
            // All chapters up until 9 are sheet aligned, after that - player has no other option but open header manually
            if (marker.location.StartsWith(pivot))
            {
                return marker;
            }
        }

        return null;
    }

    /// <summary>
    /// Discover new location if any
    /// </summary>
    /// <param name="levelName"></param>
    public void HandleLocationDiscovery(string levelName)
    {
        // Null check
        if (levelName == null || levelName == "")
        {
            return;
        }

        // Make sure correct locations are used
        LocationMarker locationFrom = GetLocationByLevel(levelName, 0);

        // Check for mystery locations or if this is a new chapter level
        if (locationFrom.type == LocationMarker.Type.mysteryLocation || (M.MM.LevelSheet.rows[levelName].type != "" && M.MM.LevelSheet.rows[levelName].type != "TM"))
        {
            locationFrom = GetLocationByLevel(levelName, -1);
        }

        LocationMarker locationTo = GetLocationByLevel(levelName, 1);

        // Avoid overwriting ACTIVE state if player goes back to replay level
        if (locationFrom != locationTo && locationTo.type == LocationMarker.Type.timeManagement)
        {
            if (M.MM.LevelSheet.rows[M.PP.GetNextLevel(levelName)].type == "" || M.MM.LevelSheet.rows[M.PP.GetNextLevel(levelName)].type == "TM")
                StartCoroutine(DiscoverLocation(locationTo, locationFrom));
        }
    }

    private bool CheckIfLocationChanged(string levelName)
    {
        // Only proceed if we end real current level, and not a replay
        string levelToCheck = M.LM.LevelID == "" ? "" : M.PP.GetNextLevel(M.LM.LevelID);
        // A next level that was already completed means this was a replay, so the location is not
        // treated as changed.
        if (levelToCheck.StartsWith("0") || levelToCheck == "" || !M.PP.GetLevelData(levelToCheck).completed)
        {
            LocationMarker locationLastLevel = GetLocationByLevel(levelName, 0);
            LocationMarker locationPreviousLevel = GetLocationByLevel(M.LM.LevelID, 0);

            if (locationPreviousLevel != null && locationPreviousLevel.type == LocationMarker.Type.mysteryLocation)
            {
                locationPreviousLevel = GetLocationByLevel(M.LM.LevelID, -1);
            }
            return locationLastLevel != locationPreviousLevel;
        }

        return false;
    }

    /// <summary>
    /// Control process of location discovery on current level end.
    /// </summary>
    /// <param name="discoveredLocation"></param>
    /// <param name="currentLocation"></param>
    /// <returns></returns>
    public IEnumerator DiscoverLocation(LocationMarker discoveredLocation, LocationMarker currentLocation)
    {
        string current = M.PP.GetCurrentLevel();

        // Close this LocationPopup. This will void popup.locationName for discoveredLocation and force updateState on it
        LocationPopup popup = M.UI.mapMenu.locationPopup;
        popup.Close();
        openedLocation = null;

        // Needed in case of absence of openLocationPivot and unlocking regular campaign level
        popup.UnlockNextLevel(M.PP.GetPreviousLevel(current));

        // Complete current location (visually), max briefly - it was shown as upcoming by locationToShow
        currentLocation.Complete();

        // Show notification, if it is the first level of a new location
        if (current != M.LM.LevelID && current.Split('_')[1] == "1")
        {
            GameObject newLocation = Instantiate(M.UI.newItemPopupPrefab, discoveredLocation.transform.parent);
            newLocation.GetComponentInChildren<Text>().text = M.LANG["ui_new_location"];
            Vector3 pos = discoveredLocation.transform.position;
            newLocation.transform.position = new Vector3(pos.x, pos.y + discoveredLocation.unlockPopupOffset, 0);
        }

        // This should be here because of the need to determine the length of idle animation
        Animator animator = popup.GetComponent<Animator>();
        if (animator != null)
        {
            AnimatorStateInfo clipInfo = animator.GetCurrentAnimatorStateInfo(0);

            // The wait lasts one length of the popup's current state before input is unblocked.
            yield return new WaitForSeconds(clipInfo.length);

            M.UI.buttonBlocker.Hide();
        }

        discoveredLocation.Activate();
    }

    public void OpenMenu(LocationMarker location, bool showLocationPopup)
    {
        // Check for mystery locations
        bool mystery = Array.Exists(locations, l => l.type == LocationMarker.Type.mysteryLocation && l.gameObject.activeSelf);

        LocationPopup popup = M.UI.mapMenu.locationPopup;
        // Clicking the location that is already open does nothing.
        if (popup.gameObject.activeSelf && popup.locationName == location.location) {
            return;
        }

        Animator animator = GetComponent<Animator>();
        if (animator != null) {
            animator.SetTrigger("idle");
        }

        popup.locationName = location.location;
        openedLocation = location;

        // Switch background sprite if needed
        if (location.locationPreviewSprite != null)
        {
            popup.locationPreview.sprite = location.locationPreviewSprite;
        }

        // A preserved popup takes priority, so the location popup isn't opened over it.
        if (showLocationPopup && M.UI.preservedPopup == null) {
            popup.Open();
        }

        // Close all other locations (visually)
        for (int i = 0; i < locations.Length; i++)
        {
            if (locations[i] != location)
            {
                locations[i].Close();
            }
        }

        // Hack: this gets executed after all transition to complete all locations
        // at the time of opening menu from gameplay (barter, mystery) - otherwise out of map + level location pair is not possible
        string lastPlayed = M.PP.GetCurrentLevel();
        // After a mystery, its location is completed and the proper target is activated; this runs
        // after the other markers are closed.
        if (lastPlayed != "" && M.MM.LevelSheet.rows[lastPlayed].type == "ML")
        {
            var loc = GetLocationToOpen(lastPlayed, true);
            if (loc != null)
            {
                var lastLoc = GetLocationByLevel(lastPlayed);
                if (lastLoc != null) { lastLoc.Complete(); }
                loc.Activate();
            }
        }

        // Update state(normal size) for all locations that are there
        foreach (LocationMarker item in locations)
        {
            // Restore name from forced usage in popup.CloseMenu()
            // This will trigger updateMarker if popup is not active
            // And will move label down in case there is no mysterylocation (i.e. no header)
            item.ResetLevelName();

            // Shows every unlocked location as complete - map general state only
            item.UpdateState();
        }
    }

    /// <summary>
    /// Uninvolved markers are hidden and their colliders disabled, so only the two transition
    /// markers can be seen or clicked.
    /// </summary>
    public void HideUninvolvedLocations(LocationMarker fromLocation, LocationMarker toLocation)
    {
        foreach (var location in locations)
        {
            if (location != fromLocation && location != toLocation)
            {
                location.gameObject.SetActive(false);

                Collider c = location.GetComponent<Collider>();
                if (c != null) { c.enabled = false; }
            }
        }
    }

    public void OnTransitionAnimationEnd()
    {
        M.UI.buttonBlocker.Hide();

        // Active state might have been changed by transition animation
        if (locationToOpenAfterTransition != null)
        {
            locationToOpenAfterTransition.OnTransitionAnimationEnd();
            // Cleared so a later animation end doesn't reopen the same location.
            locationToOpenAfterTransition = null;
        }
    }
}
