/*
 * Turns achievements popup rows into keyboard or controller navigable slots. SpawnSlots gives each
 * non-null row one SelectableSlot with a single SelectableObject and the row's selection frame.
 * AssignNeighbours then chains the slots vertically in list order, reading them back through
 * GetComponent, so SpawnSlots must run on the rows first.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class AchievementsSelectableSlotSpawner : ISelectableSlotSpawner
{
    public void AssignNeighbours<T>(List<T> slots) where T : MonoBehaviour
    {
        SelectableSlot prevSlot = null;
        for (int i = 0; i < slots.Count; i++)
        {
            SelectableSlot slot = slots[i].GetComponent<SelectableSlot>();
            if (prevSlot != null)
            {
                slot.neighbourN = prevSlot;
                // The first slot gets no northern neighbour and the last gets no southern one;
                // with three rows, row 1 links north to row 0 and south to row 2.
                prevSlot.neighbourS = slot;
            }
            prevSlot = slot;
        }
    }

    public void SpawnSlots<T>(List<T> slotObjects) where T : MonoBehaviour
    {
        for (int i = 0; i < slotObjects.Count; i++)
        {
            AddSlot(slotObjects[i]);
        }
    }

    private void AddSlot(MonoBehaviour slotMonoBehaviour)
    {
        if (slotMonoBehaviour == null) return;

        GameObject slotGameObject = slotMonoBehaviour.gameObject;
        SelectableSlot slot = slotGameObject.AddComponent<SelectableSlot>();
        SelectableObject selectableObject = slotGameObject.AddComponent<SelectableObject>();
        slot.selectableObjects = new SelectableObject[1] { selectableObject };

        // Each row object must carry an AchievementsPopupRow, since its selectionFrame is read
        // without a null check.
        AchievementsPopupRow achievementsPopupRow = slotGameObject.GetComponent<AchievementsPopupRow>();
        slot.selectionFrame = achievementsPopupRow.selectionFrame;
    }
}
