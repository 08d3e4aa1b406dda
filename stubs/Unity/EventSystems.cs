// Stand-in for the Unity engine (UnityEngine.EventSystems): not the real thing; pointer handler interfaces and EventTrigger, fed by EngineHost.Click/Press/Drag.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, pressPosition, delta;
        public GameObject pointerPress, pointerEnter;
        public bool dragging;
        public RaycastResult pointerCurrentRaycast;
    }

    public struct RaycastResult { public GameObject gameObject; }

    /// <summary>
    /// Only five of Unity's trigger types exist here, and EventTrigger below handles only click,
    /// down and up, so PointerEnter and PointerExit entries are never called; Unity's EventTrigger
    /// also handles enter, exit, drag and other events.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    // Calls the callbacks of its entries for the pointer events it receives.
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData e)
        {
            foreach (var t in triggers.ToArray()) if (t.eventID == id) t.callback.Invoke(e);
        }
        public void OnPointerClick(PointerEventData e) => Execute(EventTriggerType.PointerClick, e);
        public void OnPointerDown(PointerEventData e) => Execute(EventTriggerType.PointerDown, e);
        public void OnPointerUp(PointerEventData e) => Execute(EventTriggerType.PointerUp, e);
    }
}
