/*
 * Base for timeline events: Play marks the event started and reports it to M.EM, Skip marks it
 * started and finishes at once, and subclasses override both around these flags.
 */
using UnityEngine;

public class TimelineEvent : MonoBehaviour
{
    [HideInInspector]
    public bool finished;
    [HideInInspector]
    public bool started;
    public float delay = 0f;
    public int sourceRow;
    /// <summary>
    /// Stays true until Finish sets finished.
    /// </summary>
    public virtual bool Skipable { get { return !finished; } }

    public virtual void Play()
    {
        started = true;
        M.EM.OnTimelineEventStarted(this);
    }

    public virtual void Skip()
    {
        started = true;
        Finish();
    }

    public virtual void Finish()
    {
        finished = true;
    }
}
