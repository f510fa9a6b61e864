/*
 * Lets a GameObject keep lists of callbacks for button down, up and hold events and run them when
 * Click is called with one of those types. Click first records the event position, then invokes
 * the serialized EventTrigger callback with this object as the selected object, and finally runs
 * the actions registered for that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

 public class ClickCallback : MonoBehaviour {

    List<Action> _mouseDownActions = new List<Action>();
    List<Action> _mouseUpActions = new List<Action>();
    List<Action> _mouseHoldActions = new List<Action>();

    public bool gameplayOnly = false;
    [HideInInspector]
    public Vector3 eventPosition = Vector3.zero;

    public EventTrigger.TriggerEvent callback;

    public void AddAction(InputManager.ActionButtonEventType mouseEventType, Action action) {
        GetActions(mouseEventType).Add(action);
    }

    public void RemoveAction(InputManager.ActionButtonEventType mouseEventType, Action action) {
        GetActions(mouseEventType).Remove(action);
    }

    public void Click(InputManager.ActionButtonEventType mouseEventType, Vector3 evPos) {
        eventPosition = evPos;
        var eventData = new BaseEventData(EventSystem.current);
        eventData.selectedObject = gameObject;

        if(callback != null) {
            callback.Invoke(eventData);
        }

        var actions = GetActions(mouseEventType);
        // The count is read once before the loop, so an action added while the loop runs is not
        // called until the next click.
        for (int i = 0, c = actions.Count; i < c; i++) {
            actions[i]();
        }
    }

    private List<Action> GetActions(InputManager.ActionButtonEventType mouseEventType) {
        // An event type outside the three cases returns a fresh empty list. Adding to that list is
        // lost, and removing from it does nothing.
        List<Action> list = new List<Action>();
        switch (mouseEventType) {
            case InputManager.ActionButtonEventType.ButtonDown:
                list = _mouseDownActions;
                break;
            case InputManager.ActionButtonEventType.ButtonUp:
                list = _mouseUpActions;
                break;
            case InputManager.ActionButtonEventType.ButtonHold:
                list = _mouseHoldActions;
                break;
        }
        return list;
    }
}
