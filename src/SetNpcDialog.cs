/*
 * Sets DialogId on the first NPC whose data equals NpcData. When no NPC matches, it logs an error
 * naming the NPC and the dialog instead.
 */
using System.Linq;
using UnityEngine;

public class SetNpcDialog : QuestAction
{
    public NPCData NpcData;

    public string DialogId;

    public override void Run()
    {
        var npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(NpcData));

        if (npc == null)
        {
            Debug.LogError("SetNpcDialog cannot find npc " + NpcData.name + ", dialogid " + DialogId);
        }
        else
        {
            npc.DialogId = DialogId;
        }
    }
}
