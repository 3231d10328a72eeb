using System;

/// <summary>
/// Matches talking to the NPC in DataU at the given dialog stage. DataU must not be null.
/// </summary>
public class TalkNpcCondition : QuestCondition
{
    public enum TalkType
    {
        BeginDialog,
        EndDialog
    }

    public readonly TalkType Type;

    public readonly NPCData DataU;

    public bool CheckCondition(Npc npc, TalkType type)
    {
        return DataU.Equals(npc.Data) && Type == type;
    }
}
