/*
 * Moves the scene camera to a position and scale over a duration, and finishes in the callback
 * when the move completes.
 */
using UnityEngine;

public class TimelineEventCAMERA : TimelineEvent
{
    private Vector2 _position;
    private float _scale;
    private float _duration;

    public void Init(Vector2 position, float scale, float duration)
    {
        _position = position;
        _scale = scale;
        _duration = duration;
    }

    public override void Play()
    {
        base.Play();

        M.UI.cameraManager.MoveSceneCamera(new Vector2(_position.x, _position.y), _scale, _duration, CameraMoveFinished);
    }

    /// <summary>
    /// Jumps straight there with zero duration and no callback, then finishes through base.Skip.
    /// </summary>
    public override void Skip()
    {
        M.UI.cameraManager.MoveSceneCamera(new Vector2(_position.x, _position.y), _scale, 0, null);
        base.Skip();
    }

    void CameraMoveFinished()
    {
        Finish();
    }
}
