using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of SelectableSlots navigated with the gamepad. The map keeps the current slot, moves it
/// with the stick through the slots' neighbours, passes button events to it and scrolls the
/// IRectScroller above it so that the slot is in view. Maps register with InputManager when they
/// are enabled; only the current map is active and shows its selection.
/// </summary>
public class SelectableMap : MonoBehaviour
{
    public bool gameplayMap;
    public SelectableSlot initialSlot;
    public SelectableSlot currentSlot;
    public List<SelectableSlot> slots = new List<SelectableSlot>();

    private bool _active;
    private bool _activatedByButton;
    private SelectableSlot _selectedSlot;

    /// <summary>
    /// A map enabled before the input manager is set up registers the next time it is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (M.IN != null && M.IN.Initialized)
        {
            M.IN.HandleMapEnable(this);
        }
    }

    private void OnDisable()
    {
        if (M.IN != null && M.IN.Initialized)
        {
            M.IN.HandleMapDisable(this);
        }
    }

    /// <summary>
    /// Without listed slots, the map holds every slot reachable from the initial slot. A
    /// SelectableSlotSelector on the map then picks the slot to start on.
    /// </summary>
    private void Start()
    {
        if (slots.Count == 0 && initialSlot != null)
        {
            slots.Add(initialSlot);
            initialSlot.GetAllExtendedNeighbours(ref slots);
        }

        SelectableSlotSelector slotSelector = GetComponent<SelectableSlotSelector>();

        if (slotSelector != null)
        {
            currentSlot = slotSelector.GetSlotFromMap(this);
        }
    }

    /// <summary>
    /// A slot set from outside (a popup choosing its first row) is selected once the map is active.
    /// </summary>
    private void Update()
    {
        if (_active && currentSlot != _selectedSlot)
        {
            SelectSlot(currentSlot);
        }
    }

    /// <summary>
    /// InputManager calls this every frame for the gameplay map, so a map already active stays as
    /// it is.
    /// </summary>
    public void Activate()
    {
        if (currentSlot == null)
        {
            currentSlot = initialSlot;
        }

        if (_active)
        {
            return;
        }

        _active = true;
        SelectSlot(currentSlot);
    }

    /// <summary>
    /// InputManager calls this every frame for the maps that are not current, so only an active
    /// map deselects its slot (stations share the controller hints).
    /// </summary>
    public void Deactivate()
    {
        if (!_active)
        {
            return;
        }

        _active = false;

        if (_selectedSlot != null)
        {
            _selectedSlot.Select(false);
        }

        _selectedSlot = null;
    }

    /// <summary>
    /// "Activate Map" (left bumper) is held like "Show Cursor" (right bumper): pressing it makes the
    /// map behind the current one current, releasing it gives control back. When the cursor is
    /// shown, it starts on the current map's selection.
    /// </summary>
    public void HandleActvationButtons(bool lbDown, bool lbUp, bool rbDown, bool rbUp)
    {
        if (lbDown && !M.IN.MapIsCurrent(this) && M.IN.GetPreviousMap() == this)
        {
            _activatedByButton = true;
            M.IN.SetActiveMap(this);
        }
        else if (lbUp && _activatedByButton)
        {
            _activatedByButton = false;
            Deactivate();
            M.IN.SetActiveMap();
        }

        if (rbDown && M.IN.MapIsCurrent(this) && M.IN.controllerCursor != null)
        {
            M.IN.controllerCursor.SetPosition(this);
        }
    }

    public void HandleButtonEvent(InputManager.ActionButtonType buttonType, InputManager.ActionButtonEventType eventType)
    {
        if (!_active || currentSlot == null)
        {
            return;
        }

        currentSlot.TryHandleButtonEvent(buttonType, eventType);
    }

    /// <summary>
    /// The current slot's objects may take the direction themselves; otherwise the selection moves
    /// to the nearest active neighbour that way. None (the stick back in its dead zone) does
    /// nothing.
    /// </summary>
    public void HandleDirection(InputManager.AxisDirection direction)
    {
        if (!_active || currentSlot == null || direction == InputManager.AxisDirection.None)
        {
            return;
        }

        if (currentSlot.TryHandleDirection(direction))
        {
            return;
        }

        SelectableSlot neighbour = currentSlot.GetExtendedActiveNeighbour(direction);

        if (neighbour != null)
        {
            SelectSlot(neighbour);
        }
    }

    public GameObject GetInteractionGameObject(InputManager.ActionButtonType buttonType)
    {
        if (currentSlot == null)
        {
            return null;
        }

        return currentSlot.GetInteractionGameObject(buttonType);
    }

    private void SelectSlot(SelectableSlot slot)
    {
        if (_selectedSlot != null && _selectedSlot != slot)
        {
            _selectedSlot.Select(false);
        }

        currentSlot = slot;
        _selectedSlot = slot;

        if (slot == null)
        {
            return;
        }

        slot.Select(true);

        // Lists in popups scroll so that the selected slot is fully visible.
        IRectScroller rectScroller = GetComponentInParent<IRectScroller>();

        if (rectScroller != null && !rectScroller.IfObjectFitsRect(slot.gameObject))
        {
            rectScroller.ScrollToObject(slot.gameObject);
        }
    }
}
