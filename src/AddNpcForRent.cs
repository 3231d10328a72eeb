/// <summary>
/// Passes the Npc array to the respawn controller's AddToList when the quest runs this action.
/// </summary>
public class AddNpcForRent : QuestAction
{
    public Npc[] Npc;

    public override void Run()
    {
        BehaviourSingleton<NPCRespawnController>.instance.AddToList(Npc);
    }
}
