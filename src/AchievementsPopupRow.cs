/*
 * Renders one achievement as a list row and plays its unlock sequence. The row has previous and
 * current stage icons, a title, a description, progress text and up to three stage stars. Init
 * works out the stages from the achievement's progress and must run before UpdateState, which
 * picks locked or unlocked visuals. HandleUnlock unlocks the stars of reached stages, waits for
 * the current stage's star, then plays the row's own unlock. The end of that unlock marks the
 * achievement Seen and reports it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPopupRow : MonoBehaviour
{
    public GameObject selectionFrame;

    /// <summary>
    /// Filled from the three serialized star fields in InitStars. Star indices match stage indices,
    /// so stages beyond the third have no star.
    /// </summary>
    private AchievementStar[] stars = new AchievementStar[3];
    private Animator _animator;
    private Achievement _achievement;

    private Achievement.AchievementStage previousStage;
    private Achievement.AchievementStage currentStage;
    private Achievement.AchievementStage nextStage;

    private bool unlocked;
    private bool hasPreviousStage;
    private bool isLastStage;
    private bool showCurrentStageGoalAsTarget;

    private int currentStageIndex;

    [SerializeField]
    private Image previousStageIcon,
                  currentStageIcon;
    [SerializeField]
    private Text title,
                 description,
                 progress;
    [SerializeField]
    private Transform starsParent;
    [SerializeField]
    private GameObject starPrefab;
    [SerializeField]
    private AchievementStar star1;
    [SerializeField]
    private AchievementStar star2;
    [SerializeField]
    private AchievementStar star3;
    private Color transparentColor = new Color(1, 1, 1, 0);
    private RectTransform _rectTransform;

    public bool Seen
    {
        get { return _achievement.Seen; }
    }

    public bool Unlocked
    {
        get { return unlocked; }
    }

    public void Init(Achievement achievement, bool showCurrentStageGoalAsTarget)
    {
        _animator = GetComponent<Animator>();
        _rectTransform = GetComponent<RectTransform>();
        _achievement = achievement;
        this.showCurrentStageGoalAsTarget = showCurrentStageGoalAsTarget;
        // currentStage is the highest stage reached, previousStage the one before it, and
        // nextStage the stage being worked toward. Missing ones are filled in below so later code
        // never reads null: a locked achievement shows its target stage, one without an earlier
        // stage reuses the current stage, and one at its last stage uses the current stage as
        // next.
        currentStage = _achievement.GetHighestUnlockedStageByProgress();
        previousStage = _achievement.GetPreviousUnlockedStage();
        nextStage = _achievement.GetTargetStageByProgress();

        unlocked = currentStage != null;
        hasPreviousStage = previousStage != null;
        isLastStage = nextStage == null;

        if (!unlocked)
        {
            currentStage = _achievement.GetTargetStageByProgress();
        }
        if (!hasPreviousStage)
        {
            previousStage = currentStage;
        }
        if (isLastStage)
        {
            nextStage = currentStage;
        }

        currentStageIndex = _achievement.GetStageIndex(currentStage);
        InitStars();
    }

    private void InitStars()
    {
        stars[0] = star1;
        stars[1] = star2;
        stars[2] = star3;

        for (int i = 0; i < stars.Length; i++)
        {
            // Achievements with a single stage hide all three stars.
            if (_achievement.stages.Length > 1)
            {
                stars[i].gameObject.SetActive(true);
                stars[i].Init(this);
            }
            else
            {
                stars[i].gameObject.SetActive(false);
            }

        }
    }

    public void UpdateState(bool forceUnlocked = false)
    {
        currentStageIcon.sprite = currentStage.icon;
        previousStageIcon.sprite = previousStage.icon;
        // The previous icon is drawn black when previousStage is only a copy of currentStage.
        previousStageIcon.color = hasPreviousStage ? Color.white : Color.black;
        title.text = M.LANG[_achievement.MessageTitle];
        description.text = M.LANG[_achievement.description];

        // Example: with Count 7, a current goal of 5 and a next goal of 10, the text reads 7 / 5
        // when showCurrentStageGoalAsTarget is set and 7 / 10 otherwise.
        string goal = showCurrentStageGoalAsTarget ? currentStage.Goal.ToString() : nextStage.Goal.ToString();
        progress.text = _achievement.Count.ToString() + " / " + goal;

        // forceUnlocked skips the Seen check; the message popup passes true to show the new stage
        // directly.
        if (forceUnlocked)
        {
            ShowAsUnlocked();
        }
        else if (unlocked)
        {
            // An unlocked but unseen row keeps its locked look here, so that HandleUnlock can
            // reveal it with the animation.
            if (!_achievement.Seen)
            {
                ShowAsLocked();
            }
            else
            {
                ShowAsUnlocked();
            }  
        }
        else
        {
            ShowAsLocked();
        }
    }

    private void ShowAsUnlocked()
    {
        // Every reached star appears at once, with no animation.
        UnlockStars(currentStageIndex, true);

        if (_animator != null)
        {
            _animator.SetTrigger("unlocked");
        }
        else
        {
            // Without an animator, the final look is set by hand.
            currentStageIcon.color = Color.white; 
            previousStageIcon.color = transparentColor;
        }
    }

    public IEnumerator HandleUnlock()
    {
        AchievementStar currentStar = null;
        
        // Stars of reached stages unlock instantly, except the star at currentStageIndex, which
        // animates.
        UnlockStars(currentStageIndex, false);

        if (stars.Length > currentStageIndex)
        {
            // The index check leaves currentStar null when the current stage has no star, so there
            // is nothing to wait for.
            currentStar = stars[currentStageIndex];
        }

        if (currentStar != null)
        {
            // Polls each frame until the star clears IsAnimating in its OnUnlockAnimationEnd.
            while (currentStar.IsAnimating)
            {
                yield return null;
            }
        }

        Unlock();
    }

    private void Unlock()
    {
        // With an animator, only the row's unlock trigger fires here and OnUnlockAnimationEnd is
        // not called; without one, the end state is applied at once.
        if (_animator != null)
        {
            _animator.SetTrigger("unlock");
        }
        else
        {
            OnUnlockAnimationEnd();
        }
    }

    private void UnlockStars(int currentStageIndex, bool forceInstant)
    {
        for (int i = 0; i < _achievement.stages.Length; i++)
        {
            // A stage counts as reached when Count meets its goal. For example, goals 5, 10 and 20
            // with Count 12 unlock stars 0 and 1.
            if (_achievement.stages[i].Goal <= _achievement.Count)
            {
                AchievementStar currentStar = null;
                if (stars.Length > i)
                {
                    currentStar = stars[i];
                }

                if (currentStar != null)
                {
                    // Only the current stage's star animates, and only when forceInstant is false.
                    currentStar.Unlock(forceInstant || currentStageIndex != i);
                }
            }
        }
    }

    private void ShowAsLocked()
    {
        // Hides only the current stage icon by making it fully transparent; other visuals keep
        // their state.
        currentStageIcon.color = transparentColor;
    }

    private void OnUnlockAnimationEnd()
    {
        // Setting Seen removes the row from the popup's unseen rows; the achievement is then
        // reported by its type.
        _achievement.Seen = true;
        M.PP.OnAchievementSeen(_achievement.Type);
        currentStageIcon.color = Color.white;
        previousStageIcon.color = transparentColor;
    }

    public float GetHeight()
    {
        return _rectTransform.sizeDelta.y;
    }
}
