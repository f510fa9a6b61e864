/*
 * Removes a spawned actor, optionally after walking it along the inherited ACT route. Play repeats
 * the base start steps rather than calling ACT's Play, so no emotes or bubble run. It renames the
 * actor ToDespawn and then either starts Move with DespawnActor as the callback or despawns at
 * once through Skip. DespawnActor destroys the object and drops its name from the Timeline's and
 * M.LM's spawned lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventDESPAWN : TimelineEventACT
{
    public override void Play()
    {
        started = true;
        M.EM.OnTimelineEventStarted(this);

        if (M.LM.spawnedActors.ContainsKey(_actorName))
        {
            _actorGameObject = M.LM.spawnedActors[_actorName];
        }
        if (_actorGameObject == null)
        {
            Finish();
            M.DM.LogTimelineError("Trying to despawn actor that has not been spawned.", _actorName);
            return;
        }
        _actorGameObject.name = "ToDespawn";

        if (_places.Count > 0)
        {
            Move(_actorGameObject, _places, () =>
                {
                    DespawnActor();
                });
            // The event finishes as soon as the walk starts; the actor is destroyed later, when
            // Move reaches the end of the queue.
            Finish();

            return;
        }

        Skip();
    }

    public override void Skip()
    {
        if (M.LM.spawnedActors.ContainsKey(_actorName))
        {
            _actorGameObject = M.LM.spawnedActors[_actorName];
        }
        if (_actorGameObject == null)
        {
            Finish();
            M.DM.LogTimelineError("Trying to despawn actor that has not been spawned.", _actorName);
            return;
        }
        _actorGameObject.name = "ToDespawn";

        DespawnActor();

        Finish();
    }

    /// <summary>
    /// The GameObject is destroyed by reference and the list entries are removed by _actorName, so
    /// the ToDespawn rename does not affect removal.
    /// </summary>
    void DespawnActor()
    {
        var timeline = GetComponent<Timeline>();

        started = true;
        if (_actorName == null)
        {
            M.DM.LogTimelineError("Actor name for SPAWN event cannot be empty", _actorName);
            return;
        }

        if (_actorGameObject == null || _actorGameObject.GetComponent<Actor>() == null)
        {
            M.DM.LogTimelineError("Could not find actor: ", _actorName);
            return;
        }

        Destroy(_actorGameObject);

        timeline.spawnedActors.Remove(_actorName);
        M.LM.spawnedActors.Remove(_actorName);
    }
}
