/*
 * Each LateUpdate while enabled, invokes Callback and then sends the FINISHED event; the enabled
 * flag is the only state it saves.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviourMachine;

public class AutoInvoke : StateBehaviour
{
    public UnityEngine.Events.UnityEvent Callback;

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(enabled);
    }

    public void OnLoad(Queue<object> data)
    {
        enabled = (bool)data.Dequeue();
    }

    void OnEnable()
    {
    }
	
	void LateUpdate ()
    {
        this.Callback.Invoke();
        this.SendEvent(GlobalBlackboard.FINISHED);
	}
}
