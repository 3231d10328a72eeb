/*
 * True only when the NPC's data equals NpcDataU, which has no null wildcard here.
 */
using System;

public class SendBlackmailCondition : QuestCondition
{
    public readonly NPCData NpcDataU;

    public SendBlackmailCondition()
    {

    }

    public bool CheckCondition(Npc npc)
    {
        return NpcDataU.Equals(npc.Data);
    }
}
