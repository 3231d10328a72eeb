/*
 * Completes when CheckCondition receives a day equal to Day.
 */
using UnityEngine;

public class BeginDayCondition : QuestCondition
{
    public readonly int Day;

    public bool CheckCondition(int day)
    {
        return day == Day;
    }
}
