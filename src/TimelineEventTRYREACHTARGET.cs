/*
 * Timeline step that sends a spawned actor toward a list of path targets. Init resolves the first
 * name to the moving actor and the rest to associated actors, logging an error for each one that
 * is not spawned. It also looks up each place among the active path targets. Play hands the
 * targets, associated actors and walk animation to the actor's ClickableActor and starts
 * TryReachTarget. It finishes at once, without waiting for arrival, and Skip does the same.
 */
using System.Collections.Generic;

public class TimelineEventTRYREACHTARGET : TimelineEvent
{
    private Actor _actor;
    private List<Actor> associatedActors;
    private List<PathTarget> _targets;
    private string _animationName = "";

    public void Init(string[] actorNames, string animName, string[] placeNames)
    {
        // actorNames needs at least one entry; the first entry is the actor that moves.
        string actorName = actorNames[0];
        List<string> associatedActorNames = new List<string>();
        for (int i = 1; i < actorNames.Length; i++)
        {
            associatedActorNames.Add(actorNames[i]);
        }

        if (M.LM.spawnedActors.ContainsKey(actorName))
        {
            var actorObject = M.LM.spawnedActors[actorName];
            if (actorObject != null)
            {
                _actor = actorObject.GetComponent<Actor>();
            }
        }
        else
        {
            M.DM.LogTimelineError("Trying to call TRY REACH TARGET on actor, but actor is not spawned.", actorName);
        }

        associatedActors = new List<Actor>();
        for (int i = 0; i < associatedActorNames.Count; i++)
        {
            var associatedName = associatedActorNames[i];
            if (M.LM.spawnedActors.ContainsKey(associatedName))
            {
                var associatedObject = M.LM.spawnedActors[associatedName];
                if (associatedObject != null)
                {
                    associatedActors.Add(associatedObject.GetComponent<Actor>());
                }
            }
            else
            {
                M.DM.LogTimelineError("Trying to call TRY REACH TARGET on actor, but actor is not spawned.", associatedName);
            }
        }

        _targets = new List<PathTarget>();
        foreach (string placeName in placeNames)
        {
            _targets.Add(C.FindActiveListElementByName(M.LM.pathTargets, placeName));
        }

        // An empty animation name falls back to "walk".
        _animationName = animName == "" ? "walk" : animName;
    }

    public override void Play()
    {
        base.Play();
        // Expects Init to have resolved _actor and the actor to carry a ClickableActor.
        var clickableActor = _actor.GetComponent<ClickableActor>();
        clickableActor.SetTargets(_targets);
        clickableActor.SetAssociatedActors(associatedActors);
        clickableActor.SetWalkAnimationName(_animationName);
        clickableActor.TryReachTarget();
        Finish();
    }

    public override void Skip()
    {
        Play();
    }
}
