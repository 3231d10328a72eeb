/*
 * Tracks one poster item on a wall slot. AddPoster instantiates the item's prefab under Content
 * and remembers the item; TakePoster destroys Content's first child and returns the item. The
 * controller registers with the save system on Awake and saves the poster's name, or the literal
 * "null" when the slot is empty.
 */
using UnityEngine;
using System.Linq;

public class PosterController : MonoBehaviour, SaveLoadHandler
{
    public GameObject Content;

    private InventoryItemFurniture m_Poster;

    void SaveLoadHandler.OnSave(System.Collections.Generic.Queue<object> data)
    { 
        if (IsEmpty())
        { data.Enqueue("null"); }
        else
        { data.Enqueue(m_Poster.name); }
    }

    void SaveLoadHandler.OnLoad(System.Collections.Generic.Queue<object> data)
    {
        // Any current poster is removed first. A saved name is then resolved by searching every
        // loaded InventoryItemFurniture asset by name.
        if (!IsEmpty())
        { TakePoster(); }

        string posterName = (string)data.Dequeue();
        if (posterName != "null")
        {
            AddPoster(Resources.FindObjectsOfTypeAll<InventoryItemFurniture>()
                      .FirstOrDefault(i => i.name.Equals(posterName)));
        }
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    public Sprite Icon { get { return m_Poster.icon; } }

    void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public bool IsEmpty()
    {
        return m_Poster == null;
    }

    public void AddPoster(InventoryItemFurniture _poster)
    {
       GameObject go = GameObject.Instantiate(_poster.Prefab);
       go.transform.SetParent(Content.transform);
       go.transform.localPosition = Vector3.zero;
       m_Poster = _poster;
    }

    public InventoryItemFurniture TakePoster()
    {   
        Destroy(Content.transform.GetChild(0).gameObject);
        var item = m_Poster;
        m_Poster = null;
        return item;
    }
}
