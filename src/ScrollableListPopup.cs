/*
 * Scrolls a list popup four rows at a time with next and previous buttons, animating the scrollbar
 * value in a coroutine. Both buttons are disabled when a scroll starts, and UpdateButtons
 * re-enables them from the final value, so only one scroll runs at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class ScrollableListPopup : Popup
{
    public Scrollbar scrollbar;
    public Button nextButton;
    public Button prevButton;
    public GameObject rowTemplate;

    public float scrollTime = 0.8f;
    protected float _scrollPerRow;
    /// <summary>
    /// Moves the value linearly toward the clamped target over scrollTime. For example, going from
    /// 1 to 0.6 with scrollTime 0.8 is -0.5 per second. If the target equals the current value, the
    /// loop is skipped and the buttons update at once.
    /// </summary>
    protected IEnumerator Scroll(float targetValue)
    {
        float clampedTargetValue = Mathf.Clamp(targetValue, 0f, 1f);
        float scrollPerSecond = (clampedTargetValue - scrollbar.value) / scrollTime;
        while ((scrollbar.value < clampedTargetValue && scrollPerSecond >= 0)
            || (scrollbar.value > clampedTargetValue && scrollPerSecond < 0))
        {
            scrollbar.value += Time.deltaTime * scrollPerSecond;
            scrollbar.value = Mathf.Clamp(scrollbar.value, 0f, 1f);
            yield return null;
        }
        UpdateButtons();
    }
    protected void UpdateButtons()
    {
        // Next moves toward 0 and prev toward 1, so each button is disabled at its own end.
        nextButton.interactable = scrollbar.value > 0f;
        prevButton.interactable = scrollbar.value < 1f;
    }

    protected override void Start()
    {
        base.Start();
        nextButton.onClick.AddListener(OnNextButtonTouchEnd);
        prevButton.onClick.AddListener(OnPrevButtonTouchEnd);
    }
    public void OnNextButtonTouchEnd()
    {
        nextButton.interactable = false;
        prevButton.interactable = false;
        float targetScroll = scrollbar.value - (4 * _scrollPerRow);
        StartCoroutine(Scroll(targetScroll));
    }
    public void OnPrevButtonTouchEnd()
    {
        nextButton.interactable = false;
        prevButton.interactable = false;
        float targetScroll = scrollbar.value + (4 * _scrollPerRow);
        StartCoroutine(Scroll(targetScroll));
    }
}
