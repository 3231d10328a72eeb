using UnityEngine;

/// <summary>
/// Furniture or a poster: Prefab is what gets placed, Preview what the shop shows.
/// </summary>
public class InventoryItemFurniture : InventoryItem
{
    public GameObject Prefab;
    public Sprite Preview;
}
