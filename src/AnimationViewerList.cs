/*
 * Scrolls a horizontal list of animation slots. A short tap on the forward or rewind button turns
 * one page, while holding it past a quarter second scrolls the ScrollRect continuously. The close
 * button passes the list to M.DM.animationViewer.DestroyViewerList.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class AnimationViewerList : MonoBehaviour
{
    public List<AnimationViewerSlot> slots = new List<AnimationViewerSlot>();
    public Transform contentTransform;

    public Root.Button
    closeButton, forwardButton, rewindButton;

    public float scrollVelocity = 100;
    public string actorName, skeletonName;

    private float _widthInUnits;
    private ScrollRect _scrollRect;
    private float _clickTimerThreshold = 0.25f, _clickTimer;
    private int _previousDirection;

    private void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        var rect = GetComponent<RectTransform>();

        // Page width is the sizeDelta width divided by 100, e.g. 800 gives 8.
        _widthInUnits = rect.sizeDelta.x / 100;

        closeButton.onClick.AddListener(delegate
        {
            M.DM.animationViewer.DestroyViewerList(this);
        });
    }

    private void TurnPage(int direction)
    {
        contentTransform.Translate(new Vector3(_widthInUnits * direction, 0, 0));
    }

    private void Update()
    {

        var direction = 0;
        if (forwardButton.IsDown)
        {
            _previousDirection = -1;
            direction = -1;
        }
        else if (rewindButton.IsDown)
        {
            direction = 1;
            _previousDirection = 1;
        }

        if (direction != 0)
        {
            // Unscaled time keeps the hold timer running while the game is paused.
            _clickTimer += Time.unscaledDeltaTime;

            if (_clickTimer >= _clickTimerThreshold)
            {
                _scrollRect.velocity = new Vector2(scrollVelocity * direction, 0);
            }
        }
        else
        {
            // A release before the threshold counts as a tap and turns one page in the last
            // button's direction; forward moves the content by -1 widths.
            if (_clickTimer > 0 && _clickTimer < _clickTimerThreshold)
            {
                TurnPage(_previousDirection);
            }
            _clickTimer = 0;
        }
    }
}
