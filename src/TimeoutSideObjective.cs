using UnityEngine;

/// <summary>
/// Base for side objectives where something must happen before a timer runs out. Subclasses start
/// the timer when the task appears, stop it when someone starts on the task and reset it when the
/// task is done; reaching timeout fails the objective. An objective that never timed out succeeds
/// when the timeline ends.
/// </summary>
public class TimeoutSideObjective : SideObjective
{
    public float timeout = 10f;

    protected float _timer;
    protected bool stopped = true;

    public override void Init()
    {
        base.Init();
        succeedAtTimelineEnd = true;
    }

    public override void Clear()
    {
        base.Clear();
        ResetTimer();
    }

    /// <summary>
    /// Starts counting from zero, also when the timer was already running.
    /// </summary>
    public void StartTimer()
    {
        _timer = 0f;
        stopped = false;
    }

    public void StopTimer()
    {
        stopped = true;
    }

    public void ResetTimer()
    {
        _timer = 0f;
        stopped = true;
    }

    protected virtual void Update()
    {
        if (stopped || _complete)
        {
            return;
        }

        // Scaled time, so the timer waits while the game is paused.
        _timer += Time.deltaTime;

        if (_timer >= timeout)
        {
            Complete(false);
        }
    }
}
