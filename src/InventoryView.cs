/*
 * Mirrors one operative's inventory in a fixed list of slot views; operativeRole is used as an
 * index into the operatives list. Update refreshes every frame, hiding slots beyond the
 * operative's inventory size and showing each remaining slot's item or ghost item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryView : MonoBehaviour
{
    public List<ItemView> itemViews = new List<ItemView>();
	
    public Operative.Role operativeRole;
    
    public void Update()
    {
        Refresh();
    }
	
    private void Refresh()
    {
        Operative operative = M.LM.operatives[(int)operativeRole];
        if (operative == null)
        {
            // With no operative, all slots are left as they were.
            return;
        }
        
		for (int i = 0; i < itemViews.Count; i++)
        {
            ItemView itemView = itemViews[i];
            if (i >= operative.InventorySize)
            {
                itemView.gameObject.SetActive(false);
            }
            else
            {
                itemView.gameObject.SetActive(true);
                bool showingGhostItem = false;
                Item slotContains = operative.GetGhostItem(i, out showingGhostItem);
                itemView.Refresh(slotContains, showingGhostItem);
            }
        }
    }

    /// <summary>
    /// Returns the first visible slot that is empty or already shows the item as a ghost item. It
    /// returns null if no slot qualifies or no operative exists, and it also updates slot
    /// visibility the way Refresh does.
    /// </summary>
    public ItemView GetSlotForItem(Item it)
    {
        Operative operative = M.LM.operatives[(int)operativeRole];
        if (operative == null)
        {
            return null;
        }
        
        ItemView returningItemView = null;

        for (int i = 0; i < itemViews.Count; i++)
        {
            ItemView itemView = itemViews[i];
            if (i >= operative.InventorySize)
            {
                itemView.gameObject.SetActive(false);
            }
            else
            {
                itemView.gameObject.SetActive(true);
                bool showingGhostItem = false;
                Item slotContains = operative.GetGhostItem(i, out showingGhostItem);

                if (returningItemView == null)
                {
                    if ((showingGhostItem && slotContains == it) || slotContains == null)
                    {
                        returningItemView = itemView;
                    }
                }
            }
        }

        return returningItemView;
    }

    public void Clear()
    {
        // Clears every slot view, including the ones hidden beyond the inventory size.
        foreach(ItemView item in itemViews)
        {
            item.Clear();
        }
    }
}
