/*
 * Tracks a countdown for a furniture item: activation sets the remainder to Count, each matching
 * CheckCondition call adds its amount, and the condition is met once the remainder is zero or
 * less. The remainder is saved after the base data.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddPosterCondition : QuestCondition
{
    public readonly InventoryItemFurniture ItemU;

    public readonly int Count  = 1;

    private int m_Count;

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    public bool CheckCondition(InventoryItemFurniture item, int _count)
    {
        if (ItemU == null || ItemU.name.Equals(item.name))
        {
            // The amount is added, so only a negative amount moves toward completion: Count 1 plus
            // -1 gives 0, which returns true.
            m_Count+=_count;
            DescriptionChanged();
            return m_Count <= 0;
        }
        return false;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description,(Count-m_Count).ToString()); 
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
