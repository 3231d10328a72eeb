/*
 * Completes on any parameterless CheckCondition dispatch, which always returns true.
 */
using UnityEngine;

public class AnswerPhoneCondition : QuestCondition
{
    public bool CheckCondition()
    {
        return true;
    }
}
