/*
 * Shows or hides a critter object, its optional hole and its BoxCollider2D together, either at
 * once or by setting an Animator trigger. Init must run before Show, because it caches the
 * Animator and the collider and then hides everything.
 */
using UnityEngine;

//Critter class shows and hides a critter (and optionally its hole) on the Level, with or without animation


public class Critter : MonoBehaviour
{
    public bool showHole = true;

    public bool visible;
    private BoxCollider2D _collider;
    public GameObject critter;
    public GameObject hole;

    private Animator _animator;

    public void Init()
    {
        _animator = GetComponent<Animator>();
        _collider = GetComponent<BoxCollider2D>();
        Show(false);
    }

    /// <summary>
    /// Without animation, OnShowAnimationStart and OnHideAnimationEnd are called directly, so both
    /// paths end in the same state. With animation, only the trigger is set here.
    /// </summary>
    public void Show(bool show, bool animate = false)
    {
        if (show)
        {
            if (animate)
            {
                _animator.SetTrigger("critter_show_trigger");
            }
            else
            {
                OnShowAnimationStart();
            }
        }
        else
        {
            if (animate)
            {
                _animator.SetTrigger("critter_hide_trigger");
            }
            else
            {
                OnHideAnimationEnd();
            }
        }
    }

    public void OnHideAnimationEnd()
    {
        critter.SetActive(false);
        hole.SetActive(false);
        visible = false;
        _collider.enabled = false;
    }

    public void OnShowAnimationStart()
    {
        critter.SetActive(true);
        // The hole follows showHole when shown, but hiding always turns it off.
        hole.SetActive(showHole);
        visible = true;
        _collider.enabled = true;
    }

    /// <summary>
    /// Stops clicks while leaving the critter visible.
    /// </summary>
    public void TurnOffInput()
    {
        _collider.enabled = false;
    }
}
