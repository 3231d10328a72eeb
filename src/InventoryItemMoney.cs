/// <summary>
/// Money as an item; the player's inventory turns it into Nominal blackmail funds.
/// </summary>
public class InventoryItemMoney : InventoryItem
{
    public int Nominal;
}
