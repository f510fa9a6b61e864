/*
 * Contract for picking one SelectableSlot out of a given SelectableMap.
 */
using UnityEngine;

public interface ISelectableSlotGetter
{
	SelectableSlot GetSlot(SelectableMap map);
}
