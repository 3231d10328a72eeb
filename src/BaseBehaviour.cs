/*
 * Turns a left-button press and release that moved less than the event system's drag threshold
 * into an OnClick call, with the world point hit at press time; subclasses override OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    void IPointerDownHandler.OnPointerDown( PointerEventData eventData )
    {        
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if( Vector2.Distance(eventData.position, eventData.pressPosition) < EventSystem.current.pixelDragThreshold )
            {
                OnClick(eventData.pointerPressRaycast.worldPosition);                
            }            
        }
    }

    protected virtual void OnClick(Vector3 pos)
    {
    }
}
