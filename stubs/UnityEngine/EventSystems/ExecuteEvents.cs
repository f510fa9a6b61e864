// Stand-in for UnityEngine.EventSystems.ExecuteEvents: sends an event to the enabled handler
// components of an active object, or of the first object up its hierarchy that has one.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<IPointerEnterHandler> s_PointerEnterHandler = (handler, data) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(data));
        private static readonly EventFunction<IPointerExitHandler> s_PointerExitHandler = (handler, data) => handler.OnPointerExit(ValidateEventData<PointerEventData>(data));
        private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler = (handler, data) => handler.OnPointerDown(ValidateEventData<PointerEventData>(data));
        private static readonly EventFunction<IPointerUpHandler> s_PointerUpHandler = (handler, data) => handler.OnPointerUp(ValidateEventData<PointerEventData>(data));
        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = (handler, data) => handler.OnPointerClick(ValidateEventData<PointerEventData>(data));
        private static readonly EventFunction<ISelectHandler> s_SelectHandler = (handler, data) => handler.OnSelect(data);
        private static readonly EventFunction<IDeselectHandler> s_DeselectHandler = (handler, data) => handler.OnDeselect(data);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return s_PointerEnterHandler; }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return s_PointerExitHandler; }
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return s_PointerDownHandler; }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return s_PointerUpHandler; }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return s_PointerClickHandler; }
        }

        public static EventFunction<ISelectHandler> selectHandler
        {
            get { return s_SelectHandler; }
        }

        public static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return s_DeselectHandler; }
        }

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T typed = data as T;
            if (typed == null)
            {
                throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data == null ? "null" : data.GetType().ToString(), typeof(T)));
            }
            return typed;
        }

        /// <summary>
        /// The components of an active object that take the event: those of type T, where a
        /// Behaviour only while it is active and enabled.
        /// </summary>
        private static List<T> GetEventList<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add((T)(object)component);
                }
            }
            return handlers;
        }

        /// <summary>
        /// Calls the function on each handler of the target; an exception is logged and the others
        /// still get the event. True when the target had a handler.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetEventList<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>
        /// Executes on the root, else on the first parent up the hierarchy that takes the event;
        /// gives the object that took it, or null.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetEventList<T>(go).Count > 0;
        }

        /// <summary>
        /// The root or the first object up its hierarchy that would take the event, or null.
        /// </summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
