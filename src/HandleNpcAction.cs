/*
 * Pauses or resumes the first NPC whose Data equals Data by turning its Settler flag off or on.
 */
using System.Linq;
using UnityEngine;

public class HandleNpcAction : QuestAction
{
    public enum HandleNpcActionType
    {
        Pause,
        Resume
    }

    public HandleNpcActionType Type;
    public NPCData Data;

    public override void Run()
    {
        var npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(Data));
        // Debug.Assert does not stop execution, so a missing NPC is left here.
        Debug.Assert(npc != null, "Cannot find npc " + Data.name);
        if (npc == null) return;
        // Pause clears Settler and Resume sets it; the enum has no other values.
        switch (Type)
        {
            case HandleNpcActionType.Pause:
                npc.Settler = false;
                break;
            case HandleNpcActionType.Resume:
                npc.Settler = true;
                break;
        }
    }
}
