/*
 * One completion outcome of a quest: a set of conditions that must all be met, plus changes to
 * money, state points and trust. Init wires every condition back to OnCompleteCondition, which
 * reports this completion through the callback once all conditions are complete. The owner
 * forwards game events, per-frame updates, activation and save/load to the conditions in array
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class QuestCompletion
{
    [FullInspector.InspectorDisabled] public string id;
    public int ChangeMoney;
    public int ChangeStatePoints;
    public float ChangeTrust;
    public QuestCondition[] CompleteConditions;
    public bool Show;

    private event Action<QuestCompletion> m_CompleteEvent;


    public void UpdateId(int index)
    {
        // For example, index 3 gives the id "FINISHED3", which OnLoad checks against.
        id = "FINISHED" + index;
    }

    public void Init(int index, Action<QuestCompletion> complete)
    {
        foreach (var c in CompleteConditions)
        {
            c.Init(OnCompleteCondition);
        }
        // Assigned, not added, so a second Init replaces the earlier callback. Init must run
        // before any condition completes, because the callback is invoked without a null check.
        m_CompleteEvent = complete;
    }

    public bool IsValid()
    {
        foreach (var c in CompleteConditions)
        {
            if (c == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True for an empty condition array, since All holds vacuously.
    /// </summary>
    public bool complete { get { return CompleteConditions.All(c => c.complete); } }

    private void OnCompleteCondition(Condition condition)
    {
        if (complete)
        {
            m_CompleteEvent(this);
        }
    }

    public void InvokeCondition(Type conditionType, params object[] parameters)
    {
        foreach (var c in CompleteConditions)
        {
            c.OnCondition(conditionType, parameters);
        }
    }

    public void Update()
    {
        foreach (var c in CompleteConditions)
        {
            if (!c.complete)
                c.Update();
        }
    }


    public void OnActivate()
    {
        foreach (var c in CompleteConditions)
        {
            if (c.complete)
            {
                if (c.Callback != null)
                {
                    c.Callback.Invoke();
                }
            }
            else
            {
                c.OnActivated();
            }
        }
    }

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(id);
        foreach (var c in CompleteConditions)
        {
            c.OnSave(data);
        }
    }

    public void OnLoad(Queue<object> data)
    {
        string id = (string)data.Dequeue();
        Debug.Assert(id.Equals(this.id), "Trying to load wrong completeon");
        foreach (var c in CompleteConditions)
        {
            c.OnLoad(data);
        }
    }
}
