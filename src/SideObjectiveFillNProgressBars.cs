/*
 * Tracks a set of the level's progress bars, chosen by name in Init from M.LM.progressPoints and
 * shown there. Each ProgressPointComplete event scores one point toward goal. In Continous mode
 * every value change also pushes the average fill of the tracked bars to the objectives panel. On
 * failure the bars can be hidden again.
 */
using System.Collections.Generic;

public class SideObjectiveFillNProgressBars : SideObjective
{
    public enum ProgressDisplayType
    {
        Discrete,
        Continous
    }

    public ProgressDisplayType progressDisplayType;

    public bool hideOnFail = true;

    [UnityEngine.SerializeField]
    private List<string> progressBarNames;

    private List<ProgressPoint> _progressPoints = new List<ProgressPoint>();

    public override void Init()
    {
        base.Init();
        // Names not found among the level's points are skipped silently, so _progressPoints may
        // hold fewer bars than listed.
        ProgressPoint[] levelProgressPoints = M.LM.progressPoints;
        for (int i = 0; i < levelProgressPoints.Length; i++)
        {
            if (progressBarNames.Contains(levelProgressPoints[i].name))
            {
                _progressPoints.Add(levelProgressPoints[i]);
            }
        }

        foreach (ProgressPoint pp in _progressPoints)
        {
            pp.Show(true);
        }

        M.EM.ProgressPointComplete += OnProgressPointComplete;
        M.EM.ProgressPointValueChange += OnProgressPointValueChange;
    }

    /// <summary>
    /// Score runs for every completion event received, and the average is then refreshed so the
    /// panel shows the latest fill.
    /// </summary>
    private void OnProgressPointComplete(ProgressPoint pp)
    {
        Score();
        CheckSuccess();
        OnProgressPointValueChange(pp);
    }

    /// <summary>
    /// Averages the tracked bars' values, so bars at 0.4 and 1.0 give 0.7, and with no tracked bars
    /// the result stays 0. Discrete mode leaves the panel to Score's step updates.
    /// </summary>
    private void OnProgressPointValueChange(ProgressPoint pp)
    {
        float avgProgress = 0f;

        if (_progressPoints.Count > 0)
        {
            foreach (ProgressPoint _pp in _progressPoints)
            {
                avgProgress += _pp.progressBar.value;
            }
            avgProgress /= _progressPoints.Count;
        }

        if (progressDisplayType == ProgressDisplayType.Continous)
        {
            M.UI.gamePlayMenu.objectives.SetProgress(avgProgress);
        }
    }

    public override string GetObjectivesName { get { return "_fill_n_progress_bars"; } }

    public override void UnsubscribeFromEvents()
    {
        M.EM.ProgressPointComplete -= OnProgressPointComplete;
        M.EM.ProgressPointValueChange -= OnProgressPointValueChange;
    }

    /// <summary>
    /// Hiding happens after the base completion, and only on failure when hideOnFail is set.
    /// </summary>
    public override void Complete(bool success)
    {
        base.Complete(success);
        if (!success && hideOnFail)
        {
            foreach (ProgressPoint pp in _progressPoints)
            {
                pp.Show(false);
            }
        }
    }
}
