using System.Linq;

public class AddNpcSaleItem : QuestAction
{
    public NPCData NpcData;

    public InventoryItemBase Item;

    public override void Run()
    {
        // Takes the first NPC with this data, if one is here. The check below prevents duplicate
        // sale items.
        var npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(NpcData));

        if (npc != null && !npc.SaleItems.Contains(Item))
        {
            npc.SaleItems.Add(Item);
        }
    }
}
