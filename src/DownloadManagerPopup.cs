using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the progress of a running download. A forced download (one the player cannot postpone)
/// hides the close buttons, so the player waits for it; otherwise closing only hides the popup and
/// the download goes on.
/// </summary>
public class DownloadManagerPopup : Popup
{
    public Image progressBar;
    public Text progressText;
    // Fraction of the bar filled per second of real time while it catches up with the download.
    public float fillSpeed = 1f;

    private float _shownProgress;
    private float _targetProgress;

    public void Open(DownloadManager.DownloadType downloadType, float progress, bool forced)
    {
        for (int i = 0; i < closeButton.Length; i++)
        {
            if (closeButton[i] != null)
            {
                closeButton[i].gameObject.SetActive(!forced);
            }
        }

        base.Open();
        SetProgress(progress, true);
    }

    /// <summary>
    /// Progress runs from 0 to 1. Without instant, the bar fills smoothly up to it.
    /// </summary>
    public void SetProgress(float progress, bool instant)
    {
        _targetProgress = Mathf.Clamp01(progress);

        if (instant)
        {
            ShowProgress(_targetProgress);
        }
    }

    /// <summary>
    /// Real time, since an open popup pauses the game.
    /// </summary>
    private void Update()
    {
        if (_shownProgress != _targetProgress)
        {
            ShowProgress(Mathf.MoveTowards(_shownProgress, _targetProgress, fillSpeed * Time.unscaledDeltaTime));
        }
    }

    private void ShowProgress(float progress)
    {
        _shownProgress = progress;
        progressBar.fillAmount = progress;
        progressText.text = Mathf.RoundToInt(progress * 100f) + "%";
    }
}
