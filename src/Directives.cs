/*
 * Collects the directives found among this object's children, relays their activation and
 * cancellation as its own events, and answers whether an item or NPC action is forbidden by any
 * directive whose active flag is set. Start wires handlers onto each child and seeds the published
 * list, so queries and events depend on Start having run. Save and load write the running number,
 * then hand the same queue to each child in turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using System;

public class Directives : BehaviourSingleton<Directives>, SaveLoadHandler
{
    public int StartNumber = 1;

    public event Action<Directive> DirectivePublishedEvent;
    public event Action<Directive> DirectiveCanceledEvent;

    /// <summary>
    /// Writes the counter first, then lets each child directive append its own fields; OnLoad reads
    /// in exactly this order, so the child order from GetComponentsInChildren must be the same when
    /// saving and loading.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(m_LastNumber);
        foreach (var d in m_Directives)
            d.OnSave(data);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        m_LastNumber = (int)data.Dequeue();
        foreach (var d in m_Directives)
            d.OnLoad(data);

    }

    /// <summary>
    /// Appending the type name keeps this ID apart from other handlers registered for the same game
    /// object.
    /// </summary>
    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject) + GetType().ToString();
    }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    int m_LastNumber;
    Directive[] m_Directives;
    ObservableList<Directive> m_PublishedDirectives;

    void Start()
    {
        m_LastNumber = StartNumber;
        m_Directives = GetComponentsInChildren<Directive>();
        foreach (var d in m_Directives)
        {
            d.ActivatedEvent += (dir) =>
            {
                // Inserting at index 0 keeps the newest published directive first, the same order
                // the start_day sort gives.
                m_PublishedDirectives.Insert(0, dir);
                if (DirectivePublishedEvent != null)
                {
                    DirectivePublishedEvent(dir);
                }
            };

            d.CanceledEvent += (dir) =>
            {
                if (DirectiveCanceledEvent != null)
                {
                    DirectiveCanceledEvent(dir);
                }
            };

            // Names are matched against stateName; an unknown name is logged and skipped, so the
            // rest of the list is still canceled.
            d.CancelDirectivesEvent += (string[] dirs) =>
            {
                foreach (string s in dirs)
                {
                    Directive dd = m_Directives.FirstOrDefault(dir => dir.stateName == s);
                    if (dd == null)
                    {
                        Debug.LogError("Wrong id for canceled directive " + s);
                        continue;
                    }
                    dd.Cancel();
                }
            };
        }

        Directive[] activeDirectives = m_Directives.Where(directive => directive.canceled).ToArray();
        // The comparer subtracts in reverse, so the order is by start_day descending: days 3 and 7
        // sort as 7, 3.
        Array.Sort(activeDirectives, (d1, d2) => d2.start_day - d1.start_day);
        m_PublishedDirectives = new ObservableList<Directive>();
        m_PublishedDirectives.AddRange(activeDirectives);
    }

    public Directive[] directives { get { return m_Directives; } }
    public Directive[] activeDirectives
    {
        get
        {
            // A fresh filtered and sorted array is built on every read, so each forbidden-check
            // below pays for one filter and one sort.
            Directive[] active_directives = m_Directives.Where(d => d.active).ToArray();
            System.Array.Sort(active_directives, (d1, d2) => d2.start_day - d1.start_day);
            return active_directives;
        }
    }

    public bool IsItemForbidden(InventoryItemBase item, Directive.Importance importance = Directive.Importance.Any)
    {
        foreach (Directive d in activeDirectives)
        {
            // Items match by name, not by reference; Importance.Any in the query accepts an entry
            // of any importance, otherwise the entry's importance must equal it.
            if (d.ForbiddenObjects.FirstOrDefault(o => o.Object.name.Equals(item.name) && (importance == Directive.Importance.Any || o.Importance == importance)) != null)
                return true;
        }

        return false;
    }

    public int GetForbiddenItemImportance(InventoryItemBase item)
    {
        foreach (Directive d in activeDirectives)
        {
            // Directives are searched newest start_day first, so when two forbid the same item the
            // newer one's importance is returned; -1 means no active directive names it.
            var result = d.ForbiddenObjects.FirstOrDefault(o => o.Object.name.Equals(item.name));
            if (result != null)
                return (int)result.Importance;
        }

        return -1;
    }

    public bool IsActionForbidden(NPCAction action, Directive.Importance importance = Directive.Importance.Any)
    {
        foreach (Directive d in activeDirectives)
        {
            if (d.ForbiddenActions.FirstOrDefault(a => a.Action.name.Equals(action.name) && (importance == Directive.Importance.Any || a.Importance == importance)) != null)
                return true;
        }

        return false;
    }

    public int GetForbiddenActionImportance(NPCAction action)
    {
        foreach (Directive d in activeDirectives)
        {
            var result = d.ForbiddenActions.FirstOrDefault(a => a.Action.name.Equals(action.name));
            if (result != null)
                return (int)result.Importance;
        }

        return -1;
    }

    public IObservableCollection<Directive> publishedDirectives
    {
        get { return m_PublishedDirectives; }
    }

    public int GenerateNextNumber()
    {
        // Post-increment returns the current value and then advances it: with StartNumber 1 the
        // first call gives 1, the next 2.
        return m_LastNumber++;
    }

    public InventoryItemBase[] GetForbiddenItems(Directive.Importance importance)
    {
        // The set keeps one copy of an item that several active directives forbid.
        HashSet<InventoryItemBase> set = new HashSet<InventoryItemBase>();
        foreach(Directive d in activeDirectives)
        {
            if(d.ForbiddenObjects != null)
            {
                foreach(Directive.ForbiddenObject fo in d.ForbiddenObjects)
                {
                    if((fo.Importance.Equals(importance) || importance == Directive.Importance.Any))
                    {
                        if(!set.Contains(fo.Object))
                            set.Add(fo.Object);
                    }
                }
            }
        }

        return set.ToArray();
    }
};
