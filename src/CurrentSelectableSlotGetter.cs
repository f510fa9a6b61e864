/// <summary>
/// Returns the map's current slot as it is, which may be null.
/// </summary>
public class CurrentSelectableSlotGetter : ISelectableSlotGetter
{
    public SelectableSlot GetSlot(SelectableMap map)
    {
        return map.currentSlot;
    }
}
