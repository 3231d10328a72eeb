/*
 * Holds the shop's furniture and spy-device catalogs from balance data and finds an item by its
 * object name in either catalog. OnEnable rebuilds m_AllItems from the arrays after the base
 * setup. Find skips null arrays, searches Furniture before Devices, returns the first match and
 * returns null if nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopItems : BalanceObject
{
    public readonly InventoryItem[] Furniture;
    public readonly InventoryItemSpyDevice[] Devices;

    [FullInspector.NotSerialized]
    private List<InventoryItem[]> m_AllItems = new List<InventoryItem[]>();

    public ShopItems()
    { }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_AllItems = new List<InventoryItem[]> { Furniture, Devices };
    }

    public InventoryItem Find(string id)
    {
        if (m_AllItems != null)
            foreach (var items in m_AllItems)
            {
                if (items != null)
                {
                    // The match uses string.Equals, so the name must be identical, case included.
                    var findShopItem = items.FirstOrDefault(i => i.name.Equals(id));

                    if (findShopItem != null)
                        return findShopItem;
                }
            }
        return null;
    }
}
