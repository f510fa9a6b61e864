/*
 * Moves an actor from the level's spawned-actor registry to a fixed position in one step, then
 * sets its animation and its path nodes. Init must run first to store the actor name, position,
 * animation and optional path target. Play calls Skip directly, so playing and skipping run the
 * same code, and both end by finishing the event.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventTELEPORT : TimelineEvent
{
    string _actor;
    GameObject _actorGameObject;
    Vector3 _place;
    PathTarget _pathTarget;
    string _animationName;

    public void Init(string actorName, Vector3 place, string animationName, PathTarget pt = null)
    {
        // On an empty name Init returns early and leaves _actor null, so Skip later takes the
        // missing-actor branch and just finishes.
        if (actorName == "")
        {
            M.DM.LogTimelineError("Actor name for TELEPORT cannot be empty", _actor);
            return;
        }

        _actor = actorName;
        _place = place;
        _pathTarget = pt;
        _animationName = animationName;
    }

    public override void Play()
    {
        base.Play();
        Skip();
    }

    /// <summary>
    /// Skip does the real work, so a skipped teleport still moves the actor.
    /// </summary>
    public override void Skip()
    {
        if (_actor != null && M.LM.spawnedActors.ContainsKey(_actor))
        {
            _actorGameObject = M.LM.spawnedActors[_actor];
        }

        if (_actorGameObject == null)
        {
            M.DM.LogTimelineError("Actor is not in the scene", _actor);
            // Finishes the event even when the actor is missing.
            base.Skip();
            return;
        }
        else
        {
            // An actor without an Actor component is treated like a missing one and nothing is
            // moved.
            if (_actorGameObject.GetComponent<Actor>() == null)
            {
                M.DM.LogTimelineError("Actor hasn't actor component", _actor);
                _actorGameObject = null;
                base.Skip();
                return;
            }
        }

        if (_actorGameObject != null)
        {
            Movement m = _actorGameObject.GetComponent<Movement>();

            if (m != null)
            {
                // Any movement in progress is halted before the position is set.
                m.Stop();
            }

            _actorGameObject.transform.position = _place;

            Actor a = _actorGameObject.GetComponent<Actor>();
            if (a != null)
            {
                // An empty animation name clears the current animation instead of queueing a
                // one-item sequence.
                if (_animationName == "")
                {
                    a.ClearAnimation();
                }
                else
                {
                    Queue<string> sequence = new Queue<string>();
                    sequence.Enqueue(_animationName);
                    float delay;
                    a.PlaySequence(sequence, out delay, true);
                }
                
            }

            // An enabled PathWalker is reused if there is one; otherwise one is added, so SetNodes
            // below always has a walker.
            PathWalker p = C.GetEnabledComponent<PathWalker>(_actorGameObject);
            if (p == null)
            {
                p = _actorGameObject.AddComponent<PathWalker>();
            }

            if (_pathTarget == null)
            {
                // Without a path target the walker is cleared of nodes.
                p.SetNodes(null, null);
            }
            else
            {
                // The actor is seated before the nodes are set.
                HandleSit(p);
                p.SetNodes(_pathTarget.node, _pathTarget.node);
            }            
        }

        base.Skip();
    }

    private void HandleSit(PathWalker pathWalker)
    {
        if (_pathTarget != null)
        {
            Chair chair = _pathTarget.seat;

            if (chair != null)
            {
                // The Actor passed to Sit is the one on the walker's own object.
                chair.Sit(pathWalker.GetComponent<Actor>());
            }
        }
    }
}
