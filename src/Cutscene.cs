/*
 * Base cutscene that stores an end callback: the default Play finishes at once, and Finish runs
 * the callback set by Play(Action).
 */
using System;
using UnityEngine;

public abstract class Cutscene : MonoBehaviour
{
    private Action _onEnd;

    public virtual void Play(Action onEnd)
    {
        _onEnd = onEnd;
        Play();
    }

    public virtual void Play()
    {
        Finish();
    }

    public virtual void Finish()
    {
        _onEnd();
    }
}
