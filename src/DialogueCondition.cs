/*
 * Completes when CheckCondition receives a string equal to Id.
 */
using UnityEngine;

public class DialogueCondition : QuestCondition
{
    public readonly string Id;

    public bool CheckCondition(string id)
    {
        return id == Id;
    }
}
