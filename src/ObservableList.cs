/*
 * Wraps a List<T> and, after each successful change, reports the operation and the affected items
 * to two events: one with the items as objects, one typed. Insert reports Added just as Add does.
 * A Remove that finds nothing raises no event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list that raises ChangedEvent (items as objects) and ChangedEventT (typed items) after each
/// change, with the items added or removed.
/// </summary>
public class ObservableList<T> : IObservableCollection<T>
{
    List<T> m_Items = new List<T>();

    public event ObservableCollectionChanged ChangedEvent;

    public event ObservableCollectionChanged<T> ChangedEventT;

    public int Count
    {
        get { return m_Items.Count; }
    }

    public void Add(T item)
    {
        m_Items.Add(item);
        OnChanged(ObservableCollectionEvent.Added, item);
    }

    public void AddRange(IEnumerable<T> items)
    {
        // Copied to an array first, so the sequence is enumerated once and the same items are
        // stored and reported. An empty sequence still raises Added, with no items.
        T[] added = items.ToArray();
        m_Items.AddRange(added);
        OnChanged(ObservableCollectionEvent.Added, added);
    }

    public void Insert(int index, T item)
    {
        m_Items.Insert(index, item);
        OnChanged(ObservableCollectionEvent.Added, item);
    }

    public bool Remove(T item)
    {
        if (!m_Items.Remove(item))
        {
            return false;
        }
        OnChanged(ObservableCollectionEvent.Removed, item);
        return true;
    }

    public bool Contains(T item)
    {
        return m_Items.Contains(item);
    }

    public int IndexOf(object item)
    {
        // An item of another type gives -1. So does null, even if the list holds null, because
        // null is not T.
        return item is T ? m_Items.IndexOf((T)item) : -1;
    }

    public IEnumerator<T> GetEnumerator()
    {
        return m_Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    void OnChanged(ObservableCollectionEvent operation, params T[] items)
    {
        if (ChangedEvent != null)
        {
            // ChangedEvent gets a fresh object array, while ChangedEventT gets the very array
            // passed in.
            ChangedEvent(operation, items.Cast<object>().ToArray());
        }
        if (ChangedEventT != null)
        {
            ChangedEventT(operation, items);
        }
    }
}
