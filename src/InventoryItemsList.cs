using UnityEngine;

/// <summary>
/// A list of item assets, such as the personal items every tenant may get.
/// </summary>
public class InventoryItemsList : ScriptableObject
{
    public InventoryItem[] Items = new InventoryItem[0];
}
