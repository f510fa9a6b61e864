/*
 * Popup that keeps a callback given to Open, runs it on Close, and shows storyPopupDim while it is
 * open.
 */
using UnityEngine;
using System;

public class StoryPopup : Popup
{
    public enum PopupType
    {
        Popup500x500,
        Popup1000x750,
        Popup1500x1000,
    };

    public GameObject[] frameObjects;

    private Action _callback;

    public StoryPopup.PopupType type;

    public void Open(Action callback)
    {
        _callback = callback;

        // Paired with ReleaseInput in both closing methods.
        M.IN.PassInput(this);
        Open();
        M.UI.storyPopupDim.SetActive(true);
    }

    /// <summary>
    /// Runs the callback before closing; the dim is hidden later, in OnAnimationFinish.
    /// </summary>
    public override void Close()
    {
        M.IN.ReleaseInput();

        if (_callback != null)
        {
            _callback();
        }

        base.Close();
    }

    /// <summary>
    /// Hides the dim at once and skips the callback.
    /// </summary>
    public void CloseWithoutCallback()
    {
        M.IN.ReleaseInput();

        M.UI.storyPopupDim.SetActive(false);
        base.Close();
    }

    public override void OnAnimationFinish()
    {
        M.UI.storyPopupDim.SetActive(false);
        base.OnAnimationFinish();
    }
}
