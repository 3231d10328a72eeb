using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Items kept by asset name with a count. The inventory holds its own copy of each item asset,
/// named like the asset, so callers may change a held item's count; an item whose count drops to
/// zero (RemCount) is no longer listed or found.
/// </summary>
public class Inventory<T> : IEnumerable<T> where T : InventoryItemBase
{
    List<T> m_Items = new List<T>();

    /// <summary>
    /// Raised on every Add with the held item (not on load).
    /// </summary>
    public event Action<T> ItemAddedEvent;

    public void Add(T item)
    {
        Add(item, 1);
    }

    /// <summary>
    /// Adds each item with its own count, e.g. the items of another inventory.
    /// </summary>
    public void Add(T[] items)
    {
        foreach (T item in items)
        {
            Add(item, item.count);
        }
    }

    public void Add(T item, int count)
    {
        if (item == null || count <= 0)
        {
            return;
        }
        T held = Hold(item);
        held.count += count;
        if (ItemAddedEvent != null)
        {
            ItemAddedEvent(held);
        }
    }

    /// <summary>
    /// Removes the whole entry of the item's name.
    /// </summary>
    public void Remove(T item)
    {
        Remove(item, true);
    }

    /// <summary>
    /// Removes one of the item, or the whole entry when all is set.
    /// </summary>
    public void Remove(T item, bool all)
    {
        Remove(item, 1, all);
    }

    /// <summary>
    /// Removes count of the item, or the whole entry when all is set; the entry goes when its count
    /// reaches zero. The item is matched by name, so an asset removes the held copy.
    /// </summary>
    public void Remove(T item, int count, bool all)
    {
        if (item == null)
        {
            return;
        }
        T held = m_Items.FirstOrDefault(i => i.name == item.name);
        if (held == null)
        {
            return;
        }
        held.count = all ? 0 : Mathf.Max(0, held.count - count);
        if (held.count == 0)
        {
            m_Items.Remove(held);
        }
    }

    /// <summary>
    /// The held item with this asset name, or null.
    /// </summary>
    public T Find(string name)
    {
        return m_Items.FirstOrDefault(i => i.count > 0 && i.name == name);
    }

    public bool Contains(T item)
    {
        return item != null && Find(item.name) != null;
    }

    public void Clear()
    {
        m_Items.Clear();
    }

    /// <summary>
    /// Enumerates a snapshot of the held items, so the inventory may change meanwhile.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        return m_Items.Where(i => i.count > 0).ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Writes the number of entries, then the asset name and count of each.
    /// </summary>
    public void OnSave(Queue<object> data)
    {
        List<T> items = m_Items.Where(i => i.count > 0).ToList();
        data.Enqueue(items.Count);
        foreach (T item in items)
        {
            data.Enqueue(item.name);
            data.Enqueue(item.count);
        }
    }

    /// <summary>
    /// Replaces the contents with the saved ones, finding each item asset by name; an item that is
    /// not found is skipped and its values still read.
    /// </summary>
    public void OnLoad(Queue<object> data)
    {
        m_Items.Clear();
        int entries = (int)data.Dequeue();
        while (entries-- > 0)
        {
            string name = (string)data.Dequeue();
            int count = (int)data.Dequeue();
            T item = InventoryItemBase.FindItem(name) as T;
            if (item == null)
            {
                Debug.LogError("Inventory cannot find item " + name);
            }
            else if (count > 0)
            {
                Hold(item).count += count;
            }
        }
    }

    /// <summary>
    /// The entry for the item's name; a new one is a copy of the item with no count yet.
    /// </summary>
    T Hold(T item)
    {
        T held = m_Items.FirstOrDefault(i => i.name == item.name);
        if (held == null)
        {
            held = UnityEngine.Object.Instantiate(item);
            held.name = item.name;
            held.count = 0;
            held.m_IsInventoryCopy = true;
            m_Items.Add(held);
        }
        return held;
    }
}
