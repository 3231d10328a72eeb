/*
 * Runs one quest as a state of a FullInspector/BehaviourMachine state machine. LateUpdate calls
 * Activate: the first call starts a new quest, restores the giver flag of an active one, or
 * replays completion for a finished one. Update ticks the completions, and InvokeCondition
 * forwards game events to them. When a completion finishes, OnCompletionComplete marks the quest
 * complete and saves. Complete then pays out, runs CompleteActions and stores a FINISHED event id
 * that LateUpdate sends to the state machine. OnSave and OnLoad keep one fixed field order,
 * followed by each completion's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviourMachine;
using FullInspector;
using System.Linq;
using Yarn.Unity;
using UnityEngine.UI;

public class Quest : fiStateBehaviour
{
    /// <summary>
    /// Raised only when a quest is activated for the first time, after its dialogs are loaded.
    /// </summary>
    public event Action<Quest> ActivateEvent;
    /// <summary>
    /// Raised from Complete, including the replay for a quest that was already complete.
    /// </summary>
    public event Action<Quest> CompleteEvent;

    public string GroupId;
    public string Header;
    public string Description;
    public string Notification;

    public NPCData Giver;
    /// <summary>
    /// When false, the giver icon is neither shown nor hidden.
    /// </summary>
    public bool GiverFlag;

    public int MoneyReward;
    public int StateReward;

    public bool ShowInLog = true;
    public bool ShowInBook = true;

    /// <summary>
    /// Empty defaults let the loops below run even when nothing is assigned.
    /// </summary>
    public TextAsset[] LoadDialogs = new TextAsset[] {};
    public QuestAction[] ActivateActions = new QuestAction[] {};
    public QuestCompletion[] Completions = new QuestCompletion[] {};
    public QuestAction[] CompleteActions = new QuestAction[] {};

    [InspectorButton]
    public void RunQuest()
    {
        // Enables this state in the state machine; the attribute shows it as an inspector button.
        fsm.EnableState(this);
    }
    #region state
    public bool complete { get; private set; }
    public bool active { get; private set; }

    /// <summary>
    /// Set by the first Activate call and never cleared in this class, so later calls return at
    /// once.
    /// </summary>
    private bool m_Activate = false;

    private Npc m_QuestGiver;
    private RectTransform m_Icon;
    /// <summary>
    /// Stays -1 until a completion finishes; Complete then sets it, and every later LateUpdate
    /// sends that event.
    /// </summary>
    private int m_CompleteEventID = -1;
    #endregion

    void Start()
    {
        // Ids start at 1 and count only valid completions. For example, [valid, invalid, valid]
        // gives ids 1 and 2.
        var idCounter = 0;

        foreach (var completion in Completions)
        {
            if (!completion.IsValid())
            {
                Debug.LogError("Quest " + stateName + " has null condition reference in completion " + completion.id);
                continue;
            }

            // Each completion gets its id and OnCompletionComplete as the callback for when it
            // finishes.
            completion.Init(++idCounter, OnCompletionComplete);
        }
    }

    #region quest giver functions
    void ShowQuestGiverFlag()
    {
        if (!GiverFlag) return;

        Debug.Assert(Giver != null, "Quest " + stateName + " has null quest giver");

        // Takes the first NPC whose Data equals Giver. Returns null if that NPC is not spawned (a
        // dead giver); then no flag is shown.
        m_QuestGiver = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.Equals(Giver));

        Debug.Assert(m_QuestGiver != null, "Quest giver " + Giver.name + " not found");
        if (m_QuestGiver == null) return;

        // Clones the template icon from IconsLayer and activates it, then anchors it to the giver.
        m_Icon = Instantiate(IconsLayer.instance.QuestGiverIcon);
        m_Icon.gameObject.SetActive(true);

        // Lifts the icon half a unit above the giver's anchor.
        var offsetNpc = new Vector3(0, 0.5f, 0);

        IconsLayer.instance.AddIcon(m_Icon, m_QuestGiver.Anchor, offsetNpc);
        IconsLayer.instance.AddPointer(Giver.Photo, m_QuestGiver.Anchor);
        
        // Reads the pointer that AddPointer just created for this anchor, so the pointer must be
        // added first.
        m_Icon.GetComponent<QuestGiverIcon>().Init(m_QuestGiver, IconsLayer.instance.GetPointer(m_QuestGiver.Anchor));
    }

    void HideQuestGiverFlag()
    {
        // Nothing was shown if the flag is off or no giver was found, so there is nothing to
        // remove.
        if (!GiverFlag || Giver == null || m_QuestGiver == null) return;

        IconsLayer.instance.RemoveIcon(m_Icon, m_QuestGiver.Anchor);
        IconsLayer.instance.RemovePointer(m_QuestGiver.Anchor);
    }
    #endregion

    void LoadDialogues()
    {
        foreach (var script in LoadDialogs)
        {
            // Registers the quest's Yarn scripts. Activation and loading of an active or completed
            // quest both call this.
            DialogueRunner.instance.AddScript(script);
        }
    }

    #region time
    public DateTime activateTime { get; private set; }
    #endregion

    #region state manage
    void Activate()
    {
        if (m_Activate) return;

        m_Activate = true;

        // Picks one of three cases: a fresh quest, a quest restored as active, or a quest restored
        // as complete.
        if (!active && !complete)
        {
            active = true;
            // The game clock time is kept and later saved as ticks.
            activateTime = BehaviourSingleton<TimeManager>.instance.DateTime;

            LoadDialogues();

            if (ActivateEvent != null)
            {
                ActivateEvent(this);
            }

            foreach (var action in ActivateActions)
            {
                action.Run();
            }

            ShowQuestGiverFlag();

            foreach (var completion in Completions)
            {
                completion.OnActivate();
            }
        }
        else if (active && !complete)
        {
            // A quest restored as active only gets its flag back; its completions are not
            // re-activated here, and its dialogs came from OnLoad.
            ShowQuestGiverFlag();
        }
        else if (complete)
        {
            // Runs Complete again for each finished completion, which reapplies its rewards and
            // CompleteActions and sets the event id again.
            foreach (var completion in Completions)
            {
                if (completion.complete)
                    Complete(completion);
            }
        }
    }

    void Update()
    {
        // Completions tick only after the first activation.
        if (m_Activate)
        {
            foreach (var completion in Completions)
            {
                completion.Update();
            }
        }
    }

    void LateUpdate()
    {
        // Activation happens in the first LateUpdate after the component starts updating, not when
        // RunQuest is called.
        Activate();

        if (m_CompleteEventID > -1)
        {
            SendEvent(m_CompleteEventID);
        }
    }

    #endregion
    #region inputs

    public void InvokeCondition(Type conditionType, params object[] parameters)
    {
        // Events are ignored unless the quest is active and not complete. Every completion
        // receives the same type and parameters.
        if (active && !complete)
        {
            foreach (var completion in Completions)
            {
                completion.InvokeCondition(conditionType, parameters);
            }
        }
    }
    #endregion

    #region rewards

    void OnCompletionComplete(QuestCompletion c)
    {
        // Sets the flags before saving, so the save records the quest as complete.
        complete = true;
        active = false;

        // An empty Header leaves LastCompleteQuest unchanged.
        if (!string.IsNullOrEmpty(Header))
        {
            QuestManager.LastCompleteQuest = Header;
        }
        // Saves before the giver flag is hidden and before rewards and CompleteActions run.
        SaveLoadController.instance.Save();

        HideQuestGiverFlag();
        
        Complete(c);
	}

    void Complete( QuestCompletion c)
    {
        // The money and state point changes come from the finished completion, not from
        // MoneyReward or StateReward.
        BehaviourSingleton<Funds>.instance.AddQuestMoney(c.ChangeMoney);
        BehaviourSingleton<Funds>.instance.AddQuestSP(c.ChangeStatePoints);

        foreach (var action in CompleteActions)
        {
            action.Run();
        }

        if (CompleteEvent != null)
        {
            CompleteEvent(this);
        }

        // Maps the completion at array index k to event FINISHED(k+1). For example, the second
        // completion sends FINISHED2.
        m_CompleteEventID = this.GetEventId(Array.IndexOf(Completions, c) + 1);
    }
    #endregion

    #region ReverseFlow
    void OnEnable()
    {
    }
    #endregion

    #region validation

    public override void OnValidate ()
    {
        base.OnValidate();

        // A giver is required only when GiverFlag is set.
        Debug.Assert(Giver != null || !GiverFlag, "Quest " + fullStateName + " has null quest giver");

        if (Completions != null)
        {
            // Ids here follow the array index plus one, including for entries that Start would
            // skip.
            for (var i = 0; i < Completions.Length; ++i)
            {
                if (Completions[i] != null)
                {
                    Completions[i].UpdateId(i + 1);
                }
            }
            // Drops transitions from the end until there is one per completion.
            while (transitions.Length > Completions.Length)
            {
                RemoveTransition(transitions[transitions.Length-1]);
            }
            if (transitions.Length < Completions.Length)
            {
                // Adds FINISHEDn transitions for completions that have none yet.
                for (int i = transitions.Length; i < Completions.Length; ++i)
                {
                    AddTransition(GetEventId(i+1));
                }
            }
            // Asserts that no two transitions share an event id.
            for (var i=0; i<transitions.Length - 1; ++i)
            {
                for (var j=i+1; j<transitions.Length; ++j)
                {
                    Debug.Assert(transitions[i].eventID != transitions[j].eventID, "Quest " + fullStateName + " has similar transitions");
                }
            }
        }
    }

    int GetEventId(int i)
    {
        // Looks up the blackboard event named "FINISHED" plus i, for example "FINISHED3", which
        // must exist there.
        var e = blackboard.fsmEvents.FirstOrDefault(ev => ev.name.Equals("FINISHED" + i));
        return e.id;
    }

    #endregion

    #region save load

    public void OnSave(Queue<object> data)
    {
        // The order is name, active, enabled, complete, then time ticks, followed by each
        // completion. OnLoad reads the values in the same order.
        data.Enqueue(fullStateName);
        data.Enqueue(active);
        data.Enqueue(enabled);
        data.Enqueue(complete);
        data.Enqueue(activateTime.Ticks);
        foreach (var completion in Completions)
        {
            completion.OnSave(data);
        }
    }

    public void OnLoad(Queue<object> data)
    {
        // Peeks at the name without removing it, so a mismatch returns with nothing dequeued.
        var name = data.First();
        if (!name.Equals(fullStateName))
        {
            Debug.LogError("Trying to load wrong quest " + name);
            return;
        }
        data.Dequeue();
        active = (bool)data.Dequeue();
        enabled = (bool)data.Dequeue();
        complete = (bool)data.Dequeue();
        // Rebuilds activateTime from the saved ticks.
        activateTime = new DateTime((long)data.Dequeue());
        if (active || complete)
        {
            // Active and completed quests skip activation's first branch, so their dialogs are
            // loaded here.
            LoadDialogues();
        }
        // Completions read their data in array order, matching OnSave.
        foreach (var completion in Completions)
        {
            completion.OnLoad(data);
        }
    }

    #endregion
}
