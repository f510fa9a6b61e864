/*
 * Starts a minigame, passing it this event, the actors, an animation name and the text; nothing in
 * this class calls Finish.
 */
using UnityEngine;

public class TimelineEventMINIGAME : TimelineEvent
{
    private Minigame minigame;
    private string _text;
    private string[] _actors;
    private string _animName;

    public void Init(Minigame mg, string[] actors,string animaName, string txt)
    {
        minigame = mg;
        _text = txt;
        _actors = actors;
        _animName = animaName;
    }

    public override void Play()
    {
        base.Play();
        minigame.Init(this, _actors, _animName, _text);

        minigame.OnMinigameStart();
    }

    /// <summary>
    /// A skip before Play plays first, so the minigame is initialised before OnMinigameSkip.
    /// </summary>
    public override void Skip()
    {
        if (!started)
        {
            Play();
        }
        minigame.OnMinigameSkip();
    }
}
