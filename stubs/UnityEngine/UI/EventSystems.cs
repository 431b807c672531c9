// Engine stand-in: UnityEngine.EventSystems (UIBehaviour, event data, handler interfaces, EventSystem, ExecuteEvents). Raycasts and input modules are not modelled: events reach handlers through ExecuteEvents, called by the code or by the Player's typed taps and drags.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            // With no event system the stub keeps the selection in its own field; Unity's
            // BaseEventData always reads and writes the event system's selection, so a null one
            // would throw there.
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : m_selected; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value); else m_selected = value; }
        }
        GameObject m_selected;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        GameObject m_selected;

        // A scene with UI carries an EventSystem object; scenes are not loaded here, so when none
        // exists a plain one is made on first use.
        public static EventSystem current
        {
            get
            {
                if (s_systems.Count == 0 || s_systems[0] == null)
                {
                    s_systems.RemoveAll(s => s == null);
                    if (s_systems.Count == 0)
                    {
                        // Unity's current gives null when no EventSystem is enabled; this stub
                        // adds one on a new GameObject instead, and that component's OnEnable may
                        // already have listed it.
                        GameObject go = new GameObject("EventSystem");
                        EventSystem es = go.AddComponent<EventSystem>();
                        if (!s_systems.Contains(es)) s_systems.Insert(0, es);
                    }
                }
                return s_systems[0];
            }
        }

        public int pixelDragThreshold { get; set; } = 10;

        public GameObject currentSelectedGameObject { get { return m_selected; } }
        /// <summary>
        /// Only stores the object: Unity's version also sends deselect to the old selection and
        /// select to the new one, and ignores a call made during a selection change.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { m_selected = selected; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_systems.Contains(this)) s_systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_systems.Remove(this);
            base.OnDisable();
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T t = data as T;
            if (t == null) throw new System.ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            return t;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        // The object itself or its nearest ancestor with an active handler of that kind.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled)) return true;
            }
            return false;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, callbackFunction);
            return handler;
        }

        // Calls the handler on every component of target that implements T (behaviours only when
        // active and enabled); returns whether any was found.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            List<T> handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                handlers.Add((T)(object)c);
            }
            // As the engine does, a handler's exception is logged and the others still run.
            foreach (T h in handlers)
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            return handlers.Count > 0;
        }
    }
}
