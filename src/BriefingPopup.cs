/*
 * Fills a briefing popup for one level from the level sheet, the language table and the player's
 * saved level data, then opens it. Open stores the location, number and timeline type, and the
 * Play button wired in Start reads them back to start that level. Closing refreshes the location
 * popup's buttons first.
 */
using UnityEngine;
using UnityEngine.UI;

public class BriefingPopup : Popup
{
    public Text MLHeader, levelNumber, contentHeaderText, contentText, score;
    public Image star1, star2, star3, critter, diamond;
    public GameObject resultIndicators;

    public Button playButton;

    /// <summary>
    /// Remembered by Open and handed to the level manager when Play is pressed.
    /// </summary>
    private LevelManager.TimelineType _type = LevelManager.TimelineType.Intro;

    private string _levelLocation;
    private string _levelNumber;

    public override void Init()
    {
        base.Init();
    }

    public void Open(string levelLocation, string levelNumber, LevelManager.TimelineType type, bool showResult = true)
    {
        _levelLocation = levelLocation;
        _levelNumber = levelNumber;
        _type = type;

        resultIndicators.SetActive(showResult);

        // The key joins location and number with an underscore, so "forest" and "3" give
        // "forest_3"; OnPlayTouchEnd rebuilds the same key.
        string level = _levelLocation + "_" + _levelNumber;

        if (M.MM.LevelSheet.rows.ContainsKey(level) == false)
        {
            M.DM.LogWarning("Level " + level + " not declaired");
            // Returning here skips base.Open, so the popup is not opened for an undeclared level.
            return;
        }

        LevelSheet.LevelSheetData l = M.MM.LevelSheet.rows[level];
        PlayerProfile.LevelData p = M.PP.GetLevelData(level);

        string memoryChallangeType = M.MM.LevelSheet.rows[level].type;

        // Type "TM" or an empty type shows the location name in header plus a level line built
        // from levelOrder; any other type shows only the location name in MLHeader.
        if (memoryChallangeType == "TM" || memoryChallangeType == "")
        {
            header.text = M.LANG["location_name_" + levelLocation];
            this.levelNumber.text = M.LANG["level"] + " " + l.levelOrder;

            header.gameObject.SetActive(true);
            this.levelNumber.gameObject.SetActive(true);
            MLHeader.gameObject.SetActive(false);
        }
        else
        {
            MLHeader.text = M.LANG["location_name_" + levelLocation];

            header.gameObject.SetActive(false);
            this.levelNumber.gameObject.SetActive(false);
            MLHeader.gameObject.SetActive(true);
        }
        // The demo-end text replaces the level's own briefing only when all three demo conditions
        // hold.
        if (M.CFG.publishingManager.IsDemo && level == M.CFG.publishingManager.DemoLastLevel && M.CFG.publishingManager.IfReplaceBriefingForDemoLastLevel)
        {
            contentHeaderText.text = M.LANG["ui_briefing_header_demoEnd"];
            contentText.text = M.LANG["ui_briefing_content_demoEnd"];
        }
        else
        {
            contentHeaderText.text = M.LANG["ui_briefing_header_" + _levelLocation + "_" + _levelNumber];
            contentText.text = M.LANG["ui_briefing_content_" + _levelLocation + "_" + _levelNumber];
        }
        // Each indicator is hidden when its saved value is negative, otherwise it shows the sprite
        // for that value; this block is skipped when no saved data exists.
        if (p != null)
        {
            if (p.stars[0] >= 0)
            {
                star1.sprite = M.UI.GetDifficultyStarSprite(p.stars[0], false);
                star1.gameObject.SetActive(true);
            }
            else
            {
                star1.gameObject.SetActive(false);
            }

            if (p.stars[1] >= 0)
            {
                star2.sprite = M.UI.GetDifficultyStarSprite(p.stars[1], false);
                star2.gameObject.SetActive(true);
            }
            else
            {
                star2.gameObject.SetActive(false);
            }

            if (p.stars[2] >= 0)
            {
                star3.sprite = M.UI.GetDifficultyStarSprite(p.stars[2], false);
                star3.gameObject.SetActive(true);
            }
            else
            {
                star3.gameObject.SetActive(false);
            }

            if (p.diamond >= 0)
            {
                diamond.sprite = M.UI.GetDifficultyDiamondSprite(p.diamond, false);
                diamond.gameObject.SetActive(true);
            }
            else
            {
                diamond.gameObject.SetActive(false);
            }

            if (p.critter >= 0)
            {
                critter.sprite = M.UI.GetDifficultyCritterSprite(p.critter, false);
                critter.gameObject.SetActive(true);
            }
            else
            {
                critter.gameObject.SetActive(false);
            }

            score.text = M.PP.GetLevelData(level).bestScore.ToString();
        }

        base.Open();
    }

    public void OnPlayTouchEnd()
    {
        // The stored type goes to the level manager before PlayLevel runs, while PlayLevel itself
        // is passed Summary.
        M.LM.targetTimelineType = _type;
        M.MM.PlayLevel(_levelLocation + "_" + _levelNumber, LevelManager.TimelineType.Summary);
    }

    protected override void Start()
    {
        base.Start();

        // Subscribing once here rather than in Open keeps repeated Open calls from adding more
        // listeners.
        playButton.onClick.AddListener(OnPlayTouchEnd);
    }

    public override void Close()
    {
        if (M.UI.mapMenu.locationPopup.isOpen)
        {
            M.UI.mapMenu.locationPopup.UpdateButtons();
        }

        base.Close();
    }
}
