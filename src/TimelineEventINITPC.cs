/*
 * Turns a named actor into an Operative held in the first free slot of M.LM.operatives. Skip picks
 * the slot, and InitPC spawns or reuses the actor, checks for its Spawn_ point, replaces any
 * PathWalker with a new Operative component and places it on a node. For a new operative, Skip
 * then assigns the slot's role and stores the operative in the slot. Play only adds the base start
 * steps before Skip.
 */
using System;
using UnityEngine;

public class TimelineEventINITPC : TimelineEvent
{
    private string _actor;
    protected bool _ignoreIdleAnimation;

    /// <summary>
    /// _actor comes from the actorName entry of the parsed parameters. An igi entry sets
    /// _ignoreIdleAnimation, which InitPC copies onto the Operative.
    /// </summary>
    public void Init(string actorParamsString)
    {
        var actorNameParameter = "actorName";

        var textParams = C.GetTimelineParams(actorParamsString, actorNameParameter);

        _actor = textParams[actorNameParameter];

        _ignoreIdleAnimation = textParams.ContainsKey("igi");
    }

    public override void Play()
    {
        base.Play();
        Skip();
    }

    public override void Skip()
    {
        // The index of the first empty slot becomes the role: slots [op, null, null, null] give i
        // = 1 and role (Operative.Role)1. A reused operative leaves the slot empty, and a null
        // result skips Idle.
        var i = Array.FindIndex(M.LM.operatives, o => o == null);
        if (i >= 0)
        {
            bool newOperative;
            var op = InitPC(_actor, out newOperative);
            if (newOperative)
            {
                op.role = (Operative.Role)i;
                M.LM.operatives[i] = op;
            }
            if (op != null)
            {
                op.Idle();
            }
        }
        else
        {
            M.DM.LogTimelineError("Could not spawn another operative, because all 4 opertaives are already spawned", _actor);
        }

        Finish();
    }

    /// <summary>
    /// Returns null, with newOperative false, when the Spawn_ object or its SpawnPoint is missing,
    /// even if the actor was just instantiated. An actor that already has an Operative is returned
    /// as it is, with newOperative false.
    /// </summary>
    Operative InitPC(string actorName, out bool newOperative)
    {
        newOperative = false;

        var timeline = GetComponent<Timeline>();

        started = true;
        GameObject actor = null;

        if (M.LM.spawnedActors.ContainsKey(actorName))
        {
            actor = M.LM.spawnedActors[actorName];
        }
        else
        {
            actor = Instantiate(GetActorPrefab(actorName));

            actor.name = actorName;
            actor.GetComponent<Actor>().Init();
            timeline.spawnedActors.Add(actorName);
            M.LM.spawnedActors.Add(actorName, actor);
        }

        var parent = GameObject.Find("Operatives");
        if (parent != null)
        {
            actor.transform.parent = parent.transform;
        }

        var spawnPointGO = GameObject.Find("Spawn_" + actorName);
        if (spawnPointGO == null)
        {
            M.DM.LogTimelineError("Could not find Spawn_" + actorName + "game object in the scene", "");
            return null;
        }
        var spawnPoint = spawnPointGO.GetComponent<SpawnPoint>();
        if (spawnPoint == null)
        {
            M.DM.LogTimelineError("Spawn_" + actorName + "game object doesnt have a SpawnPoint component", "");
            return null;
        }

        Operative operative = actor.GetComponent<Operative>();
        if (operative != null)
        {
            M.DM.LogTimelineError(actor.name + " already is an operative!", "");
            return operative;
        }

        newOperative = true;
        PathWalker pathWalker = actor.GetComponent<PathWalker>();
        Node currentPathWalkerNode = null;
        if (pathWalker != null)
        {
            // The walker's current node is kept so the operative starts where the actor stood.
            // enabled is cleared because Destroy only removes the component at the end of the
            // frame.
            currentPathWalkerNode = pathWalker.Current;
            pathWalker.enabled = false;
            Destroy(pathWalker);
        }
        operative = actor.AddComponent<Operative>();
        operative.ignoreIdleAnimation = _ignoreIdleAnimation;
        operative.Init();
        // With no earlier walker node, the spawn point's node is used, and the actor is moved onto
        // that node's position.
        var node = currentPathWalkerNode == null ? spawnPoint.spawn : currentPathWalkerNode;
        operative.SetNodes(node, node);
        operative.transform.position = node.transform.position;

        return operative;
    }

    /// <summary>
    /// The prefab key is the text before the first underscore: Clerk_2 loads the Clerk prefab.
    /// </summary>
    private GameObject GetActorPrefab(string actorName)
    {
        var split = actorName.Split('_');
        return M.LM.actorPrefabs[split[0]];
    }
}
