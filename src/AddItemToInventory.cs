/*
 * Gives the player one unit of Item when the quest runs this action.
 */
using UnityEngine;

public class AddItemToInventory : QuestAction
{
    public InventoryItemBase Item;

    public override void Run()
    {
        BehaviourSingleton<Player>.instance.inventory.Add(Item, 1);
    }
}
