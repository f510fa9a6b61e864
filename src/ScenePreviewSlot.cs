/*
 * One slot of the scene preview list, holding an intro and an outro button for a level. Init
 * stores the level name and binds both buttons. A click records the timeline type and starts a
 * pulse effect, and OnClickEffectComplete then keeps the popup, plays the level with that timeline
 * and closes the popup. UpdateState sets which parts are visible and what titles they show, from
 * the watch counts, the level sheet type and the loaded miniatures.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class ScenePreviewSlot : MonoBehaviour
{
    public Root.Button introButton;
    public Root.Image introCurtainTm;
    public Root.Image introCurtainMl;
    public Root.Image introLockIcon;
    public Root.Image introMovieIcon;
    public Root.Image introWatchedIcon;
    public Root.Text introTitle;
    public Root.Text introTitleMl;
    public Root.Text introNumberMl;

    public Root.Button outroButton;
    public Root.Image outroCurtainTm;
    public Root.Image outroCurtainMl;
    public Root.Image outroLockIcon;
    public Root.Image outroMovieIcon;
    public Root.Image outroWatchedIcon;
    public Root.Text outroTitle;
    public Root.Text outroTitleMl;
    public Root.Text outroNumberMl;

    /// <summary>
    /// Timeline of the last clicked button; PlayTimeline reads it, so HandleClick must set it
    /// before the effect completes.
    /// </summary>
    private LevelManager.TimelineType _clickedTimelineType;
    private string _levelName;
    
    public string LevelName
    {
        get{ return _levelName; }
    }

    public void Init(string levelName)
    {
        _levelName = levelName;

        introButton.onClick.AddListener(()=> HandleClick(introButton, LevelManager.TimelineType.Intro));
        outroButton.onClick.AddListener(()=> HandleClick(outroButton, LevelManager.TimelineType.Outro));
    }

    public void PlayTimeline()
    {
        M.EM.OnScenePlayedFromPreviewPopup(_levelName, _clickedTimelineType);
        M.LM.targetTimelineType = _clickedTimelineType;
        M.MM.PlayLevel(_levelName, _clickedTimelineType);
    }

    private void HandleClick(Root.Button clickedButton, LevelManager.TimelineType type)
    {
        _clickedTimelineType = type;
        // Playback is not started here: it waits for OnClickEffectComplete, whose name is handed
        // to M.VFX.DoPulse with this slot's object.
        M.VFX.DoPulse(clickedButton.gameObject, "OnClickEffectComplete", gameObject);
    }

    public void OnClickEffectComplete()
    {
        // The popup is preserved before it is closed, and the level is started between the two
        // steps.
        M.UI.PreservePopup(M.UI.scenePreviewPopup);
        PlayTimeline();
        M.UI.scenePreviewPopup.Close();
    }

    public void UpdateState(Sprite[] sceneMiniatures)
    {
        // A watch count above 0 unlocks a button and a count above 1 shows its watched icon: a
        // count of 2 makes the intro interactable and lights introWatchedIcon, while 1 unlocks it
        // without the icon.
        bool introWatched = false;
        bool outroWatched = false;

        bool introBeatenForTheFirstTime = false;
        bool outroBeatenForTheFirstTime = false;

        if (_levelName == "0_1") // prologue 
        {
            // The prologue and epilogue read the selected save slot's counts and drive only the
            // intro button, so their outro stays locked; the epilogue never shows the watched
            // icon.
            introWatched = M.PP.GetSelectedSlot().introIsWatched > 0;
            introBeatenForTheFirstTime = M.PP.GetSelectedSlot().introIsWatched > 1;
        }
        else if (_levelName == "0_2") // epilogue
        {
            introWatched = M.PP.GetSelectedSlot().outroIsWatched > 0;
        }
        else
        {
            // Other levels read both counts from their own level data.
            var levelProfile = M.PP.GetLevelData(_levelName);
            introWatched = levelProfile.introWatched > 0;
            outroWatched = levelProfile.outroWatched > 0;


            introBeatenForTheFirstTime = levelProfile.introWatched > 1;
            outroBeatenForTheFirstTime = levelProfile.outroWatched > 1;
        }

        var levelSheetData = M.MM.LevelSheet.rows[_levelName];
        var levelType      = levelSheetData.type;

        introButton.interactable = introWatched;
        introMovieIcon.enabled = introWatched;
        introTitle.enabled = introWatched;
        introCurtainTm.enabled = !introWatched;
        introCurtainMl.enabled = !introWatched && levelType != "TM"; // take out CS in TM for "type: "

        // The ML title and number show only for watched ML levels; the plain title is enabled for
        // any watched level, but its text stays empty for ML.
        introTitleMl.enabled = introWatched && levelType == "ML";
        introNumberMl.enabled = introWatched && levelType == "ML";

        introLockIcon.enabled  = !introWatched;
        introWatchedIcon.enabled = introBeatenForTheFirstTime;

        outroButton.interactable = outroWatched;
        outroMovieIcon.enabled = outroWatched;
        outroTitle.enabled = outroWatched;
        outroCurtainTm.enabled = !outroWatched;
        outroCurtainMl.enabled =!outroWatched && levelType != "TM"; // take out CS in TM for "type: "

        outroTitleMl.enabled = outroWatched && levelType == "ML";
        outroNumberMl.enabled = outroWatched && levelType == "ML";
        outroLockIcon.enabled  = !outroWatched;
        outroWatchedIcon.enabled = outroBeatenForTheFirstTime;
        
        string introTitleFull = "";
        string introTitleMlFull = "";
        string introNumberMlFull = "";
        string outroTitleFull = "";
        string outroTitleMlFull = "";
        string outroNumberMlFull = "";

        // TM levels and levels with an empty type get a title of the localized level word, the
        // levelOrder and the intro or outro word joined by spaces, such as levelOrder 3 in the
        // middle. CS titles are set only for "0_1" and "0_2"; other types keep empty strings.
        if(levelType == "TM" || levelType == "")
        {
            introTitleFull = M.LANG["level"] + " " + levelSheetData.levelOrder.ToString() + " " + M.LANG["intro"];
            outroTitleFull = M.LANG["level"] + " " + levelSheetData.levelOrder.ToString() + " " + M.LANG["outro"];
        }
        else if(levelType == "ML")
        {
            introTitleMlFull = M.LANG["mysteryLocation"];
            introNumberMlFull = levelSheetData.levelOrder.ToString();
            outroTitleMlFull = M.LANG["mysteryLocation"];
            outroNumberMlFull = levelSheetData.levelOrder.ToString();
        }
        else if (levelType == "CS")
        {
            if (_levelName == "0_1")
            {
                introTitleFull = M.LANG["prologue"];
            }
            if (_levelName == "0_2")
            {
                introTitleFull = M.LANG["epilogue"];
            }
        }
        introTitle.text = introTitleFull;
        introTitleMl.text = introTitleMlFull;
        introNumberMl.text = introNumberMlFull;
        // A button whose "<level>_Intro" or "<level>_Outro" miniature isn't among the loaded
        // sprites is hidden, whatever its watch state.
        introButton.background.sprite = GetSceneMiniature(sceneMiniatures, _levelName + "_Intro");
        introButton.gameObject.SetActive(introButton.background.sprite != null);

        outroTitle.text = outroTitleFull;
        outroTitleMl.text = outroTitleMlFull;
        outroNumberMl.text = outroNumberMlFull;
        outroButton.background.sprite = GetSceneMiniature(sceneMiniatures, _levelName + "_Outro");
        outroButton.gameObject.SetActive(outroButton.background.sprite != null);
    }

    private Sprite GetSceneMiniature(Sprite[] sprites, string timelineName)
    {
        // Case-insensitive name match, so "3_1_intro" finds a sprite named "3_1_Intro"; returns
        // the first match, or null when none matches.
        foreach (var s in sprites)
        {
            if(s.name.ToLower() == timelineName.ToLower())
            {
                return s;
            }
        }

        return null;
    }
}
