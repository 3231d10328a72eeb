using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's inventory: InventoryToggle opens a panel listing what the player holds, with the
/// chosen item's name and description. The list follows the inventory as items come and go. The
/// component's object stays active (the worktable hides it while it shows), only the panel
/// opens and closes. Parts: InventoryToggle (Toggle), m_Panel (GameObject holding a
/// CloseableWindow: Escape closes it), m_List (ListView whose item prefab has an
/// InventoryItemView), m_Description (Text); a ToggleGroup on this object for the item toggles.
/// </summary>
public class InventoryWindow : MonoBehaviour
{
    public static InventoryWindow instance { get; private set; }

    public Toggle     InventoryToggle;
    public GameObject m_Panel;
    public ListView   m_List;
    public Text       m_Description;

    /// <summary>
    /// The searched prop's window that opened the inventory beside it, if still open; it closes
    /// the inventory with it.
    /// </summary>
    [HideInInspector]
    public PropsInventoryWindow CurrentPropsWindow;

    private ObservableList<InventoryItemBase> m_Items = new ObservableList<InventoryItemBase>();
    private Inventory<InventoryItemBase> m_Inventory;
    private InventoryItemBase m_Selected;

    public InventoryItemView[] InventoryItems
    {
        get { return m_List.GetComponentsInChildren<InventoryItemView>(true); }
    }

    /// <summary>
    /// Makes list hold the items the inventory lists, adding and removing only the difference, so
    /// views of items that stay are kept.
    /// </summary>
    public static void Follow(ObservableList<InventoryItemBase> list, Inventory<InventoryItemBase> inventory)
    {
        List<InventoryItemBase> held = inventory.ToList();
        foreach (InventoryItemBase item in list.ToArray())
        {
            if (!held.Contains(item))
                list.Remove(item);
        }
        foreach (InventoryItemBase item in held)
        {
            if (!list.Contains(item))
                list.Add(item);
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        m_List.SetDataSource<InventoryItemView, InventoryItemBase>(m_Items, (view, item) => view.Init(item, GetComponent<ToggleGroup>(), OnSelected));
        InventoryToggle.onValueChanged.AddListener(OnToggle);
        m_Panel.GetComponent<CloseableWindow>().OnEscape.AddListener(Close);
        Select(null);
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void Show()
    {
        InventoryToggle.isOn = true;
    }

    public void Close()
    {
        InventoryToggle.isOn = false;
    }

    void OnToggle(bool on)
    {
        m_Panel.SetActive(on);
        if (on)
        {
            m_Panel.GetComponent<CloseableWindow>().AddToStack();
        }
        else
        {
            m_Panel.GetComponent<CloseableWindow>().RemoveFromStack();
        }
    }

    void Update()
    {
        UpdateItems();
    }

    /// <summary>
    /// The player's inventory exists from the player's Start; additions show at once (callers look
    /// for the new item's view right after adding), everything else on the next frame.
    /// </summary>
    void UpdateItems()
    {
        Player player = BehaviourSingleton<Player>.instance;
        if (player == null || player.inventory == null)
            return;

        if (m_Inventory != player.inventory)
        {
            if (m_Inventory != null)
                m_Inventory.ItemAddedEvent -= OnItemAdded;
            m_Inventory = player.inventory;
            m_Inventory.ItemAddedEvent += OnItemAdded;
        }

        Follow(m_Items, m_Inventory);
        if (m_Selected != null && !m_Items.Contains(m_Selected))
            Select(null);
    }

    void OnItemAdded(InventoryItemBase item)
    {
        UpdateItems();
    }

    void OnSelected(InventoryItemBase item, bool on)
    {
        if (on)
            Select(item);
        else if (item == m_Selected)
            Select(null);
    }

    void Select(InventoryItemBase item)
    {
        m_Selected = item;
        m_Description.text = item != null ? LC.T(item.Name) + "\n\n" + LC.T(item.Description) : string.Empty;
    }
}
