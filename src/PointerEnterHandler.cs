using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

    /// <summary>
    /// Raises m_EnterEvent and m_ExitEvent as the pointer enters and leaves this UI object. Awake
    /// fills any unassigned event with an empty one, so Invoke never hits null.
    /// </summary>
    public class PointerEnterHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public UnityEvent m_EnterEvent;
        public UnityEvent m_ExitEvent;

        public void OnPointerEnter( PointerEventData eventData )
        {
            m_EnterEvent.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_ExitEvent.Invoke();
        }


        void Awake()
        {
            if(m_EnterEvent == null)
            {
                m_EnterEvent = new UnityEvent();
            }
            if(m_ExitEvent == null)
            {
                m_ExitEvent = new UnityEvent();
            }
        }

        void Update ()
        {	
        }
    }
