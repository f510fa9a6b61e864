// Stand-in helper, not Unity API: what a mouse click on a UI object does, for the host (the start
// and tests) that names the object instead of a screen point.
namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        /// <summary>
        /// Clicks the object with the left button as the mouse module would: pointer enter, then
        /// down (a press off the selected object clears the selection; the press goes to the first
        /// object up the hierarchy that takes it), up, and click on the first object up the
        /// hierarchy that takes clicks if it took the press; then the pointer leaves. Does nothing
        /// on an inactive object. True when a click handler got the click.
        /// </summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            EventSystem eventSystem = EventSystem.current;
            PointerEventData data = new PointerEventData(eventSystem);
            data.button = PointerEventData.InputButton.Left;
            BaseInputModule.ExitAndEnter(data, target);

            GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
            if (eventSystem != null && selectHandler != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null, data);
            }
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }

            ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            bool clicked = false;
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (pressed != null && pressed == clickHandler)
            {
                clicked = ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            }

            BaseInputModule.ExitAndEnter(data, null);
            return clicked;
        }
    }
}
