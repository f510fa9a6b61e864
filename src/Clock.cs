/*
 * Drives a clock or hourglass animation: Init resets it and sets the countdown speed from the
 * current timeline, StartClock runs it and StopClock sets its speed to zero. OnClockFinish opens
 * the day end popup.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
    public enum ClockType
    {
        Clock,
        Hourglass
    }

    private Animator _animator;
    private float _clockSpeed;

    public ClockType clockType;

    public void StopClock()
    {
        if (_animator == null) return;

        _animator.SetFloat("Countdown_Speed", 0);
    }

    public void StartClock()
    {
        if (_animator == null) return;
        _animator.SetTrigger("Countdown");
        _animator.SetFloat("Countdown_Speed", _clockSpeed);
    }

    public void Init()
    {
        _animator = GetComponent<Animator>();
        if (_animator == null) return;
        _animator.speed = 1;
        _animator.SetTrigger("Init");

        // Subtract 1 minute from timeline length beceause clock doesn't show it
        float timelineLength = M.LM.currentTimeline.GetWholeTime();

        // A whole time of 11 gives a speed of 1/10 = 0.1.
        _clockSpeed = 1 / (timelineLength - 1);
    }

    public void OnClockFinish()
    {
        M.UI.gamePlayMenu.dayEndPopup.Open();
    }
}
