/*
 * Timeline step that toggles a named object. It first tries each state as an animation attachment
 * on a spawned actor of that name. Only if that fails does it toggle a registered Togglable
 * through each state in order. The togglable is recorded on the owning Timeline and, once only, in
 * the level-wide used list. Skipping plays the event.
 */
using System.Collections.Generic;

public class TimelineEventTOGGLE : TimelineEvent
{
    private string _objectName;
    private Queue<string> _states;

    public void Init(string objectName, Queue<string> states)
    {
        _objectName = objectName;
        _states = states;
    }

    public override void Play()
    {
        base.Play();
        bool haveBeenToggled = false;

        // Try to toggle object's attachments (if it has any)
        // If no attachments are found, then try to toggle togglable
        Queue<string> attachments = new Queue<string>(_states);
        while (attachments.Count > 0)
        {
            // Every call looks up the same actor, so all states give the same result; with no
            // states the loop does nothing and the togglable path runs.
            haveBeenToggled = TryToggleAnimationAttachments(attachments.Dequeue());
        }
        
        if (!haveBeenToggled)
        {
            ToggleTogglable();
        }
        Finish();
    }

    private void ToggleTogglable()
    {
        Togglable togglable = null;
        if (M.LM.togglableObjects.ContainsKey(_objectName))
        {
            togglable = M.LM.togglableObjects[_objectName];
        }
        if (togglable == null)
        {
            M.DM.LogTimelineWarning("Object is not togglable", _objectName);
            base.Skip();
            return;
        }
        GetComponent<Timeline>().usedTogglables.Add(togglable);

        if (!M.LM.usedTogglables.Contains(togglable))
        {
            M.LM.usedTogglables.Add(togglable);
        }
        string state = null;
        // With no states, Toggle receives null.
        if (_states.Count == 0)
        {
            togglable.Toggle(state);
            return;
        }
        // Dequeue empties _states, so a later Play on this event finds no states and toggles with
        // null.
        while (_states.Count > 0)
        {
            state = _states.Dequeue();
            togglable.Toggle(state);
        }
    }

    private bool TryToggleAnimationAttachments(string attachment)
    {
        Actor actor = null;
        if (M.LM.spawnedActors.ContainsKey(_objectName))
        {
            actor = M.LM.spawnedActors[_objectName].GetComponent<Actor>();
        }

        if (actor == null)
        {
            return false;
        }
        else
        {
            actor.ToggleAnimationAttachment(attachment);
            return true;
        }
    }

    public override void Skip()
    {
        Play();
    }
}
