using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;

// Implementation of minigame DRAGANDDROP. Comments/descriptions taken from GDD.
public class MinigameDRAGANDDROP : MinigamePopup
{
    /// <summary>
    /// A draggable item; slot is the only slot it is accepted in.
    /// </summary>
    private class Element
    {
        public MinigameElementButton button;
        public Vector3 originPosition;
        public Slot slot;
        public bool placed;
        public Transform transform;
    }

    /// <summary>
    /// A drop target; filled is set when its own element is placed there.
    /// </summary>
    private class Slot
    {
        public GameObject slotGO;
        public Transform elementPivotTransform;
        public bool filled;
        public GameObject highlightGO;
    }

    [System.Serializable]
    public class OnFailedAttempt : UnityEvent<GameObject> { }

    // How close you have to be to drop proper slot (0 - 1)
    public float acceptanceAreaRadius = 0.1f;

    // Hide/show delay on wrong move
    public float failedAttemptDelay = 1f;

    // success delay
    public float successDelay = 1f;

    public enum DragType { Pivot, Offset }
    // Drag position will be directly the current mouse position or offset to it
    public DragType dragType;
    

    public enum ResetPositionMode { None, ElementsWithoutSlots, ElementsWithSlots, AllAlements }
    // Decides which elements must be reset to initial position on failed attempt
    public ResetPositionMode resetPositionMode;

    // What must happen to finish minigame
    public enum VictoryCondition { PlaceAllElements, FillAllSlots }
    public VictoryCondition victoryCondition;

    // Click callback being added to an area in which elements will be dragged
    private ClickCallback areaClickCallback;

    // Prefabs
    public MinigameElementButton[] elementButtons;
    public GameObject[] slots;

    private List<Element> _elements = new List<Element>();
    private List<Slot> _slots = new List<Slot>();

    private Element activeElement;
    private Vector2 _previousMousePosition;

    // Scales of element
    public float originalScale = 1f;
    public float upScale = 1f;

    private float padding = 0.1f;

    // How much z-axis must be increased for each element
    private float zShift = -0.01f;

    // Global callbacks
    public OnFailedAttempt onFailedAttempt;

    /// <summary>
    /// Items are dragged onto their matching slot within a popup; a wrong drop can reset items and
    /// raise onFailedAttempt.
    /// </summary>
    public override void OnInit(string[] actors, string animaName, string txt)
    {
        // Set before the base OnInit so that a click or release does not close the popup.
        closeOnClick = false;

        base.OnInit(actors, animaName, txt);

        // A ClickCallback must be on this object, otherwise the AddAction calls fail.
        areaClickCallback = GetComponent<ClickCallback>();
        areaClickCallback.AddAction(InputManager.ActionButtonEventType.ButtonHold, OnAreaHold);
        areaClickCallback.AddAction(InputManager.ActionButtonEventType.ButtonUp, OnAreaUp);

        // Creating slot list from given prefabs
        for (int i = 0; i < slots.Length; i++)
        {
            Transform elementPivotTransform = slots[i].transform.Find("ElementPivot");
            Transform highlight = slots[i].transform.Find("Highlight");

            Slot slot = new Slot() {
                slotGO = slots[i],
                elementPivotTransform = elementPivotTransform,
                filled = false,
                highlightGO = highlight != null ? highlight.gameObject : null
            };
            _slots.Add(slot);
            ShowSlotHiglight(slot, false);
        }

        // Creating element list from given prefabs
        for (int i = 0; i < elementButtons.Length; i++)
        {
            // Elements are paired with slots by index: element i belongs to slot i, and elements
            // past the slot count have no slot and can never be placed.
            Element element = new Element() {
                button = elementButtons[i],
                originPosition = elementButtons[i].transform.position,
                slot = _slots.Count > i && _slots[i] != null ? _slots[i] : null,
                placed = false,
                transform = elementButtons[i].cachedTransform
            };
            _elements.Add(element);
        }
    }

    
    //Pushes at the end of a list all elements ahead of given element, so they will be rendered above this element
    private void ShiftElements(Element element)
    {
        // Moves the given element to the end of the list while keeping the others in order, e.g.
        // [A,B,C] with A becomes [B,C,A].
        bool swap = false;
        for (int i = 0; i < _elements.Count - 1; i++)
        {
            if (!swap)
                swap = _elements[i] == element;

            if (swap)
            {
                Element elementCached = _elements[i + 1];
                _elements.RemoveAt(i);
                _elements.Insert(i, elementCached);
            }
        }

        // The element has already been moved to the end, so removing and inserting it puts it back
        // in the same place.
        _elements.RemoveAt(_elements.Count - 1);
        _elements.Insert(_elements.Count, element);

        for (int i = 0; i < _elements.Count; i++)
        {
            // z is reassigned from the list order, so later elements, with a more negative z, sit
            // in front. Placed elements keep the z of their slot.
            if (!_elements[i].placed)
                _elements[i].transform.position = new Vector3(_elements[i].transform.position.x, _elements[i].transform.position.y, _elements[i].originPosition.z + i * zShift); 

        }
        M.DM.Log("elements shifted");
    }

    // Callback on mouse down on any element
    public override void OnButtonDown(MinigameElementButton button)
    {
        if(button != null && activeElement == null)
        {
            foreach (Element e in _elements)
            {
                if (e.button == button && !e.placed)
                {
                    activeElement = e;
                    ScaleActiveElement(upScale);
                    ShiftElements(activeElement);
                    break;
                }
            }
        }

        // This is always updated, so the first Offset drag step is measured from the press point.
        _previousMousePosition = new Vector2(areaClickCallback.eventPosition.x, areaClickCallback.eventPosition.y);
    }

    // Callback on mouse up on any element
    public override void OnButtonUp(MinigameElementButton button)
    {
        OnAreaUp();
    }

    public void OnAreaUp()
    {
        if (activeElement != null)
        {
            // The nearest-slot test uses whichever slot comes first within range, not the closest
            // one.
            Slot matchSlot = GetMatchSlot(activeElement);
            ShowSlotHiglight(matchSlot, false);
            // If we can place element
            if (matchSlot != null && matchSlot == activeElement.slot)
            {
                // Mark element as placed
                activeElement.placed = true;
                // Mark slot as filled
                activeElement.slot.filled = true;

                // Get location point for element placement
                float sX, sY, sZ;
                if (matchSlot.elementPivotTransform != null)
                {
                    sX = matchSlot.elementPivotTransform.position.x;
                    sY = matchSlot.elementPivotTransform.position.y;
                    sZ = matchSlot.elementPivotTransform.position.z;
                }
                else
                {
                    sX = matchSlot.slotGO.transform.position.x;
                    sY = matchSlot.slotGO.transform.position.y;
                    // Without a pivot the element is pushed slightly towards the camera so it is
                    // drawn over the slot.
                    sZ = matchSlot.slotGO.transform.position.z - 0.01f;
                }
                
                // Place element on proper slot
                activeElement.button.transform.position = new Vector3(sX, sY, sZ);

                CheckFinishGame();
            }
            else
            {
                // Reset element position and show failed attempt animation
                if (resetPositionMode == ResetPositionMode.AllAlements ||
                    resetPositionMode == ResetPositionMode.ElementsWithoutSlots && activeElement.slot == null ||
                    resetPositionMode == ResetPositionMode.ElementsWithSlots && activeElement.slot != null)
                {
                    activeElement.button.transform.position = activeElement.originPosition;
                }

                ScaleActiveElement(originalScale);

                // The failure event fires only for a drop on the wrong slot, not a drop in open
                // space.
                if(matchSlot != null && onFailedAttempt != null)
                    onFailedAttempt.Invoke(activeElement.button.gameObject);
            }
        }
        // This is cleared even when nothing was held, ending any drag.
        activeElement = null;
    }

    // Callback being triggered while holding mouse button down on area where elements are being held
    public void OnAreaHold()
    {
        if (activeElement == null)
            return;

        MoveActiveElement(areaClickCallback.eventPosition.x, areaClickCallback.eventPosition.y);
        CheckPlaceItem();
        
        _previousMousePosition = new Vector2(areaClickCallback.eventPosition.x, areaClickCallback.eventPosition.y);
    }
    
    private void MoveActiveElement(float x, float y)
    {
        float z = activeElement.button.transform.position.z;
        if (dragType == DragType.Pivot)
        {
            activeElement.button.transform.position = new Vector3(x, y, z);
        }
        else if (dragType == DragType.Offset)
        {   
            // In Offset mode the element moves by the mouse change since the last event, keeping
            // the grab offset.
            float dx = x - _previousMousePosition.x;
            float dy = y - _previousMousePosition.y;
            activeElement.button.transform.Translate(new Vector3(dx, dy, 0f));
        }

        // The element is kept within the popup camera's view, with a margin set by padding.
        M.CM.ClampToBoundaries(activeElement.button.transform, M.UI.GetStoryPopupCamera(GetStoryPopup()), padding);
        // Both the area hold and the element hold can move the element in one frame; the shared
        // last position keeps the Offset deltas from being counted twice.
        _previousMousePosition = new Vector2(x, y);
    }

    // Called continuously while holding mouse button down on any element
    public override void OnButtonHold(MinigameElementButton button)
    {
        if (activeElement != null && button == activeElement.button)
        {
            ClickCallback clickCallback = activeElement.button.GetComponent<ClickCallback>();
        
            if (clickCallback != null)
            {
                MoveActiveElement(clickCallback.eventPosition.x, clickCallback.eventPosition.y);
            }
            CheckPlaceItem();
        }
    }

    public void CheckPlaceItem()
    {
        // activeElement is used without a check here, so callers must have an element held.
        Slot matchSlot = GetMatchSlot(activeElement);

        if (matchSlot != null)
        {
            // If we can place element
            if (matchSlot == activeElement.slot)
            {
                // Over the correct slot the element shrinks back to normal size as a preview of
                // the placement.
                ScaleActiveElement(originalScale);
                ShowSlotHiglight(matchSlot, true);
            }
            else
            {
                ShowSlotHiglight(matchSlot, false);
            }
        }
        else
        {
            ScaleActiveElement(upScale);
            foreach (Slot s in _slots)
            {
                ShowSlotHiglight(s, false);
            }
        }
    }

    // Returns slot if element can be placed on it
    private Slot GetMatchSlot(Element element)
    {
        Vector3 pos = element.button.transform.position;
        foreach (Slot slot in _slots)
        {
            if (Vector2.Distance(slot.slotGO.transform.position, pos) <= acceptanceAreaRadius)
            {
                return slot;
            }
        }
        return null;
    }

    // Checks if game has to be finished
    public void CheckFinishGame()
    {
        // if victory condition is to place all elements
        if (victoryCondition == VictoryCondition.PlaceAllElements)
        {
            // With PlaceAllElements, an element that has no slot blocks a win.
            if(_elements.TrueForAll(e => e.placed == true))
                StartCoroutine(FinishMinigame());
        }
        // if victory condition is to fill all slots
        else
        {
            // With FillAllSlots, any slot without a matching element blocks a win.
            if(_slots.TrueForAll(s => s.filled == true))
                StartCoroutine(FinishMinigame());
        }
    }

    private void ScaleActiveElement(float scale)
    {
        if (activeElement != null)
            activeElement.button.transform.localScale = new Vector3(scale, scale, 1f);
    }

    private void ShowSlotHiglight(Slot slot, bool show)
    {
        if (slot != null && slot.highlightGO != null)
        {
            slot.highlightGO.SetActive(show);
        }
    }

    private IEnumerator FinishMinigame()
    {
        // onSuccess fires before the delay, and OnMinigameFinish is bypassed, so the base finish
        // steps are not run.
        if(onSuccess != null)
            onSuccess.Invoke();

        yield return new WaitForSeconds(successDelay);

        StoryPopup popup = GetStoryPopup();
        if(popup != null)
        {
            foreach (var cb in popup.closeButton)
                cb.onClick.RemoveListener(OnCloseMiniGameByX);
            popup.CloseWithoutCallback();
        }
        gameObject.SetActive(false);
        M.UI.gamePlayMenu.skipButton.gameObject.SetActive(true);

        // timelineEvent must be set here; it is not checked for null.
        timelineEvent.Finish();
    }

    public void HideActiveElement(GameObject go)
    {
        go.SetActive(false);
    }

    /// <summary>
    /// Pairs with HideActiveElement as an onFailedAttempt listener: the element is hidden and then
    /// reshown after failedAttemptDelay.
    /// </summary>
    public void ShowActiveElementWithDelay(GameObject go)
    {
        StartCoroutine(ShowAfterDelay(go));
    }

    private IEnumerator ShowAfterDelay(GameObject go)
    {
        yield return new WaitForSeconds(failedAttemptDelay);
        go.SetActive(true);
    }
}
