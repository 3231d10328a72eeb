/*
 * Counts taken items toward Count. OnActivated sets m_Count to Count, and each matching item adds
 * _count to it. The condition holds at zero or below. A null ItemU matches any item, otherwise
 * items match by name. The description shows the progress as Count minus m_Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviourMachine;

public class TakeObjectCondition : QuestCondition
{
    public readonly InventoryItemBase ItemU;

    public readonly int Count = 1;

    private int m_Count;

    public bool CheckCondition(InventoryItemBase item, int _count)
    {
        if (ItemU == null || ItemU.name.Equals(item.name))
        {
            m_Count += _count;
            DescriptionChanged();
            // For example, with Count 2 and two calls with -1, the first leaves 1 and returns
            // false, and the second leaves 0 and returns true.
            return m_Count <= 0;
        }
        return false;
    }

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    protected override string DescriptionUpdater(string description)
    {
        return string.Format(description, (Count - m_Count).ToString());
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        // Restores the remaining count written after the base data in OnSave.
        m_Count = (int)data.Dequeue();
    }
}
