/*
 * Matches an information event against an NPC and one of three criteria: an interest, an item or
 * an action. A criterion field left null accepts any value, and DataU works the same way for the
 * NPC. The three Hide properties drive the inspector, so setting one criterion hides the other
 * two, and only one is normally filled in.
 */
using System;
using UnityEngine;
using BehaviourMachine;
using FullInspector;

public class FindInfoCondition : QuestCondition
{
    public readonly NPCData DataU;

    [InspectorHideIf(FullInspector.fiLogicalOperator.AND, "HideInterest")]
    public readonly NPCInterest InterestU;

    [InspectorHideIf(FullInspector.fiLogicalOperator.AND, "HideForbiddenItem")]
    public readonly InventoryItemBase ItemU;

    [InspectorHideIf(FullInspector.fiLogicalOperator.AND, "HideForbiddenAction")]
    public readonly NPCAction ActionU;

    /// <summary>
    /// True once an item or action is set, which hides the interest field.
    /// </summary>
    private bool HideInterest
    {
        get { return ItemU != null || ActionU != null; }
    }

    private bool HideForbiddenItem
    {
        get { return InterestU != null || ActionU != null; }
    }

    private bool HideForbiddenAction
    {
        get { return InterestU != null || ItemU != null; }
    }

    public bool CheckCondition(NPCData _data, NPCInterest _interest)
    {
        return (DataU == null || DataU.Equals(_data)) && (InterestU == null || InterestU.Equals(_interest));
    }

    /// <summary>
    /// Items are compared by name, not by reference; with ItemU null any item passes as long as the
    /// NPC data matches.
    /// </summary>
    public bool CheckCondition(NPCData _data, InventoryItemBase _item)
    {
        return (DataU == null || DataU.Equals(_data)) && (ItemU == null || ItemU.name.Equals(_item.name));
    }

    public bool CheckCondition(NPCData _data, NPCAction _action)
    {
        return (DataU == null || DataU.Equals(_data)) && (ActionU == null || ActionU.Equals(_action));
    }
}
