/// <summary>
/// Starts on the map's initial slot when it is active, otherwise on its active southern neighbour
/// as returned by GetActiveNeighbour, which may be null; the selector class installs this getter.
/// </summary>
public class FirstActiveSouthernNeighbourSelectableSlotGetter : ISelectableSlotGetter
{
    public SelectableSlot GetSlot(SelectableMap map)
    {
        if (map.initialSlot.IsActive)
        {
            return map.initialSlot;
        }
        else
        {
            return map.initialSlot.GetActiveNeighbour(InputManager.AxisDirection.S);
        }
    }
}

public class FirstActiveSNeighbourSelectableSlotSelector : SelectableSlotSelector
{
    protected override void GetSlotGetter()
    {
        slotGetter = new FirstActiveSouthernNeighbourSelectableSlotGetter();
    }
}
