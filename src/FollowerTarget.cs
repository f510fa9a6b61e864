/*
 * Path target for followers; an arriving walker is set idle and onFinish is not invoked here.
 */
using UnityEngine;

public class FollowerTarget : PathTarget
{
    protected override Material DebugMaterial { get { return MaterialManager.GREY; } }

    public override void Interact(PathWalker walker, System.Action onFinish)
    {
        walker.Idle();
    }
}
