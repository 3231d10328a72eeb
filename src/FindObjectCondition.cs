/*
 * True when the found item has the same name as Item and the apartment and prop settings match
 * ApartmentU and PropsU. Either filter, when null, accepts any value.
 */
using System;
using UnityEngine;

public class FindObjectCondition : QuestCondition
{
    public readonly InventoryItemBase Item;

    public readonly ApartmentSettings ApartmentU;

    public readonly PropsSettings PropsU;

    public bool CheckCondition(Apartment apartment, SearchableProps props, InventoryItem item)
    {
        return Item.name.Equals(item.name) && (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (PropsU == null || PropsU.Equals(props.m_Settings));
    }
}
