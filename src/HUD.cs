/*
 * Keeps one gameplay HUD in step with the game state: the score label, a three-segment progress
 * bar, star icons, critter and diamond markers, the chosen clock and the inventory. Init caches
 * the original size, subscribes to the critter and side-objective events and resets the widgets.
 * OnEnable resyncs score, stars, bar and level label from the current game values.
 * UpdateScoreLabel counts the displayed score up gradually and moves the bar with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
    public Button menuButton;
    public InventoryView inventory;
    public Image critterRawImage;
    public Image diamondRawImage;
    public Image star1Image;
    public Image star2Image;
    public Image star3Image;
    public Animator star1Animator;
    public Animator star2Animator;
    public Animator star3Animator;
 
    public Slider progressSlider;
    /// <summary>
    /// These are the slider values reached at the first, second and third star thresholds;
    /// UpdateProgressBar interpolates linearly between them.
    /// </summary>
    public float star1Progress = 0.6f;
    public float star2Progress = 0.75f;
    public float star3Progress = 0.9f;
    private float _scoreUpdateTime = 2f;
    
    private Clock _clock;
    public Clock Clock { get { return _clock; } }

    public RectTransform RectTransform { get; private set; }
    public float OriginalWidth { get; private set; }
    public float OriginalHeight { get; private set; }

    public Text scoreLabel;
    public Text levelLabel;
    private int _displayedStars;
    private int _displayedScore;
    private bool _originalSizeSet;

    public void Init()
    {
        RectTransform = GetComponent<RectTransform>();
        
        // The size is captured only on the first Init, so a later call cannot record an already
        // resized rect; ResizeHUDs adds its extra size to these values.
        if(!_originalSizeSet)
        {
            OriginalWidth = RectTransform.rect.width;
            OriginalHeight = RectTransform.rect.height;
            _originalSizeSet = true;
        }

        M.EM.CritterFound += OnCritterFound;
        M.EM.SideObjectiveComplete += OnSideObjectiveComplete;

        scoreLabel.text = _displayedScore.ToString();
        if(critterRawImage != null)
        {
            critterRawImage.enabled = false;
        }
        if(diamondRawImage != null)
        {
            diamondRawImage.enabled = false;
        }
        progressSlider.value = 0f;
        inventory.Clear();
        // Keeps the child Clock whose type matches the configured clock type, or the last one if
        // several match, and deactivates the rest.
        var clocks = GetComponentsInChildren<Clock>();
        foreach (var clock in clocks)
        {
            if (clock.clockType == M.CFG.UIConfig.clockType)
            {
                _clock = clock;
            }
            else
            {
                clock.gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        scoreLabel.text = M.GM.score.ToString();
        _displayedScore = M.GM.score;

        // Replays DisplayStar for every star already reached, so the stars reappear when the HUD
        // is enabled again.
        for(int i = 1; i <= M.GM.starsReached; i++)
        {
            DisplayStar(i);
            _displayedStars = i;
        }

        UpdateProgressBar(M.GM.score);

        if (M.MM.LevelSheet == null)
        {
            return;
        }

        int levelNumber = M.MM.LevelSheet.rows[M.MM.LevelID].levelOrder;
        levelLabel.text = M.LANG.ReplaceInTranslation("hud_level_name", "[level_order]",levelNumber.ToString());
    }

	private void OnCritterFound(string levelName)
	{
        if(critterRawImage != null)
        {
            critterRawImage.sprite = M.UI.GetDifficultyCritterSprite(M.PP.GetCurrentDifficulty(), true);
			critterRawImage.enabled = true;
        }
	}

    private void OnSideObjectiveComplete(SideObjective objective, bool success)
    {
        if (diamondRawImage != null)
        {
            diamondRawImage.sprite = M.UI.GetDifficultyDiamondSprite(M.PP.GetCurrentDifficulty(), true);
            // The diamond stays visible only if the objective succeeded; a failure hides it again.
            diamondRawImage.enabled = success;
        }
    }
	
    public void DisplayStar(int starNumber)
    {
        Image displayedImage = null;
        Animator displayedAnimator = null;
        // Only star numbers 1 to 3 map to an image; any other number changes nothing.
        switch (starNumber)
        {
            case 1:
                displayedImage = star1Image;
                displayedAnimator = star1Animator;
                break;
            case 2:
                displayedImage = star2Image;
                displayedAnimator = star2Animator;
                break;
            case 3:
                displayedImage = star3Image;
                displayedAnimator = star3Animator;
                break;
        }

        if (displayedImage != null)
        {
            displayedImage.sprite = M.UI.GetDifficultyStarSprite(M.GM.currentDifficulty, true);
            var spriteRect = displayedImage.sprite.rect;
            spriteRect.height = displayedImage.rectTransform.sizeDelta.y;
            spriteRect.width = displayedImage.rectTransform.sizeDelta.x;
            if (displayedAnimator != null)
            {
                displayedAnimator.SetTrigger("unlock");
            }
        }
    }

    public void UpdateScoreLabel(int score)
    {
        StartCoroutine(UpdateScore(score));
    }

    System.Collections.IEnumerator UpdateScore(int score)
    {
        int scoreAdded = 0;

        // Adds one point per step and waits _scoreUpdateTime / score seconds between steps, so any
        // gain takes about 2 s; 50 points tick every 0.04 s. A score of 0 or less runs no steps.
        while (scoreAdded < score)
        {
            scoreAdded++;
            _displayedScore++;

            scoreLabel.text = _displayedScore.ToString();
            UpdateProgressBar(_displayedScore);

            yield return new WaitForSeconds(_scoreUpdateTime / score);
        }
    }

    private void UpdateProgressBar(int targetScore)
    {
        float value = 0;

        // This is a piecewise linear map. With thresholds 100, 200 and 300, score 50 gives 0.3,
        // 150 gives 0.675, 250 gives 0.825, and 400 gives 1.05, which is clamped to 1. The
        // inequality checks keep equal thresholds from dividing by zero.
        if (targetScore < M.GM.star1Treshold)
        {
            value = (float)targetScore / M.GM.star1Treshold * star1Progress;
        }
        else if (targetScore < M.GM.star2Treshold && M.GM.star2Treshold != M.GM.star1Treshold)
        {
            value = star1Progress +  (float)(targetScore - M.GM.star1Treshold) / (M.GM.star2Treshold - M.GM.star1Treshold) * (star2Progress - star1Progress);
        }
        else if (M.GM.star3Treshold != M.GM.star2Treshold)
        {
            value = star2Progress + (float)(targetScore - M.GM.star2Treshold) / (M.GM.star3Treshold - M.GM.star2Treshold) * (star3Progress - star2Progress);
            value = Mathf.Clamp(value,0,1);
        }

        progressSlider.value = value;
    }

    public Vector3 GetProgressBarEndPosition()
    {
        var canvas = GetComponentInParent<Canvas>();
        float progressBarWidth = progressSlider.GetComponent<RectTransform>().rect.width * canvas.scaleFactor;
        float progressBarHeight = progressSlider.GetComponent<RectTransform>().rect.height * canvas.scaleFactor;
        // Sizes are in screen pixels, the rect size times the canvas scale factor. The offset runs
        // from the slider's centre to the point matching its value on both axes: a width of 400 px
        // at value 0.25 gives x -100. The result is mapped back to world space through the
        // gameplay camera.
        var offset = new Vector3(progressSlider.value * progressBarWidth - progressBarWidth / 2, progressSlider.value * progressBarHeight - progressBarHeight / 2);
        var progressBarEndScreenPosition = M.UI.cameraManager.gameplayCamera.WorldToScreenPoint(progressSlider.transform.position);
         
        return M.UI.cameraManager.gameplayCamera.ScreenToWorldPoint(progressBarEndScreenPosition + offset);
	}

    public Vector3 GetCritterPosition()
    {
        return critterRawImage.transform.position;
    }

   
    private void Start() {
        menuButton.onClick.AddListener(M.UI.settingsPopup.Open);
    }
}
