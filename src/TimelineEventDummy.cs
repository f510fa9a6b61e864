/*
 * Starts and immediately finishes: Play runs the base start steps and then the inherited Skip.
 */
using UnityEngine;

public class TimelineEventDummy : TimelineEvent
{
    public override void Play()
    {
        base.Play();
        Skip();
    }
}
