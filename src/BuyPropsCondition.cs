/*
 * Counts purchases of a shop item down from Count, where a null ItemU accepts any item, and the
 * description shows how many have been bought so far.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BuyPropsCondition : QuestCondition
{
    public readonly ShopItem ItemU;

    public readonly int Count  = 1;

    private int m_Count;

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    public bool CheckCondition(ShopItem item)
    {
        if (ItemU == null || item.Equals(ItemU))
        {
            m_Count--;
            DescriptionChanged();
        }

        // Example: with Count 2, two matching calls leave m_Count at 0, the description shows 2,
        // and true is returned.
        return m_Count <= 0;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description, (Count - m_Count).ToString()); 
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}
