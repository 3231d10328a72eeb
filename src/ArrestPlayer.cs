/*
 * Starts the police arrest of the player, passing null as the only argument.
 */
using BehaviourMachine;

public class ArrestPlayer : QuestAction
{
    public override void Run()
    {
        BehaviourSingleton<Police>.instance.StartArrestPlayer(null);
    }
}
