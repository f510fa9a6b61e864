/*
 * Pools score labels; clearing a label resets nothing.
 */
using UnityEngine;

public class ScoreLabelPool : ObjectPool<ScoreLabel>
{
    protected override void ClearObject(ScoreLabel objectToClear)
    {
    }
}
