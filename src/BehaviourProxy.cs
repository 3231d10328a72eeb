/*
 * Relays Unity's mouse and trigger messages for this object to public delegates, so other code can
 * react to its collider without subclassing. Each message is dropped when its delegate is unset.
 */
using System;
using UnityEngine;

public class BehaviourProxy : MonoBehaviour
{
    public Action          MouseUpAsButtonEvent;
    public Action          MouseEnterEvent;
    public Action          MouseExitEvent;
    /// <summary>
    /// Trigger delegates receive the other collider taking part in the contact.
    /// </summary>
    public Action<Collider> TriggerEnterEvent;
    public Action<Collider> TriggerExitEvent;

    private void OnMouseUpAsButton()
    {
        if(MouseUpAsButtonEvent != null)
        {
            MouseUpAsButtonEvent();
        }
    }

    private void OnMouseEnter()
    {
        if(MouseEnterEvent != null)
        {
            MouseEnterEvent();
        }
    }

    private void OnMouseExit()
    {
        if (MouseExitEvent != null)
        {
            MouseExitEvent();
        }
    }

    private void OnTriggerEnter( Collider col )
    {
        if ( TriggerEnterEvent != null )
        {
            TriggerEnterEvent( col );
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if(TriggerExitEvent != null)
        {
            TriggerExitEvent(col);
        }
    }
}
