/*
 * Implements IRectScroller for the achievements popup. IfObjectFitsRect reports whether the
 * object's RectTransform passes C.IsFullyVisibleFrom against the serialized container.
 * ScrollToObject hands the object's AchievementsPopupRow to the popup's ScrollToRow coroutine.
 * Init must run first, since it fetches the sibling AchievementsPopup that scrolling uses.
 */
using Extensions;
using Rewired;
using Rewired.Data.Mapping;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AchievementsRectScroller : MonoBehaviour, IRectScroller
{
    [SerializeField]
    private RectTransform _containerRect;

    private AchievementsPopup _achievementsPopup;
    private Coroutine _scrollCoroutine;

    public void Init()
    {
        _achievementsPopup = GetComponent<AchievementsPopup>();
    }

    public bool IfObjectFitsRect(GameObject gameObject)
    {
        var rect = gameObject.GetComponent<RectTransform>();

        // An object without a RectTransform is reported as not fitting.
        if (rect == null)
        {
            return false;
        }

        return C.IsFullyVisibleFrom(rect, M.CM.gameplayCamera, _containerRect);
    }

    public void ScrollToObject(GameObject gameObject)
    {
        var row = gameObject.GetComponent<AchievementsPopupRow>();

        // Only one scroll runs at a time: a running scroll coroutine is stopped before the next
        // one starts.
        if (_scrollCoroutine != null)
        {
            StopCoroutine(_scrollCoroutine);
        }
        _scrollCoroutine = StartCoroutine(_achievementsPopup.ScrollToRow(row, false));
    }
}
