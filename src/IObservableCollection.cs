using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Called after a change with the items it concerns: those added or removed.
/// </summary>
public delegate void ObservableCollectionChanged(ObservableCollectionEvent operation, params object[] objects);

public delegate void ObservableCollectionChanged<T>(ObservableCollectionEvent operation, params T[] items);

/// <summary>
/// A collection that reports its changes, so views (ListView) can follow it.
/// </summary>
public interface IObservableCollection : IEnumerable
{
    event ObservableCollectionChanged ChangedEvent;

    int Count { get; }

    /// <summary>
    /// The item's position, or -1.
    /// </summary>
    int IndexOf(object item);
}

public interface IObservableCollection<T> : IObservableCollection, IEnumerable<T>
{
    event ObservableCollectionChanged<T> ChangedEventT;
}
