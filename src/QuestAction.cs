/*
 * Base for quest steps: each subclass applies its single effect in Run, which Quest calls for its
 * activation and completion actions.
 */
using UnityEngine;

public abstract class QuestAction
{
    public abstract void Run();
}
