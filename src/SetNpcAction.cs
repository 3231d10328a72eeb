using System.Linq;

public class SetNpcAction : QuestAction
{
    public NPCData NpcData;

    public NPCAction Action;

    public override void Run()
    {
        var npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(NpcData));

        // Forces Action on the first NPC whose data matches NpcData, if one is here.
        if (npc != null)
            npc.ForceApplyAction(Action);
    }
}
