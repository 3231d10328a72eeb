/// <summary>
/// Removes Item from the player's inventory, passing false as the second argument to Remove.
/// </summary>
public class RemoveItemFromInventory : QuestAction
{
    public InventoryItemBase Item;

    public override void Run()
    {
        BehaviourSingleton<Player>.instance.inventory.Remove(Item, false);
    }
}
