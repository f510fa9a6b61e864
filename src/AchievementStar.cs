/*
 * Drives one star icon of an achievement row through its unlock. Unlock either fires the "unlock"
 * trigger and marks the star animating, or goes straight to the end state. OnUnlockAnimationEnd
 * sets the "unlocked" trigger and clears IsAnimating, which the row polls while it waits.
 */
using UnityEngine;

public class AchievementStar : MonoBehaviour
{
    private Animator _animator;
    private AchievementsPopupRow _row;

    private bool _isAnimating;

    public bool IsAnimating
    {
        get { return _isAnimating; }
    }

    public void Init(AchievementsPopupRow row)
    {
        _animator = GetComponent<Animator>();
        _row = row;
    }

    public void Unlock(bool instant)
    {
        if (_animator != null && !instant)
        {
            _isAnimating = true;
            _animator.SetTrigger("unlock");
        }
        else
        {
            OnUnlockAnimationEnd();
        }
    }

    public void OnUnlockAnimationEnd()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("unlocked");
        }
        _isAnimating = false;
    }
}
