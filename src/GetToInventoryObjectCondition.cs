/*
 * True when the given item's name equals Item's name; items are compared by name, not by
 * reference.
 */
using System;
using UnityEngine;

public class GetToInventoryObjectCondition : QuestCondition
{
    public readonly InventoryItemBase Item;

    public bool CheckCondition(InventoryItemBase item)
    {
        return Item.name.Equals(item.name);
    }
}
