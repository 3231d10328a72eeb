/// <summary>
/// Passes the Npc array to the respawn controller's RemFromList when the quest runs this action.
/// </summary>
public class RemNpcFromRent : QuestAction
{
    public Npc[] Npc;

    public override void Run()
    {
        BehaviourSingleton<NPCRespawnController>.instance.RemFromList(Npc);
    }
}
