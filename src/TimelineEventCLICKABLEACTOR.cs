/*
 * Makes a spawned actor clickable by adding a ClickableActor component bound to a path target,
 * finishing in the same frame.
 */
using UnityEngine;

public class TimelineEventCLICKABLEACTOR : TimelineEvent
{
    private Actor _actor;
    private PathTarget _target;
    private bool _ignoreClicksBetweenStops;

    /// <summary>
    /// The actor and the target are resolved here at Init, not at Play, so an actor spawned later
    /// is not seen. A spawned entry without an Actor component leaves _actor null with no log.
    /// </summary>
    public void Init(string actorName, string placeName, bool ignoreClicksBetweenStops)
    {
        _ignoreClicksBetweenStops = ignoreClicksBetweenStops;

        if (M.LM.spawnedActors.ContainsKey(actorName))
        {
            GameObject actor = M.LM.spawnedActors[actorName];
            if (actor != null)
            {
                _actor = actor.GetComponent<Actor>();
            }
        }
        else
        {
            M.DM.LogTimelineError("Trying to set clickable actor, but actor is not spawned.", actorName);
        }

        _target = C.FindActiveListElementByName(M.LM.pathTargets, placeName);
    }

    public override void Play()
    {
        base.Play();

        // Adds nothing if the actor was missing at Init. Every Play adds another ClickableActor.
        if (_actor != null)
        {
            _actor.gameObject.AddComponent<ClickableActor>().Init(_target, _ignoreClicksBetweenStops);
        }

        Finish();
    }

    /// <summary>
    /// Skip repeats Play, so skipping still adds the component.
    /// </summary>
    public override void Skip()
    {
        Play();
    }
}
