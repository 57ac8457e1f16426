// Stand-in for UnityEngine.EventSystems (Unity's UI event system): handler interfaces, event data, EventTrigger, EventSystem.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
    }

    public class BaseEventData
    {
        private bool mUsed;
        public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }
        public EventSystem currentEventSystem { get; private set; }
        public GameObject selectedObject
        {
            get { return currentEventSystem != null ? currentEventSystem.currentSelectedGameObject : null; }
            set { if (currentEventSystem != null) currentEventSystem.SetSelectedGameObject(value, this); }
        }
        public bool used { get { return mUsed; } }
        public void Use() { mUsed = true; }
        public void Reset() { mUsed = false; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        /// <summary>
        /// Unlike Unity, whose PointerEventData constructor sets useDragThreshold to true, this
        /// stub leaves it false. New pointer data therefore skips the drag threshold unless a
        /// caller sets it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { eligibleForClick = false; pointerId = -1; }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject lastPress { get; set; }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public override string ToString() { return "<PointerEventData " + pointerId + " at " + position + " press " + (pointerPress != null ? pointerPress.name : "none") + ">"; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    /// <summary>The scene's event system: holds the selected object (Unity's EventSystem.current is the last one enabled).</summary>
    public class EventSystem : UIBehaviour
    {
        private static List<EventSystem> sSystems = new List<EventSystem>();
        private GameObject mSelected;
        private bool mSelecting;

        [SerializeField] private int m_DragThreshold = 10;
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        public static EventSystem current
        {
            get { return sSystems.Count > 0 ? sSystems[sSystems.Count - 1] : null; }
            set { sSystems.Remove(value); if (value != null) sSystems.Add(value); }
        }

        public GameObject currentSelectedGameObject { get { return mSelected; } }
        public bool alreadySelecting { get { return mSelecting; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made during another selection change returns silently here, where Unity logs
            // an error. Reselecting the current object does nothing in both.
            if (mSelecting || selected == mSelected) return;
            mSelecting = true;
            ExecuteEvents.Execute<IDeselectHandler>(mSelected, pointer, (h, d) => h.OnDeselect(d));
            mSelected = selected;
            ExecuteEvents.Execute<ISelectHandler>(mSelected, pointer, (h, d) => h.OnSelect(d));
            mSelecting = false;
        }

        /// <summary>Whether the pointer's last position (PointerInput) is over a UI object.</summary>
        public bool IsPointerOverGameObject() { return PointerInput.IsPointerOverUI(); }
        /// <summary>
        /// The pointerId argument is ignored, so every id gives the same answer as the
        /// parameterless overload. Unity checks the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return PointerInput.IsPointerOverUI(); }

        private void OnEnable() { current = this; }
        private void OnDisable() { sSystems.Remove(this); }
    }

    /// <summary>Unity's ExecuteEvents: sends an event to the handlers on one object, or to the nearest parent that handles it.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b == null || b.isActiveAndEnabled) list.Add((T)(object)c);
            }
            return list;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            }
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }

    /// <summary>Receives every pointer event on its object and runs the entries registered for that event type.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        /// <summary>
        /// Entries of type Scroll, UpdateSelected, Move, Submit or Cancel never run in this stub.
        /// The class does not implement those handler interfaces, as Unity's EventTrigger does.
        /// </summary>
        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
            {
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { Execute(EventTriggerType.InitializePotentialDrag, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
        public virtual void OnDrop(PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
    }
}
