// Stand-in for UnityEngine.EventSystems.EventTrigger: a component a scene gives an object so that a
// pointer event calls the entries listed for it (UnityEvent<BaseEventData>); clicks only.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            foreach (var entry in triggers)
                if (entry.eventID == EventTriggerType.PointerClick)
                    entry.callback.Invoke(eventData);
        }
    }
}
