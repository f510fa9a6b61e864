/*
 * Makes the first named actor a StoryCustomer at a named place and the rest its followers. Play
 * spawns or reuses each actor, strips the main actor's Customer or PathWalker, and adds and
 * initialises a StoryCustomer on the place's CustomerTarget node. It records that actor in the
 * Timeline's spawnedCustomers, then gives each other actor a Follower placed on the matching
 * FollowerTarget. Everything happens in one frame, and the event finishes at the end of Play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventINITSC : TimelineEvent
{
    private string[] _actors;
    private string _place;

    public void Init(string[] actorNames, string place)
    {
        _actors = actorNames;
        _place = place;
    }

    public override void Play()
    {
        base.Play();

        GameObject actor = null;
        List<GameObject> otherActors = new List<GameObject>();
        var timeline = GetComponent<Timeline>();

        var actorName = "";
        var otherActorNames = new List<string>();
        // Index 0 is the main actor and every later name is a follower, so {A, B, C} makes A the
        // customer with followers B and C.
        for (int i = 0; i < _actors.Length; i++)
        {
            if (i == 0)
            {
                actorName = _actors[i];
            }
            else
            {
                otherActorNames.Add(_actors[i]);
            }
        }

        actor = GetActorGameObject(actorName);

        foreach (var name in otherActorNames)
        {
            var otherActorGo = GetActorGameObject(name);
            if (otherActorGo != null)
            {
                otherActors.Add(otherActorGo);
            }
        }

        var walker = actor.GetComponent<PathWalker>();

        Customer customer = actor.GetComponent<Customer>();

        StoryCustomer storyCustomer = actor.GetComponent<StoryCustomer>();
        Node point = null;

        // Only the first matching case runs. An existing StoryCustomer is logged; otherwise a
        // Customer is removed from spawnedCustomers and destroyed; otherwise a plain PathWalker is
        // destroyed.
        if (storyCustomer != null)
        {
            M.DM.LogTimelineError("Actor is a story customer already", actorName);
        }
        else if (customer != null)
        {
            timeline.spawnedCustomers.Remove(actor);
            Destroy(customer);
        }
        else if (walker != null)
        {
            Destroy(walker);
        }

        // Without a matching place or CustomerTarget, point stays null and the StoryCustomer gets
        // null nodes.
        var target = C.FindListElementByName(M.LM.pathTargets, _place);
        CustomerTarget customerTarget = null;
        if (target != null)
        {
            customerTarget = target.GetComponent<CustomerTarget>();
            if (customerTarget != null)
            {
                point = customerTarget.node;
            }
        }

        storyCustomer = actor.AddComponent<StoryCustomer>();
        storyCustomer.Init();
        storyCustomer.SetNodes(point, point);
        var bubbleSpeaker = storyCustomer.GetComponent<BubbleSpeaker>();
        if (bubbleSpeaker != null)
        {
            bubbleSpeaker.Init();
        }
        timeline.spawnedCustomers.Add(actor);

        FollowerTarget[] followerTargets = null;

        if (customerTarget != null)
        {
            followerTargets = customerTarget.GetComponents<FollowerTarget>();
        }

        for (int i = 0; i < otherActors.Count; i++)
        {
            var otherActor = otherActors[i];
            C.CustomizeName(otherActor, otherActor.name);
            var follower = otherActor.AddComponent<Follower>();

            // Followers are matched to FollowerTarget components by index; with three followers
            // and two targets, the third gets a Follower but no nodes.
            if (followerTargets != null && followerTargets.Length > i)
            {
                follower.SetNodes(followerTargets[i].node, followerTargets[i].node);
            }
            storyCustomer.followers.Add(follower);
        }

        Finish();
    }

    /// <summary>
    /// Reuses the spawned actor of that name or instantiates its prefab, then names it and records
    /// it in the Timeline's and M.LM's spawned lists.
    /// </summary>
    GameObject GetActorGameObject(string actorName)
    {
        var timeline = GetComponent<Timeline>();

        GameObject actor = null;

        if (M.LM.spawnedActors.ContainsKey(actorName))
        {
            actor = M.LM.spawnedActors[actorName];
        }
        else
        {
            actor = Instantiate(GetActorPrefab(actorName));

            actor.name = actorName;
            timeline.spawnedActors.Add(actorName);
            M.LM.spawnedActors.Add(actorName, actor);
        }
        return actor;
    }

    /// <summary>
    /// Play already finishes; base.Skip then sets started and calls Finish again.
    /// </summary>
    public override void Skip()
    {
        Play();
        base.Skip();
    }

    /// <summary>
    /// The prefab key is the text before the first underscore of the actor name.
    /// </summary>
    private GameObject GetActorPrefab(string actorName)
    {
        var split = actorName.Split('_');
        return M.LM.actorPrefabs[split[0]];
    }
}
