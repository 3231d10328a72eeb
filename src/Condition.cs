/*
 * Base for quest conditions that are met through reflective dispatch. OnCondition takes a
 * condition type and arguments, finds the subclass's CheckCondition overload whose parameters
 * match the arguments' runtime types, and fires CompleteEvent when that overload returns true.
 * Init must run first so that CompleteEvent exists; the event marks the condition complete,
 * invokes Callback, and then runs the supplied handler. Only the complete flag is saved here, and
 * subclasses append their own state after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using FullInspector;

public abstract class Condition
{
    [InspectorCollapsedFoldout]
    public UnityEngine.Events.UnityEvent Callback;

    public System.Action<Condition> CompleteEvent;

    public virtual void Init(System.Action<Condition> complete)
    {
        // This delegate runs first, so complete is already set when the caller's handler runs.
        CompleteEvent = (c) => { c.complete = true; if (c.Callback != null) { c.Callback.Invoke(); } };
        CompleteEvent += complete;
    }

    [HideInInspector]
    public bool complete { get; protected set; }

    public void OnCondition(Type conditionType, params object[] parameters)
    {   
        if(!complete && conditionType.Equals(GetType()))
        {
            MethodInfo method = null;

            if(parameters != null && parameters.Length > 0)
            {
                Type[] types =  new Type[parameters.Length];
                for(int i = 0; i < parameters.Length; i++)
                {
                    // A null argument throws here, because GetType needs an instance.
                    types[i] = parameters[i].GetType();
                }

                method = conditionType.GetMethod("CheckCondition",types);
            }
            else
            {
                method = conditionType.GetMethod("CheckCondition"); 
            }

            if(method == null) { Debug.Log("Can't find method CheckCondition for type" + conditionType.ToString()); return; }
            if(method.ReturnType != typeof(bool)) { Debug.Log("Method CheckCondition for type" + conditionType.ToString() + "not return bool value"); return; }

            object result = method.Invoke(this,parameters);

            if((bool)result) { CompleteEvent(this); }
        }
    }

    public virtual void OnSave(Queue<object> data)
    {
        data.Enqueue(complete);
    }

    public virtual void OnLoad(Queue<object> data)
    {
        complete = (bool)data.Dequeue();
    }
}
