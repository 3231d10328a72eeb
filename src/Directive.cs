/*
 * A state in a BehaviourMachine state machine that stands for one directive. In LateUpdate it
 * marks itself active and records the current day and a serial number from the Directives
 * singleton. It also changes the mood and patriotism of every settler NPC by the amounts set for
 * that NPC's temperament. It then raises its events, including a list of directive names to
 * cancel, and sends FINISHED, the event matched by the transition OnValidate adds. Its
 * forbidden-object and forbidden-action lists let other code test items and actions against it.
 * OnSave and OnLoad keep five values in the same order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using BehaviourMachine;

public class Directive : fiStateBehaviour
{
    /// <summary>
    /// Hard is 0, and the others follow as 1 and 2.
    /// </summary>
    public enum Importance
    {
        Hard = 0,
        Middle,
        Any
    }

    public class ForbiddenAction
    {

        public Importance Importance;
        public NPCAction Action;
    }

    public class ForbiddenObject
    {

        public Importance Importance;
        public InventoryItemBase Object;
    }

    public class NpcEffect
    {
        public int Sanguine;
        public int Phlegmatic;
        public int Holeric;
        public int Melancholic;
    }

    [HideInInspector]
    public int start_day { get; private set; }

    [HideInInspector]
    public bool active { get; private set; }

    [HideInInspector]
    public bool canceled { get; private set; }

    [HideInInspector]
    public int number { get; private set; }

    public NpcEffect MoodEffect;
    public NpcEffect PatriotismEffect;
    public int MoneyPenalty;
    public float TrustPenalty;

    public ForbiddenObject[] ForbiddenObjects;
    public ForbiddenAction[] ForbiddenActions;
    public string[] CancelDirectives;

    public string Text = string.Empty;

    public event Action<Directive> ActivatedEvent;
    public event Action<Directive> CanceledEvent;
    public event Action<string[]> CancelDirectivesEvent;

    public void Cancel()
    {
        active = false;
        canceled = true;
        if (CanceledEvent != null)
        {
            CanceledEvent(this);
        }
    }

    private void OnEnable()
    {
    }

    /// <summary>
    /// The day number recorded at activation, turned into a calendar date by the TimeManager.
    /// </summary>
    public DateTime Date
    {
        get { return BehaviourSingleton<TimeManager>.instance.GetDate(start_day); }
    }

    public bool IsForbidden(InventoryItemBase item)
    {
        foreach (var forbiddenObject in ForbiddenObjects)
        {
            // Matching uses the item's own Compare and ignores importance, so any listed entry
            // makes the item forbidden.
            if (forbiddenObject.Object.Compare(item))
                return true;
        }

        return false;
    }

    public bool IsForbidden(NPCAction action)
    {
        foreach (var fAct in ForbiddenActions)
        {
            if (fAct.Action.Equals(action))
                return true;
        }

        return false;
    }

    public override void OnValidate()
    {
        base.OnValidate();

        color = BehaviourMachine.StateColor.Orange;

        // A directive with no transitions gets one on FINISHED, the event LateUpdate sends when it
        // is done.
        if (transitions.Length == 0)
        {
            AddTransition(BehaviourMachine.GlobalBlackboard.FINISHED);
        }
    }

    public void LateUpdate()
    {
        active = true;
        start_day = BehaviourSingleton<TimeManager>.instance.day;
        number = BehaviourSingleton<Directives>.instance.GenerateNextNumber();

        var allNpcs = FindObjectsOfType<Npc>();
        if (allNpcs != null)
        {
            foreach (var npc in allNpcs)
            {
                // Only settlers are affected; other NPCs keep their mood and patriotism.
                if (!npc.Settler)
                    continue;

                float mEffect = 0f;
                float pEffect = 0f;

                // A type outside the four temperaments leaves both effects at zero, so ChangeMood
                // and ChangePatriotism receive 0.
                switch (npc.NpcType.Id)
                {
                    case NPCType.NPCTypes.Holeric:
                    {
                        mEffect = MoodEffect.Holeric;
                        pEffect = PatriotismEffect.Holeric;
                        break;
                    }
                    case NPCType.NPCTypes.Melancholic:
                    {
                        mEffect = MoodEffect.Melancholic;
                        pEffect = PatriotismEffect.Melancholic;
                        break;
                    }
                    case NPCType.NPCTypes.Phlegmatic:
                    {
                        mEffect = MoodEffect.Phlegmatic;
                        pEffect = PatriotismEffect.Phlegmatic;
                        break;
                    }
                    case NPCType.NPCTypes.Sanguine:
                    {
                        mEffect = MoodEffect.Sanguine;
                        pEffect = PatriotismEffect.Sanguine;
                        break;
                    }
                }

                npc.ChangeMood(mEffect);
                npc.ChangePatriotism(pEffect);
            }

        }

        if (ActivatedEvent != null)
        {
            ActivatedEvent(this);
        }

        // The cancel list is sent only when someone listens and the list has at least one name.
        if (CancelDirectivesEvent != null && CancelDirectives != null && CancelDirectives.Length > 0)
        {
            CancelDirectivesEvent(CancelDirectives);
        }

        SendEvent(BehaviourMachine.GlobalBlackboard.FINISHED);
    }

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(enabled);
        data.Enqueue(start_day);
        data.Enqueue(active);
        data.Enqueue(canceled);
        data.Enqueue(number);
    }

    public void OnLoad(Queue<object> data)
    {
        enabled = (bool) data.Dequeue();
        start_day = (int) data.Dequeue();
        active = (bool) data.Dequeue();
        canceled = (bool) data.Dequeue();
        number = (int) data.Dequeue();

        // Listeners hear about directives that are already active when a save is loaded. A
        // cancelled directive is inactive and raises nothing.
        if (active && ActivatedEvent != null)
        {
            ActivatedEvent(this);
        }
    }
}
