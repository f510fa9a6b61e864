/*
 * Picks a map's starting slot as the one whose LevelButton is the location popup's button for the
 * player's current level; the selector class installs this getter into the SelectableSlotSelector
 * base.
 */
using UnityEngine;

public class CurrentLevelButtonSelectableSlotGetter : ISelectableSlotGetter
{
    public SelectableSlot GetSlot(SelectableMap map)
    {
        // Scans from the last slot backwards, so among several matches the highest index wins;
        // returns null when none match.
        for (int i = map.slots.Count - 1; i >= 0; i--)
        {
            SelectableSlot slot = map.slots[i];
            LevelButton locationMarker = slot.GetComponent<LevelButton>();
            LevelButton currentLocationMarker = M.UI.mapMenu.locationPopup.GetLevelButton(M.PP.GetCurrentLevel());
            if (locationMarker != null && locationMarker == currentLocationMarker)
            {
                return slot;
            }
        }
        return null;
    }
}

public class CurrentLevelButtonSelectableSlotSelector : SelectableSlotSelector
{
    protected override void GetSlotGetter()
    {
        slotGetter = new CurrentLevelButtonSelectableSlotGetter();
    }
}
