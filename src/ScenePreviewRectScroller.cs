/*
 * IRectScroller for the scene preview popup. IfObjectFitsRect passes the object's RectTransform to
 * C.IsFullyVisibleFrom against the container. ScrollToObject nudges the popup's scroll rect left
 * or right by setting its velocity rather than moving to an exact position. Init must run first to
 * find the ScenePreviewPopup.
 */
using Extensions;
using Rewired;
using Rewired.Data.Mapping;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScenePreviewRectScroller : MonoBehaviour, IRectScroller
{
    [SerializeField]
    private RectTransform _containerRect;

    private ScenePreviewPopup scenePreviewPopup;

    public void Init()
    {
        scenePreviewPopup = GetComponent<ScenePreviewPopup>();
    }

    public bool IfObjectFitsRect(GameObject gameObject)
    {
        var rect = gameObject.GetComponent<RectTransform>();

        if (rect == null)
        {
            return false;
        }

        return C.IsFullyVisibleFrom(rect, M.CM.gameplayCamera, _containerRect);
    }

    public void ScrollToObject(GameObject gameObject)
    {
        var element      = gameObject.GetComponent<RectTransform>();

        if (element == null)
        {
            return;
        }

        Vector3[] elementCorners = new Vector3[4];
        Vector3[] containerCorners = new Vector3[4];

        element.GetWorldCorners(elementCorners);
        _containerRect.GetWorldCorners(containerCorners);

        

        // Corner 0 from GetWorldCorners is the bottom-left, so only left edges are compared. An
        // element whose left edge lies right of the container's, such as x 500 against 100, calls
        // ScrollRight; anything at or left of it calls ScrollLeft.
        if (elementCorners[0].x > containerCorners[0].x)
        {
            ScrollRight();
        }
        else
        {
            ScrollLeft();
        }
    }

    /// <summary>
    /// ScrollLeft gives a positive velocity and ScrollRight a negative one, matching the popup's
    /// left and right arrow buttons.
    /// </summary>
    public void ScrollLeft()
    {
        scenePreviewPopup.SetScrollRectVelocity(scenePreviewPopup.scrollSpeed);
    }

    public void ScrollRight()
    {
        scenePreviewPopup.SetScrollRectVelocity(-scenePreviewPopup.scrollSpeed);
    }
}
