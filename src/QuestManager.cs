/*
 * Scene singleton that collects the Quest components under it, forwards condition events to every
 * quest, and keeps two observable lists, active and finished, with the newest first. Quest
 * activation and completion events move quests between the lists and are raised again for
 * listeners. Save data holds the last completed quest, each child object's active flag, then each
 * quest and each auto-invoke. Load reads the same sequence and rebuilds both lists from quest
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BehaviourMachine;

public class QuestManager : BehaviourSingleton<QuestManager>, SaveLoadHandler
{
    public static String LastCompleteQuest;

    private ObservableList<Quest> m_ActiveQuests = new ObservableList<Quest>();
    private ObservableList<Quest> m_InactiveQuests = new ObservableList<Quest>();

    private Quest[] m_Quests;
    private AutoInvoke[] m_AutoInvokes;

    public event Action<Quest> QuestUnlockedEvent;
    public event Action<Quest> QuestCompleteEvent;
    public event Action<Quest> QuestExpiredEvent;

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(LastCompleteQuest);
        // One flag is saved per child in hierarchy order, and load sets them back by index, so the
        // child count and order must match the saved game.
        for (int i = 0; i < transform.childCount; i++)
        {
            data.Enqueue(transform.GetChild(i).gameObject.activeSelf);
        }
        foreach (var q in m_Quests)
        {
            q.OnSave(data);
        }
        foreach (var q in m_AutoInvokes)
        {
            q.OnSave(data);
        }
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        LastCompleteQuest = (String)data.Dequeue();
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive((bool)data.Dequeue());
        }
        foreach (var q in m_Quests)
        {
            q.OnLoad(data);
        }
        foreach (var q in m_AutoInvokes)
        {
            q.OnLoad(data);
        }
        Quest[] active = m_Quests.Where(q => q.enabled).ToArray();
        // Descending activateTime puts the newest quest first, matching the Insert(0, ...) order
        // used on unlock.
        Array.Sort(active, (q1, q2) => q2.activateTime.CompareTo(q1.activateTime));
        m_ActiveQuests.AddRange(active);

        // A quest can appear in the inactive list only if it reports complete; the active list
        // takes only quests that are enabled. A quest saved as it completed is still enabled: its
        // replayed Complete moves it to the inactive list.
        Quest[] inactive = m_Quests.Where(q => q.complete && !q.enabled).ToArray();
        Array.Sort(inactive, (q1, q2) => q2.activateTime.CompareTo(q1.activateTime));
        m_InactiveQuests.AddRange(inactive);
    }

    String SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject) + GetType().ToString();
    }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    private void Start()
    {
        // Passing true also finds quests on inactive children, while the auto-invokes below come
        // only from active ones.
        m_Quests = GetComponentsInChildren<Quest>(true);
        foreach (var quest in m_Quests)
        {
            // Quests without completions are never subscribed, so they never enter either list
            // through events, but they still receive InvokeCondition calls.
            if (quest.Completions == null)
                continue;
            quest.ActivateEvent += OnQuestUnlocked;
            quest.CompleteEvent += OnQuestComplete;
        }
        m_AutoInvokes = GetComponentsInChildren<AutoInvoke>();
    }

    public IObservableCollection activeQuests { get { return m_ActiveQuests; } }
    public IObservableCollection inactiveQuests { get { return m_InactiveQuests; } }

    public void InvokeCondition<T>(params object[] parameters) where T : Condition
    {
        foreach (var quest in m_Quests)
        {
            quest.InvokeCondition(typeof(T), parameters);
        }
    }

    public Quest[] GetQuestsGroup(string groupId)
    {
        // Matches from the active list come first; Union drops a quest found in both lists.
        return m_ActiveQuests.Where(q => q.GroupId.Equals(groupId)).Union(m_InactiveQuests.Where(q => q.GroupId.Equals(groupId))).ToArray();
    }

    private void OnQuestUnlocked(Quest quest)
    {
        m_ActiveQuests.Insert(0, quest);
        if (QuestUnlockedEvent != null)
        {
            QuestUnlockedEvent(quest);
        }
    }

    private void OnQuestComplete(Quest quest)
    {
        m_ActiveQuests.Remove(quest);
        m_InactiveQuests.Insert(0, quest);
        if (QuestCompleteEvent != null)
        {
            QuestCompleteEvent(quest);
        }
    }
}
