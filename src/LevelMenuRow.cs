/*
 * Shows one row of the level list: a display name, a debug id, and star, critter and diamond icons
 * drawn from the player's saved data for that level. Init stores the location and level, and the
 * three buttons later pass these to the briefing popup with the intro, gameplay or outro timeline.
 * Init must therefore run before any button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMenuRow : MonoBehaviour
{
    public Button introButton;
	public Button playButton;
	public Button outroButton;
    
	public Image star1;
	public Image star2;
	public Image star3;
	public Image racoon;
    public Image diamond;
    
	/// <summary>
	/// Set by Init and read by the click handlers. The player-data key joins location and level
	/// with an underscore, for example "3_2".
	/// </summary>
	private string levelLocation;

	private string levelNumber;
	public Text levelLabel;
    public Text debugLevelLabel;
    
    public void Init(string location, string level, string name)
    {
		levelLocation = location;
		levelNumber = level;

        debugLevelLabel.text = location + "_" + level;
        levelLabel.text = name;
        var playerLevelInfo = M.PP.GetLevelData(levelLocation + "_" + levelNumber);

		// With no saved data for the level, all result icons are hidden, yet the buttons stay
		// clickable.
		if (playerLevelInfo == null) {
			star1.gameObject.SetActive (false);
			star2.gameObject.SetActive (false);
			star3.gameObject.SetActive (false);

			racoon.gameObject.SetActive (false);
            diamond.gameObject.SetActive(false);

            playButton.interactable = true;
            introButton.interactable = true;
            outroButton.interactable = true;

            return;
		}

        // The stars array is read at indices 0 to 2, so saved data must hold at least three
        // entries.
        star1.sprite = M.UI.GetDifficultyStarSprite(playerLevelInfo.stars[0]);
        star2.sprite = M.UI.GetDifficultyStarSprite(playerLevelInfo.stars[1]);
        star3.sprite = M.UI.GetDifficultyStarSprite(playerLevelInfo.stars[2]);

        racoon.sprite = M.UI.GetDifficultyCritterSprite(playerLevelInfo.critter);

        diamond.sprite = M.UI.GetDifficultyDiamondSprite(playerLevelInfo.diamond);

        // An icon whose value maps to no sprite is hidden instead of shown empty.
        star1.enabled = star1.sprite!=null;
        star2.enabled = star2.sprite != null;
        star3.enabled = star3.sprite != null;

        racoon.enabled = racoon.sprite != null;

        diamond.enabled = diamond.sprite != null;

        playButton.interactable = true;
        introButton.interactable = true;
        outroButton.interactable = true;
    }

	void Start()
    {
		// Listeners are added in Start, which Unity runs once per component, so repeated Init
		// calls do not stack them.
		playButton.onClick.AddListener (this.PlayGameplay);
		introButton.onClick.AddListener (this.PlayIntro);
		outroButton.onClick.AddListener (this.PlayOutro);
        // The debug label is shown only when C.IF_DEBUG_MODE is true.
        debugLevelLabel.gameObject.SetActive(C.IF_DEBUG_MODE);
    }

	public void PlayIntro()
    {
		M.UI.briefingPopup.Open (levelLocation, levelNumber, LevelManager.TimelineType.Intro, true);
	}

	public void PlayGameplay()
    {
		M.UI.briefingPopup.Open (levelLocation, levelNumber, LevelManager.TimelineType.Gameplay, true);
    }

	public void PlayOutro()
    {
		M.UI.briefingPopup.Open (levelLocation, levelNumber, LevelManager.TimelineType.Outro, true);
    }
}
