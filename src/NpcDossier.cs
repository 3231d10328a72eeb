/*
 * Keeps one dossier per NPC of what has been observed about them, created on first request, and
 * saves and loads them through a flat queue. An item or action reported to Dossier reaches the
 * NPC's NpcDossier, which records it as an interest when the NPC's data lists it among its
 * interests, or otherwise as a forbidden entry. Either way the dossier is marked unread and the
 * quest manager receives a FindInfoCondition. After loading, every reference is looked up again by
 * asset name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class Dossier : BehaviourSingleton<Dossier>, SaveLoadHandler
{
    List<NpcDossier> m_Dossiers = new List<NpcDossier>();

    /// <summary>
    /// Writes the dossier count, then each dossier's fields; OnLoad reads the count and builds that
    /// many dossiers from the same queue, replacing the current list.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_Dossiers.Count);
        foreach (NpcDossier nd in m_Dossiers)
            nd.OnSave(data);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        m_Dossiers.Clear();
        int cnt = (int)data.Dequeue();
        while (cnt-- > 0)
            m_Dossiers.Add(new NpcDossier(data));
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    /// <summary>
    /// The first request for an NPC creates and stores an empty dossier, so even read-only callers
    /// grow the list; a null NPC gives null.
    /// </summary>
    public NpcDossier GetDossier(Npc npc)
    {
        if (npc == null)
            return null;

        NpcDossier dossier = m_Dossiers.FirstOrDefault(nd => nd.Npc == npc);
        if (dossier == null)
        {
            dossier = new NpcDossier(npc);
            m_Dossiers.Add(dossier);
        }

        return dossier;
    }

    public void AddItem(Npc npc, InventoryItemBase item)
    {
        GetDossier(npc).AddItem(item);
    }

    public void AddAction(Npc npc, NPCAction action)
    {
        GetDossier(npc).AddAction(action);
    }

    public bool unread
    {
        get
        {
            // Every roomer of every apartment gets a dossier here before counting, so reading this
            // property adds entries for roomers not yet seen.
            foreach(var apt in Apartment.GetAllApartments())
            {
                if(apt.roomers != null)
                {
                    foreach(Npc n in apt.roomers)
                    {
                        GetDossier(n);
                    }
                }
            }


            // True when at least one dossier has its unread flag set.
            return m_Dossiers.Count(d => d.unread) > 0;
        }
    }

    public void Arrested(Npc npc)
    {
        // Removing the dossier drops everything gathered on the NPC; a later GetDossier for the
        // same NPC starts an empty one.
        var dossier = m_Dossiers.FirstOrDefault(d => d.Npc == npc);
        if (dossier != null)
            m_Dossiers.Remove(dossier);
    }
}

/// <summary>
/// A found interest paired with either the item or the action that revealed it, depending on the
/// constructor used; the other stays null.
/// </summary>
public class DossierInterest
{
    public DossierInterest(NPCInterest _interest, InventoryItemBase _item) { interest = _interest; item = _item; }
    public DossierInterest(NPCInterest _interest, NPCAction _action) { interest = _interest; action = _action; }
    public NPCInterest interest { get; private set; }
    public InventoryItemBase item { get; private set; }
    public NPCAction action { get; private set; }
    public bool first_look = false;
}

public class DossierItem
{
    public DossierItem(InventoryItemBase item, Npc n) { Item = item; Npc = n; }
    public DossierItem(NPCAction action, Npc n) { Action = action; Npc = n; }
    /// <summary>
    /// Copies whichever of action or item the interest holds; this constructor leaves Npc null.
    /// </summary>
    public DossierItem(DossierInterest interest)
    {
        if (interest.action != null)
            Action = interest.action;
        if (interest.item != null)
            Item = interest.item;
    }

    public NPCAction Action { get; private set; }
    public InventoryItemBase Item { get; private set; }
    public Npc Npc { get; private set; }
    public bool first_look = false;
}

public class NpcDossier
{
    public NpcDossier(Npc npc)
    {
        Npc = npc;
    }

    /// <summary>
    /// Reads the layout OnSave writes: the NPC name, then a count of forbidden entries stored as
    /// action name and item name, then a count of interests stored as interest, action and item
    /// names. The text "null" marks an absent side, and the action wins when both are named. An
    /// entry with both sides "null" is read but not added, and a name with no loaded asset is
    /// stored as a null reference.
    /// </summary>
    public NpcDossier(Queue<object> data)
    {
        string npc_name = (string)data.Dequeue();
        // Matched on the NPC data's name, the same value OnSave writes first.
        Npc = global::Npc.GetAllNpcs().FirstOrDefault(n => n.Data.name == npc_name);
        Debug.Assert(Npc != null, "Cannot find npc for dossier");

        int cnt = (int)data.Dequeue();
        while (cnt-- > 0)
        {
            string action_name = (string)data.Dequeue();
            string item_name = (string)data.Dequeue();

            if (action_name != "null")
            {
                m_ForbiddenList.Add(new DossierItem(Resources.FindObjectsOfTypeAll<NPCAction>().FirstOrDefault(a => a.name == action_name), Npc));
            }
            else if (item_name != "null")
            {
                m_ForbiddenList.Add(new DossierItem(Resources.FindObjectsOfTypeAll<InventoryItemBase>().FirstOrDefault(i => i.name == item_name), Npc));
            }
        }

        cnt = (int)data.Dequeue();
        while (cnt-- > 0)
        {
            string interest_name = (string)data.Dequeue();
            string action_name = (string)data.Dequeue();
            string item_name = (string)data.Dequeue();
            NPCInterest interest = Resources.FindObjectsOfTypeAll<NPCInterest>().FirstOrDefault(i => i.name == interest_name);

            if (action_name != "null")
            {
                m_Interests.Add(new DossierInterest(interest, Resources.FindObjectsOfTypeAll<NPCAction>().FirstOrDefault(a => a.name == action_name)));
            }
            else if (item_name != "null")
            {
                m_Interests.Add(new DossierInterest(interest, Resources.FindObjectsOfTypeAll<InventoryItemBase>().FirstOrDefault(i => i.name == item_name)));
            }
        }
    }

    public Npc Npc { get; private set; }
    /// <summary>
    /// Set whenever AddItem, AddAction or the interest checks record a new entry.
    /// </summary>
    public bool unread;

    ObservableList<DossierItem> m_ForbiddenList = new ObservableList<DossierItem>();
    ObservableList<DossierInterest> m_Interests = new ObservableList<DossierInterest>();

    public IObservableCollection<DossierInterest> interests { get { return m_Interests; } }
    public IObservableCollection<DossierItem> forbiddenItems { get { return m_ForbiddenList; } }

    /// <summary>
    /// An item already known by name in either list is ignored. The interest check runs first and
    /// records the item on a match, which keeps it out of the forbidden list even when a directive
    /// forbids it. Otherwise the item is added only when some active directive forbids it.
    /// </summary>
    public void AddItem(InventoryItemBase item)
    {
        if (HasItem(item))
            return;

        if(!CheckInterests(item) && BehaviourSingleton<Directives>.instance.IsItemForbidden(item))
        {
            var dossierItem = new DossierItem(item, Npc);
            dossierItem.first_look = true;
            m_ForbiddenList.Add(dossierItem);
            unread = true;
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(new object[] { Npc.Data, item });
        }
    }

    /// <summary>
    /// Same flow as AddItem but with no directive check: any new action that matches none of the
    /// NPC's interests becomes a forbidden entry.
    /// </summary>
    public void AddAction(NPCAction action)
    {
        if (HasAction(action))
            return;

        if (!CheckInterests(action))
        {
            var dossierItem = new DossierItem(action, Npc);
            dossierItem.first_look = true;
            m_ForbiddenList.Add(dossierItem);
            unread = true;
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(new object[] { Npc.Data, action });
        }
    }

    public bool HasItem(InventoryItemBase item)
    {
        return HasItem(item.name);
    }

    /// <summary>
    /// Looks through interests first and then forbidden entries, comparing asset names.
    /// </summary>
    public bool HasItem(string _id)
    {
        foreach (var interest in m_Interests)
        {
            if (interest.item != null && interest.item.name.Equals(_id))
                return true;
        }

        foreach (var fitem in m_ForbiddenList)
        {
            if (fitem.Item != null && fitem.Item.name.Equals(_id))
                return true;
        }

        return false;
    }

    public bool HasAction(NPCAction action)
    {
        return HasAction(action.name);
    }

    public bool HasAction(string _id)
    {
        foreach (var interest in m_Interests)
        {
            if (interest.action != null && interest.action.name.Equals(_id))
                return true;
        }

        foreach (var faction in m_ForbiddenList)
        {
            if (faction.Action != null && faction.Action.name.Equals(_id))
                return true;
        }

        return false;
    }

    public void Remove(DossierItem item)
    {
        m_ForbiddenList.Remove(item);
    }

    public void Add(DossierItem item)
    {
        m_ForbiddenList.Add(item);
    }

    /// <summary>
    /// Returns the first interest, in the order of the NPC data's list, that names an item with the
    /// same name, or null.
    /// </summary>
    public static NPCInterest CheckInterests(Npc npc, InventoryItemBase item)
    {
        foreach(var interest in npc.Data.Interests)
        {
            int count = interest.InventoryItems.Count(i => i.name.Equals(item.name));
            if (count > 0)
            {
                return interest;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps the dossier's recorded items that are also forbidden now at this importance, compared
    /// by name; action entries are skipped, and the result follows the dossier's order.
    /// </summary>
    public InventoryItemBase[] GetForbiddenItems(Directive.Importance importance)
    {
        List<InventoryItemBase> items = new List<InventoryItemBase>();
        InventoryItemBase[] forbidden_items = BehaviourSingleton<Directives>.instance.GetForbiddenItems(importance);
        foreach(DossierItem item in m_ForbiddenList)
        {
            if (item.Item == null)
                continue;
            int count = forbidden_items.Count(i => i.name.Equals(item.Item.name));
            if(count > 0)
            {
                items.Add(item.Item);
            }
        }
        return items.ToArray();
    }

    public static NPCInterest CheckInterests(Npc npc, NPCAction action)
    {
        foreach (var interest in npc.Data.Interests)
        {
            int count = interest.Actions.Count(a => a.name.Equals(action.name));
            if (count > 0)
            {
                return interest;
            }
        }

        return null;
    }

    /// <summary>
    /// Records the matching interest as a new first-look entry and raises the quest condition with
    /// the interest rather than the item; returns whether a match was found.
    /// </summary>
    private bool CheckInterests(InventoryItemBase item)
    {
        var interest = CheckInterests(Npc, item);
        if (interest != null)
        {
            var interestItem = new DossierInterest(interest, item);
            interestItem.first_look = true;
            m_Interests.Add(interestItem);
            unread = true;
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(new object[] { Npc.Data, interest });
        }

        return interest != null;
    }

    private bool CheckInterests(NPCAction action)
    {
        var interest = CheckInterests(Npc, action);
        if(interest != null)
        {
            m_Interests.Add(new DossierInterest(interest, action));
            unread = true;
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<FindInfoCondition>(new object[] { Npc.Data, interest });
        }

        return interest != null;
    }

    /// <summary>
    /// The field order here must stay in step with the loading constructor; an absent action or
    /// item is written as the text "null", so an asset actually given that name would load as
    /// absent.
    /// </summary>
    public void OnSave(Queue<object> data)
    {
        data.Enqueue(Npc.Data.name);

        data.Enqueue(m_ForbiddenList.Count);
        foreach(DossierItem di in m_ForbiddenList)
        {
            data.Enqueue(di.Action == null ? "null" : di.Action.name);
            data.Enqueue(di.Item == null ? "null" : di.Item.name);
        }

        data.Enqueue(m_Interests.Count);
        foreach (DossierInterest di in m_Interests)
        {
            data.Enqueue(di.interest.name);
            data.Enqueue(di.action == null ? "null" : di.action.name);
            data.Enqueue(di.item == null ? "null" : di.item.name);
        }
    }
}

/// <summary>
/// Holds a photo, the item or the action it shows (the other stays null) and its date.
/// </summary>
public class NpcPhotoData
{
    public NpcPhotoData(Texture2D photo, InventoryItem item, DateTime date) { Photo = photo; Object = item; Date = date; }
    public NpcPhotoData(Texture2D photo, NPCAction action, DateTime date) { Photo = photo; Action = action; Date = date; }
    public Texture2D Photo { get; private set; }
    public NPCAction Action { get; private set; }
    public InventoryItem Object { get; private set; }
    public DateTime Date { get; private set; }
}
