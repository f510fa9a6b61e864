/*
 * Sets the inventory size of a named operative. Play runs Skip, which finds the object with
 * GameObject.Find, requires an Operative, and writes InventorySize before finishing through
 * base.Skip.
 */
using UnityEngine;

public class TimelineEventINVENTORY : TimelineEvent
{
    private int _size;
    private string _actor;
    private Operative _actorOperative;

    public void Init(string actorName, int size)
    {
        // An empty name is logged and leaves _actor and _size unset.
        if (actorName == "")
        {
            M.DM.LogTimelineError("INVENTORY Actor cannot be empty", _actor);
            return;
        }
        _actor = actorName;
        _size = size;
    }

    public override void Play()
    {
        base.Play();
        Skip();
    }

    public override void Skip()
    {
        var actor = GameObject.Find(_actor);

        if (actor == null)
        {
            M.DM.LogTimelineError("INVENTORY Actor is not in the scene", _actor);
            return;
        }
        _actorOperative = actor.GetComponent<Operative>();
        if (_actorOperative == null)
        {
            M.DM.LogTimelineError("INVENTORY Actor doesn't have inventory", _actor);
            _actorOperative = null;
            return;
        }

        // A size outside 0 to 6 is logged but still written, so 8 produces a log and InventorySize
        // 8.
        if (_size < 0 || _size > 6)
        {
            M.DM.LogTimelineError("INVENTORY bad inventory size", _size.ToString());
        }
        _actorOperative.InventorySize = _size;

        base.Skip();
    }
}
