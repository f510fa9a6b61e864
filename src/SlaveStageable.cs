/*
 * A Stageable that forwards its own Interact calls to a master set through SetMaster; with no
 * master set, Interact does nothing. The master changes this object's stages through
 * SlaveInteract.
 */
using UnityEngine;

public class SlaveStageable : Stageable
{
    private Stageable _masterStageable;

    public override void Interact(ActionType at)
    {
        if (_masterStageable != null)
        {
            _masterStageable.Interact(at);
        }
    }

    // lo llama el master
    public void SlaveInteract(ActionType at)
    {
        // Calls the plain Stageable logic directly, so the master's call does not get forwarded
        // back to the master.
        base.Interact(at);
    }

    public void SetMaster(Stageable masterStageable)
    {
        _masterStageable = masterStageable;
    }
}
