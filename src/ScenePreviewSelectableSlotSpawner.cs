using System.Collections.Generic;
using UnityEngine;

public class ScenePreviewSelectableSlotSpawner : ISelectableSlotSpawner
{
    /// <summary>
    /// Each level gives two slots, its intro button above its outro button. The levels run from
    /// west to east in list order, so each intro links to the intros beside it and each outro to
    /// the outros beside it.
    /// </summary>
    public void AssignNeighbours<T>(List<T> slotObjects) where T : MonoBehaviour
    {
        SelectableSlot prevIntroSlot = null;
        SelectableSlot prevOutroSlot = null;
        for (int i = 0; i < slotObjects.Count; i++)
        {
            ScenePreviewSlot previewSlot = slotObjects[i].GetComponent<ScenePreviewSlot>();
            SelectableSlot introSlot = previewSlot.introButton.GetComponent<SelectableSlot>();
            SelectableSlot outroSlot = previewSlot.outroButton.GetComponent<SelectableSlot>();

            introSlot.neighbourS = outroSlot;
            outroSlot.neighbourN = introSlot;

            if (prevIntroSlot != null)
            {
                introSlot.neighbourW = prevIntroSlot;
                prevIntroSlot.neighbourE = introSlot;
                outroSlot.neighbourW = prevOutroSlot;
                prevOutroSlot.neighbourE = outroSlot;
            }
            prevIntroSlot = introSlot;
            prevOutroSlot = outroSlot;
        }
    }

    public void SpawnSlots<T>(List<T> slotObjects) where T : MonoBehaviour
    {
        for (int i = 0; i < slotObjects.Count; i++)
        {
            ScenePreviewSlot previewSlot = slotObjects[i].GetComponent<ScenePreviewSlot>();
            AddSlot(previewSlot.introButton);
            AddSlot(previewSlot.outroButton);
        }
    }

    /// <summary>
    /// The button's own selection frame marks the slot; releasing an action button on it clicks
    /// the button (SelectableObject).
    /// </summary>
    private void AddSlot(Root.Button button)
    {
        GameObject slotGameObject = button.gameObject;
        SelectableSlot slot = slotGameObject.AddComponent<SelectableSlot>();
        SelectableObject selectableObject = slotGameObject.AddComponent<SelectableObject>();
        slot.selectableObjects = new SelectableObject[1] { selectableObject };

        if (button.selectionFrame != null)
        {
            slot.selectionFrame = button.selectionFrame.gameObject;
        }
    }
}
