/*
 * End-of-level summary popup. Open looks up the location_level row, marks the summary seen, sets
 * coin triggers and shows the success or failure buttons depending on whether any star was
 * reached. It also picks star, critter and diamond art by difficulty and collects the animator's
 * star-fill triggers. The parameterless Animate, Show, Coin and PlaySound methods then set
 * animator triggers or play sounds, using the flags saved by OpenAnimation and M.GM. The fill
 * methods pick, for each star, the trigger that best matches the score's progress between
 * thresholds, and the buttons fade out before continuing, replaying or going to the map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Spine;

public class SummaryPopup : Popup
{
    public Text star1ThresholdText;
    public Text star2ThresholdText;
    public Text star3ThresholdText;
    public Image star1;
    public Image star2;
    public Image star3;
    public Image critter;
    public Image diamond;
    public Image levelCompleteText;
    public Text scoreCount;
    public Button buttonFailMap;
    public Button buttonFailReplay;
    public Button buttonSuccReplay;
    public Button buttonSuccContinue;
    /// <summary>
    /// Active only when at least one star was reached.
    /// </summary>
    public GameObject[] winFrames;

    public Image diamond1Image;
    public Image diamond2Image;
    public Image diamond3Image;
    public Image diamond4Image;
    public Image diamond5Image;

    public float starFillTime = 1.0f;

    /// <summary>
    /// Trigger names such as "Star1_fill_05", gathered by star and then by rising number;
    /// GetTriggerForProgress depends on that rising order.
    /// </summary>
    List<string> _fillTriggers = new List<string>();

    /// <summary>
    /// Saved by OpenAnimation for AnimateCritter and AnimateDiamond, which run later.
    /// </summary>
    bool _critterFound;
    bool _diamondWon;
    int _score;

    public void Open(string location, string level)
    {
        // For location "A" and level "3" the key is "A_3"; an unknown key logs and returns before
        // Open, so nothing opens and seenSummary stays unchanged.
        var levelRow = location + "_" + level;
        if(!M.MM.LevelSheet.rows.ContainsKey(levelRow))
        {
            M.DM.Log("Ended invalid level");
            return;
        }
        _ = M.MM.LevelSheet.rows[levelRow];

        M.GM.seenSummary = true;

        Open();

        InitDiamonds();

        // Filled with Horizontal fill lets fillAmount show only part of each star's width.
        star1.type = Image.Type.Filled;
        star1.fillMethod = Image.FillMethod.Horizontal;
        star2.type = Image.Type.Filled;
        star2.fillMethod = Image.FillMethod.Horizontal;
        star3.type = Image.Type.Filled;
        star3.fillMethod = Image.FillMethod.Horizontal;

        var currentDifficulty = M.GM.currentDifficulty;
        var starsReached = M.GM.starsReached;

        // Exactly one pair is active: the failure buttons for zero stars, the success buttons
        // otherwise.
        buttonFailMap.gameObject.SetActive(starsReached == 0);
        buttonFailReplay.gameObject.SetActive(starsReached == 0);         
        buttonSuccContinue.gameObject.SetActive(starsReached > 0);
        buttonSuccReplay.gameObject.SetActive(starsReached > 0);
        

        foreach (var frame in winFrames)
        {
            frame.gameObject.SetActive(starsReached > 0);
        }

        OpenArt(currentDifficulty);
        
        // The diamond counts as won only when a side objective exists and succeeded.
        OpenAnimation(M.GM.score, M.GM.CritterFound, M.GM.currentSideObjective != null && M.GM.currentSideObjective.Success);

        // Must follow OpenAnimation, which resets this text to "0".
        scoreCount.text = M.GM.score.ToString();

        // Cleared so names from an earlier opening are not kept, then filled in Star1, Star2,
        // Star3 order.
        _fillTriggers.Clear();
        GetFillTriggers("Star1");
        GetFillTriggers("Star2");
        GetFillTriggers("Star3");
    }


    /// <summary>
    /// Difficulty 2, 1 and 0 give rainbow, gold and silver stars, and any other value leaves the
    /// star sprites null; white removes any earlier tint.
    /// </summary>
    public virtual void OpenArt(int difficulty)
    {
        Sprite frontSprite = null;
        
        Color color = Color.white;

        if (difficulty == 2)
            frontSprite = M.UI.starRainbowSprite;
        else if (difficulty == 1)
            frontSprite = M.UI.starGoldSprite;
        else if (difficulty == 0)
            frontSprite = M.UI.starSilverSprite;

        star1.sprite = frontSprite;
        star1.color = color;
        star2.sprite = frontSprite;
        star2.color = color;
        star3.sprite = frontSprite;
        star3.color = color;

        critter.sprite = M.UI.GetDifficultyCritterSprite(M.GM.currentDifficulty);

        diamond.sprite = M.UI.GetDifficultyDiamondSprite(M.GM.currentDifficulty);

    }

    protected virtual void OpenAnimation(int score, bool critterFound, bool diamondWon)
    {
        _critterFound = critterFound;
        _diamondWon = diamondWon;
        _score = score;

        star1ThresholdText.text = M.GM.star1Treshold.ToString();
        star2ThresholdText.text = M.GM.star2Treshold.ToString();
        star3ThresholdText.text = M.GM.star3Treshold.ToString();
        scoreCount.text = "0";
    }

    void GetFillTriggers(string starName)
    {

        // Probes suffixes 01 through 99 ("D2" turns 5 into "05") and keeps only names that exist
        // on the animator as Trigger parameters.
        for (int i = 1; i < 100; ++i)
        {
            string name = starName + "_fill_" + i.ToString("D2");
            if (AnimatorHasParameter(animator, name, AnimatorControllerParameterType.Trigger))
            {
                _fillTriggers.Add(name);
            }
        }
    }


    void AnimateCritter()
    {
        if (_critterFound)
        {
            animator.SetTrigger("Critter");
            M.AM.OnPlayUISoundDelegate(UISoundMarker.summaryCritter, M.AM.gameObject);
        }
    }

    void AnimateComet()
    {
        animator.SetTrigger("Comet");
    }

    void AnimateDiamond()
    {
        if (_diamondWon)
        {
            animator.SetTrigger("Diamond");
            M.AM.OnPlayUISoundDelegate(UISoundMarker.summaryDiamond, M.AM.gameObject);
        }
    }

    void AnimateLevelComplete()
    {
        if (M.GM.starsReached > 0)
        {
            animator.SetTrigger("LevelComplete");
        }
    }

    void ShowStar1()
    {
        PlayAnimation("Star1_show");
    }

    void ShowStar2()
    {
        PlayAnimation("Star2_show");
    }

    void ShowStar3()
    {
        PlayAnimation("Star3_show");
    }

    void AnimateFillStar1()
    {
        if (M.GM.score >= M.GM.star1Treshold)
        {
            PlayAnimation("Star1_fill_full");
        }
        else
        {
            // Progress is score over the first threshold: with 45 and 100 it is 0.45, which picks
            // the highest Star1 fill trigger numbered 45 or below.
            string trigger = GetTriggerForProgress("Star1", 1.0f * M.GM.score / M.GM.star1Treshold);

            if (trigger != "")
                PlayAnimation(trigger);
        }
    }

    void AnimateFillStar2()
    {
        if (M.GM.score >= M.GM.star2Treshold)
        {
            PlayAnimation("Star2_fill_full");
        }
        else
        {
            // Progress inside the band between the first two thresholds: with thresholds 100 and
            // 200 and a score of 150 it is 0.5. A score below the first threshold gives a negative
            // value, which matches no trigger, so nothing plays.
            float progress = 1.0f * (M.GM.score - M.GM.star1Treshold) / (M.GM.star2Treshold - M.GM.star1Treshold);

            string trigger = GetTriggerForProgress("Star2", progress);

            if (trigger != "")
                PlayAnimation(trigger);
        }
    }

    void AnimateFillStar3()
    {
        if (M.GM.score >= M.GM.star3Treshold)
        {
            PlayAnimation("Star3_fill_full");
        }
        else
        {
            // The same band calculation, between the second and third thresholds.
            float progress = 1.0f * (M.GM.score - M.GM.star2Treshold) / (M.GM.star3Treshold - M.GM.star2Treshold);

            string trigger = GetTriggerForProgress("Star3", progress);

            if (trigger != "")
                PlayAnimation(trigger);
        }
    }

    /// <summary>
    /// Splits each name on '_', so "Star2_fill_30" becomes "Star2", "fill" and "30", and skips
    /// other stars. It keeps the last name whose number is at most progress × 100, which is the
    /// highest match because the list rises. Returns "" when none matches, and callers treat that
    /// as nothing to play.
    /// </summary>
    string GetTriggerForProgress(string starName, float progress)
    {
        string lastInnerName = "";

        //find highest percentage that is lower or equal to target
        foreach (string fillTrigger in _fillTriggers)
        {
            string[] splits = fillTrigger.Split('_');
            if (splits.Length < 2)
                return lastInnerName;

            if (splits[0] != starName)
                continue;

            int percentage = 0;
            // A number that fails to parse leaves percentage at 0.
            int.TryParse(splits[2], out percentage);
            if (progress * 100 >= percentage)
            {
                lastInnerName = fillTrigger;
            }
        }

        return lastInnerName;
    }

    /// <summary>
    /// Linear scan of the animator's parameters; false when there is no animator.
    /// </summary>
    bool AnimatorHasParameter(Animator animator, string name, AnimatorControllerParameterType type)
    {
        if (animator == null)
            return false;

        foreach (var param in animator.parameters)
        {
            if (param.type == type && param.name == name)
                return true;
        }
        return false;
    }

    void PlayAnimation(string trigger)
    {
        if (animator != null)
        {
            animator.SetTrigger(trigger);
        }
    }

    /// <summary>
    /// CoinsEarned is indexed 0 to 2 for the stars, 3 for the critter and 4 for the diamond, as in
    /// InitDiamonds.
    /// </summary>
    void CoinStar1()
    {
        if (M.GM.CoinsEarned[0])
        {
            PlayAnimation("CoinStar1");
        }
    }

    void CoinStar2()
    {
        if (M.GM.CoinsEarned[1])
        {
            PlayAnimation("CoinStar2");
        }
    }

    void CoinStar3()
    {
        if (M.GM.CoinsEarned[2])
        {
            PlayAnimation("CoinStar3");
        }
    }

    void CoinCritter()
    {
        if (M.GM.CoinsEarned[3])
        {
            animator.SetTrigger("CoinCritter");
            M.AM.OnPlayUISoundDelegate(UISoundMarker.summaryCoin, M.AM.gameObject);
        }
    }

    void CoinDiamond()
    {
        if (M.GM.CoinsEarned[4])
        {
            animator.SetTrigger("CoinDiamond");
            M.AM.OnPlayUISoundDelegate(UISoundMarker.summaryCoin, M.AM.gameObject);
        }
    }

    /// <summary>
    /// For each of the five slots not earned in this play whose stored level value is 0 or more,
    /// sets the matching "_complete" trigger; a negative stored value sets nothing.
    /// </summary>
    void InitDiamonds()
    {
        var levelData = M.PP.GetLevelData(M.LM.LevelID);

        if (!M.GM.CoinsEarned[0] && levelData.stars[0] >= 0)
        {
            animator.SetTrigger("CoinStar1_complete");
        }

        if (!M.GM.CoinsEarned[1] && levelData.stars[1] >= 0)
        {
            animator.SetTrigger("CoinStar2_complete");
        }

        if (!M.GM.CoinsEarned[2] && levelData.stars[2] >= 0)
        {
            animator.SetTrigger("CoinStar3_complete");
        }

        if (!M.GM.CoinsEarned[3] && levelData.critter >= 0)
        {
            animator.SetTrigger("CoinCritter_complete");
        }

        if (!M.GM.CoinsEarned[4] && levelData.diamond >= 0)
        {
            animator.SetTrigger("CoinDiamond_complete");
        }
    }

    /// <summary>
    /// Only logs the name.
    /// </summary>
    public void StarAnimationFinished(string name)
    {
        M.DM.Log("----------------------------------" + name);
    }

    public void Confirmation()
    {
        M.MM.PlayContent(MainManager.ContentType.MapMenu, MainManager.ContentType.GamePlay, true);
        
        Close();
    }

    /// <summary>
    /// Start runs once per component, so these listeners are added once. Continue and replay fade
    /// out first, while the failure map button closes and switches content immediately.
    /// </summary>
    protected override void Start()
    {
        buttonSuccContinue.onClick.AddListener(() =>
        {
            StartCoroutine(FadedPlayContentAfterLevel());
        }
        );

        buttonSuccReplay.onClick.AddListener(() =>
        {
            StartCoroutine(OnReplayButtonClicked());
        });

        buttonFailMap.onClick.AddListener(() =>
        {
            Close();
            M.MM.PlayContent(MainManager.ContentType.MapMenu, MainManager.ContentType.GamePlay, true);
        }
        );

        buttonFailReplay.onClick.AddListener(() =>
        {
            StartCoroutine(OnReplayButtonClicked());
        });
    }

    IEnumerator FadedPlayContentAfterLevel()
    {
        M.UI.FadeOut(0.5f);
        // Real time, so the wait holds even at a time scale of 0, and it matches the 0.5 s fade.
        yield return new WaitForSecondsRealtime(0.5f);
        Close();
        M.LM.StartNextTimeline(false);
    }

    IEnumerator OnReplayButtonClicked()
    {
        M.UI.FadeOut(0.5f);
        yield return new WaitForSecondsRealtime(0.5f);
        Close();
        M.LM.targetTimelineType = LevelManager.TimelineType.Intro;
        M.MM.ReplayContent();
    }

    /// <summary>
    /// The comet trigger waits for the open animation to end.
    /// </summary>
    public override void OnOpenAnimationFinish()
    {
        AnimateComet();
    }

    public override void Escape(out bool escapeHandled)
    {
        // Set first so both early returns report the key as handled. Continue takes priority over
        // the map button, and the base handler runs only when neither is active.
        escapeHandled = true;
        if(buttonSuccContinue.gameObject.activeInHierarchy)
        {
            buttonSuccContinue.onClick.Invoke();
            return;
        }
        if (buttonFailMap.gameObject.activeInHierarchy)
        {
            buttonFailMap.onClick.Invoke();
            return;
        }

        base.Escape(out escapeHandled);
    }

    /// <summary>
    /// Sound hooks with no logic of their own; each plays one fixed UI sound marker.
    /// </summary>
    void PlaySoundStar1()
    {
        M.AM.PlaySound(UISoundMarker.summaryStar1, M.AM.gameObject);
    }
    void PlaySoundStar2()
    {
        M.AM.PlaySound(UISoundMarker.summaryStar2, M.AM.gameObject);
    }
    void PlaySoundStar3()
    {
        M.AM.PlaySound(UISoundMarker.summaryStar3, M.AM.gameObject);
    }
    void PlaySoundCritter()
    {
        M.AM.PlaySound(UISoundMarker.summaryCritter, M.AM.gameObject);
    }
    void PlaySoundDiamond()
    {
        M.AM.PlaySound(UISoundMarker.summaryDiamond, M.AM.gameObject);
    }
    void PlaySoundCoin()
    {
        M.AM.PlaySound(UISoundMarker.summaryCoin, M.AM.gameObject);
    }
    void PlaySoundLevelComplete()
    {
        M.AM.PlaySound(UISoundMarker.summaryLevelComplete, M.AM.gameObject);
    }
}
