/*
 * Picks a map's starting slot as the one whose LocationMarker is the menu's marker for the
 * player's current level; the selector class installs this getter into the SelectableSlotSelector
 * base.
 */
using UnityEngine;

public class CurrentLocationMarkerSelectableSlotGetter : ISelectableSlotGetter
{
    public SelectableSlot GetSlot(SelectableMap map)
    {
        // Scans backwards, so the highest-index match wins; a slot without a LocationMarker never
        // matches, and null comes back when nothing does.
        for (int i = map.slots.Count - 1; i >= 0; i--)
        {
            SelectableSlot slot = map.slots[i];
            LocationMarker locationMarker = slot.GetComponent<LocationMarker>();
            LocationMarker currentLocationMarker = M.UI.groupLocationLevelMenu.GetLocationByLevel(M.PP.GetCurrentLevel());
            if (locationMarker != null && locationMarker == currentLocationMarker)
            {
                return slot;
            }
        }
        return null;
    }
}

public class CurrentLocationMarkerSelectableSlotSelector : SelectableSlotSelector
{
    protected override void GetSlotGetter()
    {
        slotGetter = new CurrentLocationMarkerSelectableSlotGetter();
    }
}
