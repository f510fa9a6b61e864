/// <summary>
/// Starts on the map's initial slot when it is active; otherwise tries each AxisDirection in the
/// enum's declared order and takes the first active neighbour found, or null when no direction
/// yields one. The selector class below installs this getter.
/// </summary>
public class FirstActiveSlotGetter : ISelectableSlotGetter
{
    public SelectableSlot GetSlot(SelectableMap map)
    {
        SelectableSlot slot = null;
        if (map.initialSlot.IsActive)
        {
            slot = map.initialSlot;
        }
        else
        {
            foreach (InputManager.AxisDirection direction in System.Enum.GetValues(typeof(InputManager.AxisDirection)))
            {
                SelectableSlot currentSlot = map.initialSlot.GetActiveNeighbour(direction);
                if (currentSlot != null)
                {
                    slot = currentSlot;
                    break;
                }
            }
        }
        return slot;
    }
}

public class FirstActiveSlotSelector : SelectableSlotSelector
{
    protected override void GetSlotGetter()
    {
        slotGetter = new FirstActiveSlotGetter();
    }
}
