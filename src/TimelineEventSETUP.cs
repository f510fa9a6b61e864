/*
 * Runs a stored setup callback when reached; Play goes through Skip, so playing and skipping both
 * invoke it before finishing.
 */
using UnityEngine;
using System;

public class TimelineEventSETUP : TimelineEvent
{
    Action _setupCallback;

    public void Init(Action callback)
    {
        _setupCallback = callback;
    }

    public override void Play()
    {
        base.Play();        
        Skip();
    }

    public override void Skip()
    {
        if (_setupCallback != null)
        {
            _setupCallback();
        }
        base.Skip();
    }
}
