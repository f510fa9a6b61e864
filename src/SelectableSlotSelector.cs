using UnityEngine;

// Extend this class to implement different methods of retrieving a selected map (called at the start of a scene only)
public class SelectableSlotSelector : MonoBehaviour
{
	protected ISelectableSlotGetter slotGetter = null;

    public virtual SelectableSlot GetSlotFromMap(SelectableMap map)
    {
		// The getter is created lazily on first use, so subclasses can supply a different one by
		// overriding GetSlotGetter.
		if (slotGetter == null)
		{
			GetSlotGetter();
		}
        
		return slotGetter.GetSlot(map);
	}

	protected virtual void GetSlotGetter()
	{
		slotGetter = new CurrentSelectableSlotGetter();
	}
}
