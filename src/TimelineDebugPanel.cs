using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel (key T) for the running timeline: skips, rewinds, reloads or finishes it through
/// DebugManager.
/// </summary>
public class TimelineDebugPanel : MonoBehaviour
{
    public Button skipButton;
    public Button skipToEndButton;
    public Button rewindButton;
    public Button reloadButton;
    public int steps = 1;

    public void Init()
    {
        skipButton.onClick.AddListener(() => OnCurrentTimeline(timeline => M.DM.MultiSkip(steps, timeline, false)));
        skipToEndButton.onClick.AddListener(() => OnCurrentTimeline(timeline => M.DM.SkipToEnd(timeline)));
        rewindButton.onClick.AddListener(() => OnCurrentTimeline(timeline => M.DM.Rewind(steps, timeline)));
        reloadButton.onClick.AddListener(() => OnCurrentTimeline(timeline => M.DM.Reload(timeline)));
    }

    /// <summary>
    /// Does nothing when no timeline runs.
    /// </summary>
    private void OnCurrentTimeline(Action<Timeline> action)
    {
        Timeline timeline = M.LM.currentTimeline;

        if (timeline != null)
        {
            action(timeline);
        }
    }
}
