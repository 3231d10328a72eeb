using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a searched prop holds: the player chooses an item and takes it (taking from a tenant may
/// count as theft). The player's inventory opens beside it. Time stands still while it is open.
/// Parts: m_Caption (Text, the prop's name), m_List (ListView whose item prefab has an
/// InventoryItemView), m_Description (Text), m_TakeButton and m_CloseButton (Buttons); a
/// CloseableWindow (Escape closes) and a ToggleGroup for the item toggles on this object.
/// </summary>
public class PropsInventoryWindow : MonoBehaviour
{
    public Text     m_Caption;
    public ListView m_List;
    public Text     m_Description;
    public Button   m_TakeButton;
    public Button   m_CloseButton;

    private ObservableList<InventoryItemBase> m_Items = new ObservableList<InventoryItemBase>();
    private SearchableProps m_Props;
    private InventoryItemBase m_Selected;

    void Start()
    {
        m_TakeButton.onClick.AddListener(Take);
        m_CloseButton.onClick.AddListener(Close);
        GetComponent<CloseableWindow>().OnEscape.AddListener(Close);
    }

    public void Show(SearchableProps props)
    {
        // Searching another prop while open only switches the contents.
        if (m_Props == null)
        {
            gameObject.SetActive(true);
            GetComponent<CloseableWindow>().AddToStack();
            if (TimeManager.instance != null)
                TimeManager.instance.Pause(true);
        }

        m_Props = props;
        m_Caption.text = LC.T(props.GetName());
        m_Items = new ObservableList<InventoryItemBase>();
        m_List.SetDataSource<InventoryItemView, InventoryItemBase>(m_Items, (view, item) => view.Init(item, GetComponent<ToggleGroup>(), OnSelected));
        Select(null);
        UpdateItems();

        // The inventory opens beside it, and closes with it unless the player had it open.
        if (!InventoryWindow.instance.InventoryToggle.isOn)
        {
            InventoryWindow.instance.CurrentPropsWindow = this;
            InventoryWindow.instance.Show();
        }
    }

    public void Close()
    {
        if (m_Props == null)
            return;

        m_Props = null;
        m_List.Clear();
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
        if (TimeManager.instance != null)
            TimeManager.instance.Pause(false);

        if (InventoryWindow.instance.CurrentPropsWindow == this)
        {
            InventoryWindow.instance.CurrentPropsWindow = null;
            InventoryWindow.instance.Close();
        }
    }

    /// <summary>
    /// Player.TakeItem takes one from the prop's count; a first theft only warns, and being caught
    /// closes this window.
    /// </summary>
    void Take()
    {
        if (m_Selected != null)
        {
            BehaviourSingleton<Player>.instance.TakeItem(m_Selected);
            UpdateItems();
        }
    }

    void Update()
    {
        UpdateItems();
    }

    void UpdateItems()
    {
        if (m_Props == null)
            return;

        InventoryWindow.Follow(m_Items, m_Props.Inventory);
        if (m_Selected != null && !m_Items.Contains(m_Selected))
            Select(null);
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
        m_TakeButton.interactable = item != null;
    }
}
