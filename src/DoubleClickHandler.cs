/*
 * Invokes m_Event when the event system reports exactly the second click of a quick series, so a
 * third click does not fire. Awake creates an empty event when none is assigned, so Invoke never
 * hits null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DoubleClickHandler : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent m_Event;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if(eventData.clickCount == 2)
        {
            m_Event.Invoke();
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
    }

    void Awake()
    {
        if(m_Event == null)
        {
            m_Event = new UnityEvent();
        }
    }
}
