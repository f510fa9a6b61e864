/*
 * Drives one level button inside a location popup. Init caches the children by name, the
 * SkinableButton and the Animator, and must run before RefreshLabel or SetButtonState, both of
 * which use them. RefreshLabel turns levelData into a state string (Current, Unlocked or Locked),
 * skins the button with it, and then picks one of several paths: start the score animation, unlock
 * the next level in the popup, run the unlock animation through HandleUnlock, or jump straight to
 * the unlocked look. The Animate and Unlock methods fire per-reward animator triggers.
 */
using Root;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class LevelButton : MonoBehaviour
{
    public enum Type
    {
        timeManagement,
        mysteryLocation,
    }

    public const string STAR_CHILD_NAME = "starsBG";
    public const string CRITTER_CHILD_NAME = "critterBG";
    public const string DIAMOND_CHILD_NAME = "diamondBG";

    [HideInInspector]
    public LocationPopup.LevelData levelData;
    [HideInInspector]
    public string levelName;
    
    public UnityEngine.UI.Text levelNumberLabel;

    public Image star1;
    public Image star2;
    public Image star3;
    public Image diamond;
    public Image critter;

    private bool _isActive = false;
    /// <summary>
    /// Set only by RefreshLabel: true exactly when levelData.active is true.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return _isActive;
        }
    }
    
    /// <summary>
    /// While true, UnlockNextLevel is held back and the star, critter and diamond "_unlocked"
    /// triggers are skipped.
    /// </summary>
    private bool _playingScoreAnimaton = false;
    
    public Type type;
    private SkinableButton _button;
    
    private Dictionary<string, GameObject> _children;
    private Animator _animator;

    public void Init()
    {
        _children = new Dictionary<string, GameObject>();
        foreach (Transform child in transform)
        {
            // Indexer assignment, so a later child with a duplicate name replaces the earlier one.
            _children[child.gameObject.name] = child.gameObject;
        }

        _button = GetComponent<SkinableButton>();
        _animator = GetComponent<Animator>();
    }

    public void RefreshLabel()
    {
        levelName = levelData.levelId;

        if (levelNumberLabel != null)
        {
            levelNumberLabel.text = levelData.levelOrder.ToString();
            levelNumberLabel.gameObject.SetActive(true);
        }

        string state = "";
        RefreshStarSprites();

        if (levelData.active)
        {
            if (levelData.current)
            {
                // An active current level whose unlock has not been played stays Locked, so the
                // unlock animation can reveal it later. The exceptions are when no level was
                // played (LevelID null) or when this is the default level.
                if (levelData.unlockAnimationPlayed || M.LM.LevelID == null || levelData.levelId == M.PP.GetDefaultLevelName())
                    state = "Current";
                else
                    state = "Locked";
            }
            else
            {
                state = "Unlocked";
            }

            _isActive = true;
        }
        else
        {
            state = "Locked";
            _isActive = false;
        }

        // The skin uses the plain state. The type suffix added next (for example "Locked_ML") is
        // only used in the checks that follow.
        SetButtonState(state);

        if (levelData.type != "" && levelData.type != "TM")
            state = state + "_" + levelData.type;

        LocationPopup popup = GetComponentInParent<LocationPopup>();

        _playingScoreAnimaton = false;
        // The score animation applies only to the level just played and completed, when the popup
        // has not yet animated the score and the map was reached from gameplay after the summary
        // was seen.
        if (levelData.levelId == M.LM.LevelID && M.PP.GetLevelData(levelData.levelId).completed && popup != null && !popup.scoreAnimated
            && M.MM.GetSourceContentType == MainManager.ContentType.GamePlay && M.GM.seenSummary)
        {
            if (_animator != null)
            {
                if (levelData.type == "" || levelData.type == "TM")
                {
                    _animator.SetTrigger("score");
                }

                ChangeEnvironment(levelData.enviroAfter, true);
                // The flag is read back from the animator's "score" parameter, so a level type
                // that skipped the trigger unlocks the next level immediately below.
                _playingScoreAnimaton = _animator.GetBool("score");
            }
            else
            {
                OnScoreAnimationEnd();
                // Set after the callback, which clears it, so the UnlockNextLevel call below is
                // skipped here as well.
                _playingScoreAnimaton = true;
            }
        }

        if (popup != null && !_playingScoreAnimaton)
        {
            popup.UnlockNextLevel(levelName);
        }

        bool unlockHandled = false;
        // The current level's unlock runs here only if the just-played level's button is missing
        // or inactive, or the map was not opened from gameplay. Otherwise HandleUnlock is left for
        // a later call.
        if (levelData.current && !levelData.unlockAnimationPlayed && popup != null)
        {
            LevelButton lb = popup.GetLevelButton(M.LM.LevelID);
            if (lb == null || !lb.gameObject.activeSelf || M.MM.GetSourceContentType != MainManager.ContentType.GamePlay)
            {
                HandleUnlock();
                unlockHandled = true;
            }
        }

        // Non-locked buttons, and the default level, jump to the unlocked look and record the
        // unlock as played.
        if (!unlockHandled && (!state.StartsWith("Locked") || levelName == M.PP.GetDefaultLevelName()))
        {
            if (_animator != null)
            {
                _animator.SetTrigger("unlocked");
                MarkUnlockAnimationAsPlayed();
                UnlockStar1();
                UnlockStar2();
                UnlockStar3();
                UnlockCritter();
                UnlockDiamond();
            }
        }

        // Fix button's active starte after this level is completed. Because Init gets called after completing it first time, it was disabled
        try
        {
            // This re-enables the button when the level's chapter number equals the number before
            // the first underscore of the scene name. A non-numeric prefix throws a
            // FormatException, which is swallowed and leaves the button unchanged.
            if (int.Parse(levelName.Split('_')[0]) == int.Parse(MainManager.SceneName.Split('_')[0]))
            {
                _button.enabled = true;
            }
        }
        catch (System.FormatException) { }

        // This can only deactivate the button, hiding locked buttons of ML type. It never
        // reactivates one.
        gameObject.SetActive(gameObject.activeSelf && state != "Locked_ML");
    }

    private void OnUnlockAnimationEnd()
    {
        RefreshLabel();
    }

    private void MarkUnlockAnimationAsPlayed()
    {
        // Both the profile and the local copy are updated, so the next RefreshLabel no longer
        // treats the level as pending unlock.
        M.PP.SetUnlockAnimationPlayed(levelName);
        levelData.unlockAnimationPlayed = true;
    }

    private void OnScoreAnimationEnd()
    {
        GetComponentInParent<LocationPopup>().OnScoreAnimationEnd(levelName);
        _playingScoreAnimaton = false;
    }

    /// <summary>
    /// Marking the unlock as played before animating keeps a repeated call from replaying it.
    /// Without an animator, RefreshLabel runs at once and now sees the flag set.
    /// </summary>
    public void HandleUnlock()
    {
        if (levelData != null && levelData.current && !levelData.unlockAnimationPlayed)
        {
            ChangeEnvironment(levelData.enviroBefore, false);
            MarkUnlockAnimationAsPlayed();

            if (_animator != null)
            {
                _animator.SetTrigger("unlock");
                M.AM.OnPlayUISoundDelegate(UISoundMarker.levelButtonUnlock, M.AM.gameObject);
            }
            else
            {
                OnUnlockAnimationEnd();
            }

            SetButtonState("Current");
        }
    }

    /// <summary>
    /// Sets the state of the button in the popup
    /// </summary>
    public void SetButtonState(string state)
    {
        // The skin type key is "levelButton" plus the state, for example "levelButtonUnlocked".
        _button.skinType = M.UI.GetButtonSkinType("levelButton" + state);
        _button.UIGameSkin();

        if (_animator != null)
        {
            _animator.SetBool("current", state == "Current");
        }
    }
    
    public void ChangeEnvironment(string enviro, bool instant)
    {
        // This searches the scene on each call; if there is no background, nothing happens.
        LevelMenuBackground _background = FindObjectOfType<LevelMenuBackground>();
        if (_background != null)
        {
            _background.ChangeEnvironment(enviro, levelData.chapter, instant);
        }
    }

    public void AnimateStar1()
    {
        // A negative value skips the trigger and its sound; indices 0 to 2 of stars map to star1
        // to star3.
        if (levelData.stars[0] >= 0)
        {
            _animator.SetTrigger("star1");

            // Sound for stars
            M.AM.PlaySound(UISoundMarker.locationPopupStar, M.AM.gameObject);
        }
    }

    public void UnlockStar1()
    {
        // The Unlock variants set only the "_unlocked" trigger, without sound, and are suppressed
        // during the score animation.
        if (levelData.stars[0] >= 0 && !_playingScoreAnimaton)
        {
            _animator.SetTrigger("star1_unlocked");
        }
    }

    public void AnimateStar2()
    {
        if (levelData.stars[1] >= 0)
        {
            _animator.SetTrigger("star2");

            // Sound for stars
            M.AM.PlaySound(UISoundMarker.locationPopupStar, M.AM.gameObject);
        }
    }

    public void UnlockStar2()
    {
        if (levelData.stars[1] >= 0 && !_playingScoreAnimaton)
        {
            _animator.SetTrigger("star2_unlocked");
        }
    }

    public void AnimateStar3()
    {
        if (levelData.stars[2] >= 0)
        {
            _animator.SetTrigger("star3");

            // Sound for stars
            M.AM.PlaySound(UISoundMarker.locationPopupStar, M.AM.gameObject);
        }
    }

    public void UnlockStar3()
    {
        if (levelData.stars[2] >= 0 && !_playingScoreAnimaton)
        {
            _animator.SetTrigger("star3_unlocked");
        }
    }

    public void AnimateDiamond()
    {
        if (levelData.diamond >= 0)
        {
            _animator.SetTrigger("diamond");

            // Sound for diamond
            M.AM.PlaySound(UISoundMarker.locationPopupDiamond, M.AM.gameObject);
        }
    }

    public void UnlockDiamond()
    {
        if (levelData.diamond >= 0 && !_playingScoreAnimaton)
        {
            _animator.SetTrigger("diamond_unlocked");
        }
    }

    public void AnimateCritter()
    {
        if (levelData.critter >= 0)
        {
            _animator.SetTrigger("critter");

            // Sound for critter
            M.AM.PlaySound(UISoundMarker.locationPopupCritter, M.AM.gameObject);
        }
    }

    public void UnlockCritter()
    {
        if (levelData.critter >= 0 && !_playingScoreAnimaton)
        {
            _animator.SetTrigger("critter_unlocked");
        }
    }

    /// <summary>
    /// Each image that is assigned gets a sprite chosen by the UI manager from its value;
    /// unassigned images are skipped.
    /// </summary>
    private void RefreshStarSprites()
    {
        if (star1 != null)
        {
            star1.sprite = M.UI.GetDifficultyStarSprite(levelData.stars[0], true);
        }

        if (star2 != null)
        {
            star2.sprite = M.UI.GetDifficultyStarSprite(levelData.stars[1], true);
        }

        if (star3 != null)
        {
            star3.sprite = M.UI.GetDifficultyStarSprite(levelData.stars[2], true);
        }

        if (diamond != null)
        {
            diamond.sprite = M.UI.GetDifficultyDiamondSprite(levelData.diamond, true);
        }
        
        if (critter != null)
        {
            critter.sprite = M.UI.GetDifficultyCritterSprite(levelData.critter, true);
        }
    }
}
