/*
 * Shows a list as child objects of this transform, one instantiated prefab per data item. A typed
 * callback initialises each view, and a hidden metadata component records the item so GetItem can
 * find the view later through Equals. SetDataSource binds to an observable collection and keeps
 * the children in step with it through ChangedEvent. Fill and Append build views once, with no
 * binding. Clear drops the binding and destroys every child, and SetDataSource calls it first, so
 * rebinding never leaves an old subscription behind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ListView : MonoBehaviour
{
    public GameObject m_ItemPrefab;

    /// <summary>
    /// Collection currently bound, or null when unbound.
    /// </summary>
    IObservableCollection m_DataSource;
    Type m_ItemType;
    /// <summary>
    /// Callback with its types erased, so change events can call it with plain objects. The casts
    /// inside throw InvalidCastException when the view or item type does not match.
    /// </summary>
    Action<object, object> m_InitMethod;
    bool m_IsGrouped;

    /// <summary>
    /// Counts every child transform, including any that this list did not create.
    /// </summary>
    public int Length
    {
        get { return transform.childCount; }
    }

    /// <summary>
    /// Stores the prefab as the default first, so later binding events and prefab-less overloads
    /// use it.
    /// </summary>
    public void SetDataSource<ItemViewT, ItemT>(IObservableCollection list, GameObject itemPrefab, Action<ItemViewT, ItemT> initMethod)
    {
        m_ItemPrefab = itemPrefab;
        SetDataSource(list, initMethod);
    }

    /// <summary>
    /// Needs m_ItemPrefab set and a prefab holding an ItemViewT component. With grouped set,
    /// removal events leave views in place.
    /// </summary>
    public void SetDataSource<ItemViewT, ItemT>(IObservableCollection list, Action<ItemViewT, ItemT> initMethod, bool grouped = false)
    {
        Clear();

        m_DataSource = list;
        m_ItemType = typeof(ItemViewT);
        m_InitMethod = (view, item) => initMethod((ItemViewT)view, (ItemT)item);
        m_IsGrouped = grouped;

        // Builds views for the items already present before subscribing, in the order the
        // collection enumerates them.
        foreach (var item in list)
            CreateItem(item);

        // Subscribes last, so the initial fill is not doubled by events. ClearDataSource removes
        // this handler.
        m_DataSource.ChangedEvent += OnDataSourceChanged;
    }

    public void Fill<ItemViewT, ItemT>(System.Collections.IEnumerable list, GameObject itemPrefab, Action<ItemViewT, ItemT> initMethod)
    {
        Clear();
        Append(list, itemPrefab, initMethod);
    }

    public void Append<ItemViewT, ItemT>(System.Collections.IEnumerable list, Action<ItemViewT, ItemT> initMethod)
    {
        Append(list, m_ItemPrefab, initMethod);
    }

    public void Append<ItemViewT, ItemT>(System.Collections.IEnumerable list, GameObject itemPrefab, Action<ItemViewT, ItemT> initMethod)
    {
        // Wraps the typed callback once for the whole batch. New views go after the existing
        // children, and any data-source binding stays as it is.
        var init = new Action<object, object>((view, item) => initMethod((ItemViewT)view, (ItemT)item));

        foreach (var item in list)
        {
            var itemView = CreateItem(itemPrefab);
            // GetComponent returns null when the prefab lacks ItemViewT, and the callback then
            // receives null.
            var itemViewComponent = itemView.GetComponent(typeof(ItemViewT));
            init(itemViewComponent, item);
            // Tags the view with its item, so GetItem and RemoveItem can locate it later.
            var metadata = itemView.AddComponent<ListViewItemMetadata>();
            metadata.metadata = item;
        }
    }

    public void Fill<ItemViewT, ItemT>(System.Collections.IEnumerable list, Action<ItemViewT, ItemT> initMethod)
    {
        Clear();
        Fill(list, m_ItemPrefab, initMethod);
    }

    public void ClearDataSource()
    {
        if (m_DataSource != null)
        {
            // Unsubscribes so later collection changes stop reaching this list. m_InitMethod and
            // m_IsGrouped keep their values.
            m_DataSource.ChangedEvent -= OnDataSourceChanged;
            m_DataSource = null;
            m_ItemType = null;
        }
    }

    public void InsertItem(GameObject o)
    {
        // With worldPositionStays false, the prefab's local layout values are kept rather than
        // converted from world space. Scale is then forced back to one.
        o.transform.SetParent(transform, false);
        o.transform.localScale = new Vector3(1, 1, 1);
    }

    public GameObject CreateItem(GameObject prefab)
    {
        var obj = Instantiate(prefab);
        // Only this overload activates the instance. The others keep whatever active state the
        // prefab had.
        obj.SetActive(true);
        InsertItem(obj);

        return obj;
    }

    public GameObject CreateItem()
    {
        var obj = Instantiate(m_ItemPrefab);
        InsertItem(obj);

        return obj;
    }

    public T CreateItem<T>()
    {
        var obj = Instantiate(m_ItemPrefab);
        InsertItem(obj);

        return obj.GetComponent<T>();
    }

    public T CreateItem<T>(GameObject prefab)
    {
        var obj = Instantiate(prefab);
        InsertItem(obj);

        return obj.GetComponent<T>();
    }

    public void Clear()
    {
        ClearDataSource();
        RemoveAllItems();
    }

    void OnDataSourceChanged(ObservableCollectionEvent operation, params object[] objects)
    {
        switch (operation)
        {
            case ObservableCollectionEvent.Added:

                // Creates all views first, each appended at the end, then moves each one to its
                // item's index. For example, an item inserted at index 2 of five gets a view as
                // the sixth child, which then moves to sibling 2. This relies on children matching
                // collection items one to one.
                foreach (var item in objects)
                    CreateItem(item); // create all objects

                foreach (var item in objects)
                {                        
                    int index = m_DataSource.IndexOf(item);
                    // GetItem returns the first child whose item is equal, so equal duplicates
                    // resolve to the same view.
                    Transform itemTransform = GetItem(item);
                    if (itemTransform != null) {                            
                        itemTransform.SetSiblingIndex(index);
                    }
                }              

                break;

            case ObservableCollectionEvent.Removed:

                // Grouped lists ignore removals, so their views stay.
                if (m_IsGrouped)
                    break;

                foreach (var item in objects)
                    RemoveItem(item);

                break;

            case ObservableCollectionEvent.Cleared:
                // Removes every view but keeps the subscription, so later additions still appear.
                RemoveAllItems();
                break;
        }
    }

    void CreateItem(object item)
    {
        var obj = CreateItem(m_ItemPrefab);

        // init view components
        var itemView = obj.GetComponent(m_ItemType);
        // Uses the view type and callback stored by SetDataSource, so this needs a prior
        // SetDataSource call.
        m_InitMethod(itemView, item);
        var metadata = obj.AddComponent<ListViewItemMetadata>();
        metadata.metadata = item;
    }

    class ListViewItemMetadata : MonoBehaviour
    {
        public object metadata;
    }

    public void RemoveItem(object item)
    {
        Transform t = GetItem(item);
        if (t != null)
        {
            // Destroy takes effect only at the end of the frame. Unparenting first removes the
            // view from childCount and from GetItem straight away.
            t.parent = null;
            Destroy(t.gameObject);
        }
        // Recomputes a GridLayoutGroup immediately, so the remaining cells close the gap this
        // frame.
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        if (grid != null)
        {
            grid.CalculateLayoutInputHorizontal();
            grid.CalculateLayoutInputVertical();
            grid.SetLayoutHorizontal();
            grid.SetLayoutVertical();
        }
    }

    public Transform GetItem(object item)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            ListViewItemMetadata metadata = child.GetComponent<ListViewItemMetadata>();

            // Matches with the item's own Equals, so value-equal items match. A null item throws
            // NullReferenceException here.
            if (metadata != null && item.Equals(metadata.metadata))
            {
                return child;
            }
        }
        return null;
    }

    void RemoveAllItems()
    {
        // Copies the children into a list first, because unparenting them while enumerating the
        // transform would change the sequence being walked.
        var objectsToRemove = new System.Collections.Generic.List<GameObject>();

        foreach (Transform child in transform)
            objectsToRemove.Add(child.gameObject);

        // Unparented first, as in RemoveItem, so new views and GetItem no longer meet them.
        objectsToRemove.ForEach(child => { child.transform.parent = null; Destroy(child); });
    }
}
