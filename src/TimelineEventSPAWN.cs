/*
 * Places a named actor into the scene once, guarded by _done, whether the event is played or
 * skipped. It reuses a scene object with that name or instantiates the declared prefab, then
 * positions it at a PathTarget's seat or node or at a StoryGrid coordinate. It registers the actor
 * with the timeline and in M.LM.spawnedActors, then seats it on the target's chair if there is
 * one.
 */
using System;
using UnityEngine;

public class TimelineEventSPAWN : TimelineEvent
{
    string _actor;
    Vector3 _position;
    /// <summary>
    /// Set only after a full spawn, so the early returns leave it false.
    /// </summary>
    bool _done;
    PathTarget _pathTarget;

    public override void Play()
    {
        base.Play();
        Skip();
    }

    public override void Skip()
    {
        SpawnActor();
        base.Skip();
    }

    public void Init(string actorName, Vector3 position)
    {
        _actor = actorName;
        _position = position;
    }

    public void Init(string actorName, PathTarget pathTarget)
    {
        _actor = actorName;
        _pathTarget = pathTarget;
    }

    private void SpawnActor()
    {
        if (_done) { return; }

        Timeline timeline = M.LM.currentTimeline;

        started = true;

        if (_actor == null)
        {
            M.DM.LogTimelineError("Actor name for SPAWN event cannot be empty", _actor);
        }

        // A name already in spawnedActors is not spawned twice.
        if (M.LM.spawnedActors.ContainsKey(_actor))
        {
            M.DM.LogTimelineError("Actor is already spawned", _actor);
            return;
        }

        // A scene object with the same name is reused as is, without being repositioned.
        GameObject newNPC = GameObject.Find(_actor);

        if (newNPC == null)
        {
            GameObject actorPrefab = GetActorPrefab(_actor);

            if (actorPrefab == null)
            {
                return;
            }

            newNPC = Instantiate(actorPrefab);

            if (newNPC == null)
            {
                M.DM.LogTimelineError("Failed to spawn actor", _actor);
                return;
            }

            newNPC.name = _actor;

            if (_pathTarget != null)
            {
                if(_pathTarget.seat != null)
                {
                    newNPC.transform.position = _pathTarget.seat.transform.position;
                }
                else
                {
                    newNPC.transform.position = _pathTarget.transform.position;
                }                
                PathWalker npcPathWalker = newNPC.AddComponent<PathWalker>();
                npcPathWalker.SetNodes(_pathTarget.node, _pathTarget.node);
            }
            else
            {
                Transform sg = FindObjectOfType<StoryGrid>().transform; 
                // x and y are a point in the grid's local space; z is then applied as an offset
                // along the actor's own z axis.
                newNPC.transform.position = sg.TransformPoint(new Vector3(_position.x, _position.y, 0));

                newNPC.transform.Translate(new Vector3(0.0f, 0.0f, _position.z), Space.Self);
            }            
        }

        timeline.spawnedActors.Add(_actor);
        M.LM.spawnedActors.Add(_actor, newNPC);

        Actor actor = newNPC.GetComponent<Actor>();
        if (actor != null)
        {
            actor.Init();
        }
        else
        {
            M.DM.LogTimelineError("Object has been found in the scene but does not have an ACTOR component: ", _actor);
        }

        HandleSit(actor); // Add to sit position after all components are loaded, to prevent null pointer
        _done = true;
    }

    /// <summary>
    /// Returns null for an undeclared name or a prefab without an Actor, and SpawnActor then stops
    /// without registering anything.
    /// </summary>
    private GameObject GetActorPrefab(string actorName)
    {
        string actorPrefabName = C.GetActorPrefabName(actorName);

        if (M.LM.actorPrefabs.ContainsKey(actorPrefabName))
        {
            GameObject actorPrefab = M.LM.actorPrefabs[actorPrefabName];
            if (actorPrefab.GetComponent<Actor>() == null)
            {
                M.DM.LogTimelineError("Actor is hasn't actor component", actorPrefabName);
                return null;
            }
            else
            {
                return actorPrefab;
            }
        }
        else
        {
            M.DM.LogTimelineError("You try to spawn actor that had not been declared for this level", actorPrefabName);
            return null;
        }
    }

    private void HandleSit(Actor actor)
    {
        if (_pathTarget != null)
        {
            Chair chair = _pathTarget.seat;

            if (chair != null)
            {
                chair.Sit(actor);
            }
        }
    }
}
