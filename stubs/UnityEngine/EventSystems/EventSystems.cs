// Stand-in for Unity's engine (UnityEngine.EventSystems): UIBehaviour, the pointer handler
// interfaces the project implements, event data, EventSystem (one made on first use) and
// EventTrigger (a holder of its entries).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// There is no pointer: nothing is ever under it. The selection is what the code (or a test,
    /// as a tap would) sets.
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        GameObject m_Selected;

        /// Unity's scenes carry an EventSystem; here one is made on a GameObject "EventSystem" the
        /// first time it is asked for, and again after a scene load has destroyed it.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject => m_Selected;

        public bool IsPointerOverGameObject() => false;
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerEnter;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers => m_Delegates ??= new List<Entry>();
    }
}
