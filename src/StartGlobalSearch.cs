/*
 * Starts the police global search through the Police singleton when run.
 */
using BehaviourMachine;

public class StartGlobalSearch : QuestAction
{
    public override void Run()
    {
        BehaviourSingleton<Police>.instance.StartGlobalSearch();
    }
}
