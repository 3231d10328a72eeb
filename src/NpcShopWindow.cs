using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tenant's wares (Npc.SaleItems): the player chooses one and buys it for its price in money or
/// state points; it goes into the player's inventory. Time stands still while it is open. Parts:
/// m_Caption (Text, the seller's name), m_List (ListView whose item prefab has an
/// InventoryItemView), m_Description (Text: name, description and price), m_BuyButton and
/// m_CloseButton (Buttons); a CloseableWindow (Escape closes) and a ToggleGroup for the item
/// toggles on this object.
/// </summary>
public class NpcShopWindow : MonoBehaviour
{
    public Text     m_Caption;
    public ListView m_List;
    public Text     m_Description;
    public Button   m_BuyButton;
    public Button   m_CloseButton;

    private ObservableList<InventoryItemBase> m_Items = new ObservableList<InventoryItemBase>();
    private Npc m_Npc;
    private InventoryItemBase m_Selected;

    void Start()
    {
        m_BuyButton.onClick.AddListener(Buy);
        m_CloseButton.onClick.AddListener(Close);
        GetComponent<CloseableWindow>().OnEscape.AddListener(Close);
    }

    public void Show(Npc npc)
    {
        if (m_Npc == null)
        {
            gameObject.SetActive(true);
            GetComponent<CloseableWindow>().AddToStack();
            if (TimeManager.instance != null)
                TimeManager.instance.Pause(true);
        }

        m_Npc = npc;
        m_Caption.text = npc.GetName();
        m_Items = new ObservableList<InventoryItemBase>();
        m_List.SetDataSource<InventoryItemView, InventoryItemBase>(m_Items, (view, item) => view.Init(item, GetComponent<ToggleGroup>(), OnSelected));
        Select(null);
        Update();
    }

    public void Close()
    {
        if (m_Npc == null)
            return;

        m_Npc = null;
        m_List.Clear();
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
        if (TimeManager.instance != null)
            TimeManager.instance.Pause(false);
    }

    static int Price(InventoryItemBase item)
    {
        return item.Currency == InventoryItemBase.CurrencyInShop.Money ? item.Price : item.StatePointsPrice;
    }

    /// <summary>
    /// Money paid to a tenant counts among the day's purchases from tenants.
    /// </summary>
    void Buy()
    {
        Funds funds = BehaviourSingleton<Funds>.instance;
        if (m_Selected == null || !funds.CanBuy(Price(m_Selected), m_Selected.Currency))
            return;

        if (m_Selected.Currency == InventoryItemBase.CurrencyInShop.Money)
            funds.AddNpcSaleMoney(-Price(m_Selected));
        else
            funds.AddStatePoints(-Price(m_Selected));

        BehaviourSingleton<Player>.instance.inventory.Add(m_Selected);
        m_Npc.OnSaleItem(m_Selected);
        Update();
    }

    void Update()
    {
        if (m_Npc == null)
            return;

        InventoryWindow.Follow(m_Items, m_Npc.SaleItems);
        if (m_Selected != null && !m_Items.Contains(m_Selected))
            Select(null);
        m_BuyButton.interactable = m_Selected != null && BehaviourSingleton<Funds>.instance.CanBuy(Price(m_Selected), m_Selected.Currency);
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
        if (item == null)
        {
            m_Description.text = string.Empty;
            return;
        }

        string price = item.Currency == InventoryItemBase.CurrencyInShop.Money ? "$9610" : "$9611";
        m_Description.text = LC.T(item.Name) + "\n\n" + LC.T(item.Description) + "\n\n" + string.Format(LC.T(price), Price(item));
    }
}
