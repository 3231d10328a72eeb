using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// An item asset. Name and Description are string ids shown through LC.T. An inventory keeps its
/// own copy of the asset, named like the asset, whose count says how many it holds.
/// </summary>
public class InventoryItemBase : ScriptableObject
{
    public enum CurrencyInShop
    {
        Money,
        StatePoints
    }

    public string Name;
    public string Description;
    public Sprite icon;

    public int Price;
    public int StatePointsPrice;
    public CurrencyInShop Currency = CurrencyInShop.Money;

    public int count = 1;

    /// <summary>
    /// Set on the copies inventories hold, so FindItem returns the asset itself.
    /// </summary>
    [NonSerialized]
    internal bool m_IsInventoryCopy;

    /// <summary>
    /// Takes one from the count; an inventory no longer lists an item whose count reaches zero.
    /// </summary>
    public void RemCount()
    {
        if (count > 0)
        {
            count--;
        }
    }

    /// <summary>
    /// Items are the same when their asset names are, so a copy matches its asset.
    /// </summary>
    public bool Compare(InventoryItemBase item)
    {
        return item != null && name.Equals(item.name);
    }

    /// <summary>
    /// The item asset with the given name: a loaded one, else the one Resources loads by that name.
    /// </summary>
    public static InventoryItemBase FindItem(string _name)
    {
        InventoryItemBase item = Resources.FindObjectsOfTypeAll<InventoryItemBase>()
                                          .FirstOrDefault(i => !i.m_IsInventoryCopy && i.name == _name);
        if (item == null)
        {
            item = Resources.Load<InventoryItemBase>(_name);
        }
        return item;
    }
}
