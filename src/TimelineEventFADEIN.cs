/*
 * Fades the UI sheet in over a duration and finishes when it elapses; Skip fades with duration 0
 * and finishes at once.
 */
using UnityEngine;

public class TimelineEventFADEIN : TimelineEvent
{
    private float _duration;

    public void Init(float duration)
    {
        _duration = duration;
    }

    public override void Play()
    {
        base.Play();

        // A negative duration falls back to 0.5 s, and Invoke runs Finish after the same delay.
        if (_duration < 0)
        {
            _duration = 0.5f;
        }
        M.UI.SheetFadeIn(_duration);
        Invoke("Finish", _duration);
    }

    public override void Skip()
    {
        M.UI.SheetFadeIn(0);
        base.Skip();
    }
}
