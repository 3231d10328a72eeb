/// <summary>
/// An ordinary item: personal things, evidence, sale goods, blackmail payments.
/// </summary>
public class InventoryItem : InventoryItemBase
{
}
