/*
 * Links selectable slots into a navigation graph with one neighbour per compass direction, and
 * routes selection and input to each slot's first active SelectableObject. GetNeighbour prefers an
 * active per-level override and falls back to the fixed neighbour field. The GetActiveNeighbour
 * and GetExtendedActiveNeighbour methods walk that graph past inactive slots. Select caches the
 * active object, and later GetInteractionGameObject and TryHandleButtonEvent calls go to that
 * cache, so Select must run before button input is routed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/* Slots of the SelectableGrid apear in the place of one or more special SelectableMaps (e.g. desks, chairs, racks)
 * 
 * SelectableSlots (unlike SelectableMaps) have pointers to their neighbours in all directions.
 * Their general role is to alllow for seamless navigation accros the map, avoiding possible dead-ends on the colider geometry
 * The neighbours can be overriden per scene basis with the use of the NeighbourOverride class
 * 
 * SelectableSlots can contain multiple SelectableObjects
 * The first active SelectableObject is the one that gets selected and handles the button events
 * */

public class SelectableSlot: MonoBehaviour
{
    public SelectableSlot neighbourN;
    public NeighbourOverride[] overridesN;
    public SelectableSlot neighbourNE;
    public NeighbourOverride[] overridesNE;
    public SelectableSlot neighbourE;
    public NeighbourOverride[] overridesE;
    public SelectableSlot neighbourSE;
    public NeighbourOverride[] overridesSE;
    public SelectableSlot neighbourS;
    public NeighbourOverride[] overridesS;
    public SelectableSlot neighbourSW;
    public NeighbourOverride[] overridesSW;
    public SelectableSlot neighbourW;
    public NeighbourOverride[] overridesW;
    public SelectableSlot neighbourNW;
    public NeighbourOverride[] overridesNW;

    public GameObject selectionFrame;
    public SelectableObject[] selectableObjects;

    /// <summary>
    /// Only Select sets this, so it stays null until the first Select call.
    /// </summary>
    private SelectableObject _activeSelectableObject;

    /// <summary>
    /// A slot counts as active while any of its objects reports active.
    /// </summary>
    public bool IsActive { get { return GetActiveStation() != null; } }

    public SelectableSlot GetNeighbour(InputManager.AxisDirection direction)
    {
        // Overrides for the current level win only when one of them is active. Otherwise the plain
        // field is returned, even if that slot is inactive.
        List<SelectableSlot> overridenNeighbour = GetOverridenNeighbour(direction);
        SelectableSlot activeNeighbour = GetActiveNeighbour(overridenNeighbour);
        if (activeNeighbour != null)
        {
            return activeNeighbour;
        }

        switch (direction)
        {
            case InputManager.AxisDirection.N:
                return neighbourN;
            case InputManager.AxisDirection.NE:
                return neighbourNE;
            case InputManager.AxisDirection.E:
                return neighbourE;
            case InputManager.AxisDirection.SE:
                return neighbourSE;
            case InputManager.AxisDirection.S:
                return neighbourS;
            case InputManager.AxisDirection.SW:
                return neighbourSW;
            case InputManager.AxisDirection.W:
                return neighbourW;
            case InputManager.AxisDirection.NW:
                return neighbourNW;
        }
        return null;
    }

    public List<SelectableSlot> GetOverridenNeighbour(InputManager.AxisDirection direction)
    {
        List<SelectableSlot> overridenSlots = new List<SelectableSlot>();
        // Starts empty, so a direction outside the switch yields an empty list.
        NeighbourOverride[] checkedOverride = new NeighbourOverride[0];

        switch (direction)
        {
            case InputManager.AxisDirection.N:
                checkedOverride = overridesN;
                break;
            case InputManager.AxisDirection.NE:
                checkedOverride = overridesNE;
                break;
            case InputManager.AxisDirection.E:
                checkedOverride = overridesE;
                break;
            case InputManager.AxisDirection.SE:
                checkedOverride = overridesSE;
                break;
            case InputManager.AxisDirection.S:
                checkedOverride = overridesS;
                break;
            case InputManager.AxisDirection.SW:
                checkedOverride = overridesSW;
                break;
            case InputManager.AxisDirection.W:
                checkedOverride = overridesW;
                break;
            case InputManager.AxisDirection.NW:
                checkedOverride = overridesNW;
                break;
        }

        if (checkedOverride == null)
        {
            return null;
        }

        for (int i = 0; i < checkedOverride.Length; i++)
        {
            NeighbourOverride neighbourOverride = checkedOverride[i];
            // Only overrides whose level name matches the loaded level apply. All matches are
            // kept, and GetActiveNeighbour takes the first active one.
            if (neighbourOverride.LevelName == M.LM.LevelID)
            {
                overridenSlots.Add(neighbourOverride.neighbourSlot);
            }
        }

        return overridenSlots;
    }

    // Not just the immediate neighbour, but also neighbour's neighbour (if immediate is empty)
    public SelectableSlot GetExtendedActiveNeighbour(InputManager.AxisDirection direction)
    {
        SelectableSlot retSlot = GetActiveNeighbour(direction);
        if (retSlot != null)
        {
            return retSlot;
        }

        // Fallback: step once to the neighbour in the direction M.IN.GetPreviousDirection gives
        // and take it if it is active, otherwise walk on from it in the original direction. If
        // that finds nothing, repeat with M.IN.GetNextDirection.
        SelectableSlot slot = GetNeighbour(M.IN.GetPreviousDirection(direction));
        if (slot != null)
        {
            if (slot.IsActive)
            {
                return slot;
            }
            else
            {
                retSlot = slot.GetActiveNeighbour(direction);
            }
        }

        if (retSlot == null)
        {
            slot = GetNeighbour(M.IN.GetNextDirection(direction));
            if (slot != null)
            {
                if (slot.IsActive)
                {
                    return slot;
                }
                else
                {
                    retSlot = slot.GetActiveNeighbour(direction);
                }
            }
        }

        return retSlot;
    }

    public SelectableSlot GetActiveNeighbour(InputManager.AxisDirection direction)
    {
        SelectableSlot slot = GetNeighbour(direction);
        // A slot that points back at itself ends the walk instead of recursing.
        if (slot == null || slot == this)
        {
            return null;
        }

        if (slot.IsActive)
        {
            return slot;
        }

        // The recursion skips inactive slots in a straight line. If B east of A is inactive and C
        // east of B is active, A.GetActiveNeighbour(E) returns C.
        return slot.GetActiveNeighbour(direction);
    }

    public SelectableSlot GetActiveNeighbour(List<SelectableSlot> neighbours)
    {
        for (int i = 0; i < neighbours.Count; i++)
        {
            SelectableSlot neighbour = neighbours[i];
            if (neighbour.IsActive)
            {
                return neighbour;
            }
        }

        return null;
    }

    /// <summary>
    /// The active object is re-evaluated on every Select call. The cached reference is what later
    /// button events are sent to. When no object is active on select the frame is left untouched
    /// and the previous cache is replaced with null.
    /// </summary>
    public void Select(bool selectValue)
    {
        SelectableObject previousSelectableObject = _activeSelectableObject;
        _activeSelectableObject = GetActiveStation();
        if (_activeSelectableObject == null && selectValue)
            return;

        if (selectValue)
        {
            _activeSelectableObject.Select();
        }
        else
        {
            // On deselect, both the previously cached object and the newly found one are
            // deselected, but an object that is both is deselected only once.
            if (previousSelectableObject)
                previousSelectableObject.Deselect();
            if (_activeSelectableObject && _activeSelectableObject != previousSelectableObject)
                _activeSelectableObject.Deselect();
        }

        if (selectionFrame != null)
            selectionFrame.SetActive(selectValue);
    }

    public SelectableObject GetActiveStation()
    {
        // Array order sets priority: the earliest object that reports active wins.
        for (int i = 0; i < selectableObjects.Length; i++)
        {
            if (selectableObjects[i].CheckIfActive())
            {
                return selectableObjects[i];
            }
        }

        return null;
    }

    public GameObject GetInteractionGameObject(InputManager.ActionButtonType buttonType)
    {
        if (_activeSelectableObject == null)
        {
            return null;
        }

        return _activeSelectableObject.GetInteractionGameObject(buttonType);
    }

    public bool TryHandleButtonEvent(InputManager.ActionButtonType buttonType, InputManager.ActionButtonEventType eventType)
    {
        if (_activeSelectableObject == null)
        {
            return false;
        }

        // Buttons go only to the object cached by Select, not to a fresh lookup.
        return _activeSelectableObject.TryHandleButtonEvent(buttonType, eventType);
    }

    public bool TryHandleDirection(InputManager.AxisDirection direction)
    {
        // Direction input is offered to every object in order, active or not, and the first one
        // that accepts it consumes it.
        for (int i = 0; i < selectableObjects.Length; i++)
        {
            SelectableObject selectableObj = selectableObjects[i];
            if (selectableObj.TryHandleDirection(direction))
            {
                return true;
            }
        }

        return false;
    }

    public List<SelectableSlot> GetAllNeighbours()
    {
        List<SelectableSlot> neighbours = new List<SelectableSlot>();
        var eValues = Enum.GetValues(typeof(InputManager.AxisDirection));
        int dirCount = eValues.Length;

        // Casting 0..n-1 covers every direction only while AxisDirection's values run contiguously
        // from zero.
        for (int i = 0; i < dirCount; i++)
        {
            InputManager.AxisDirection direction = (InputManager.AxisDirection)i;
            SelectableSlot neighbour = GetNeighbour(direction);
            if (neighbour != null)
            {
                // Different directions can lead to the same slot, so duplicates are dropped.
                if (!neighbours.Contains(neighbour))
                {
                    neighbours.Add(neighbour);
                }
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Depth-first walk over every slot reachable through GetNeighbour, including the current
    /// level's overrides. The caller's list collects the result and can be prefilled to exclude
    /// slots.
    /// </summary>
    public void GetAllExtendedNeighbours(ref List<SelectableSlot> extendedNeighbours)
    {
        List<SelectableSlot> neighbours = GetAllNeighbours();

        foreach (SelectableSlot slot in neighbours)
        {
            // Recursing only into newly added slots stops cycles, such as two slots that name each
            // other as neighbours.
            if (!extendedNeighbours.Contains(slot))
            {
                extendedNeighbours.Add(slot);
                slot.GetAllExtendedNeighbours(ref extendedNeighbours);
            }
        }
    }

    /// <summary>
    /// Set in the inspector. neighbourSlot replaces the plain neighbour only in the level whose ID
    /// equals LevelName.
    /// </summary>
    [Serializable]
    public class NeighbourOverride
    {
        [SerializeField]
        private string _levelName;
        public SelectableSlot neighbourSlot;
        public string LevelName { get { return _levelName; } }
    }
}
