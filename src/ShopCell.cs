/*
 * Shows one inventory item in a shop list and buys it for money or state points. ShopWindow first
 * sets m_Item and then calls UpdateState, which stores the window and sets the price, icon,
 * disabled overlay and the visible select toggle. The buy button's interactable flag follows the
 * player's balance: it is refreshed on every money or state-point change event, and after every
 * purchase, because Install and BuyForStatePoints call UpdateState again. Selecting a toggle sends
 * the item's preview and localized text to the window's description panel, and deselecting it
 * hides that panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCell : MonoBehaviour
{
    public Button m_BuyButton;
    public Toggle m_SelectButton;
    public Toggle m_SelectButtonDisabled;
    public Text m_CountText;
    public Image m_CountImage;
    public GameObject m_PriceMoneyContainer;
    public GameObject m_PriceStateContainer;
    public RawImage m_Texture;
    public Image m_DisableImage;
    public Image m_ToggleImage;
    public Image m_ToggleDisableImage;

    [HideInInspector]
    public InventoryItemBase m_Item;

    public float Disbaled = 0.5f;

    private ShopWindow m_ShopWindow;

    void Awake()
    {
        // Subscribing in Awake keeps the buy button's enabled state in step with the balance even
        // when the change comes from somewhere other than this cell.
        BehaviourSingleton<Funds>.instance.ChangeMoneyEvent += val => { UpdateBuyButtonState(); };
        BehaviourSingleton<Funds>.instance.ChangeStatePointsEvent += val => { UpdateBuyButtonState(); };
    }

    void Start()
    {
        m_BuyButton.onClick.AddListener(OnBuyButtonClick);
        // Both toggles share one handler, so an item shown as unavailable can still show its
        // description.
        m_SelectButton.onValueChanged.AddListener(OnSelectButtonClick);
        m_SelectButtonDisabled.onValueChanged.AddListener(OnSelectButtonClick);
        // Start runs after ShopWindow.FillList has set the window's group, so this SceneGui
        // ToggleGroup is the group that stays in effect.
        m_SelectButton.group = BehaviourSingleton<SceneGui>.instance.GetComponent<ToggleGroup>();
        m_SelectButtonDisabled.group = BehaviourSingleton<SceneGui>.instance.GetComponent<ToggleGroup>();
    }

    public void UpdateState(ShopWindow shopWindow)
    {
        m_ShopWindow = shopWindow;

        // Only one price container stays visible, the one for the item's currency.
        if (m_Item.Currency == InventoryItemBase.CurrencyInShop.Money)
        {
            m_PriceStateContainer.SetActive(false);
            m_PriceMoneyContainer.GetComponentInChildren<Text>().text = m_Item.Price.ToString();
        }
        else
        {
            m_PriceMoneyContainer.SetActive(false);
            m_PriceStateContainer.GetComponentInChildren<Text>().text = m_Item.StatePointsPrice.ToString();
        }

        m_Texture.texture = m_Item.icon.texture;

        // isSet means the item can be selected normally. Spy devices and other non-furniture items
        // always qualify, and furniture qualifies only if at least one NPC has Settler set. For
        // example, with three NPCs and none of them settlers, isSet stays false, so the overlay
        // and the disabled toggle are shown.
        bool isSet = false;

        if (m_Item is InventoryItemSpyDevice)
        {
            isSet = true;
        }
        else if (m_Item is InventoryItemFurniture)
        {
            var allNpc = Npc.GetAllNpcs();

            foreach(var npc in allNpc)
            {
                if (npc.Settler == true)
                {
                    isSet = true;
                }
            }
        }
        else
        {
            isSet = true;
        }

        m_DisableImage.gameObject.SetActive(!isSet);

        UpdateBuyButtonState();

        if (m_ToggleImage != null)
        {
            m_ToggleImage.sprite = m_Item.icon;
        }

        if (m_ToggleDisableImage != null)
        {
            m_ToggleDisableImage.sprite = m_Item.icon;
        }

        // Exactly one of the two toggles is active, and it is always the opposite of the overlay's
        // state.
        m_SelectButton.gameObject.SetActive(isSet);
        m_SelectButtonDisabled.gameObject.SetActive(!isSet);
    }

    /// <summary>
    /// An equal balance is enough: with a price of 100 and 100 money, the button is interactable.
    /// </summary>
    private void UpdateBuyButtonState()
    {
        if (m_Item.Currency == InventoryItemBase.CurrencyInShop.Money)
        {
            m_BuyButton.interactable = m_Item.Price <= BehaviourSingleton<Funds>.instance.money;
        }
        else
        {
            m_BuyButton.interactable = m_Item.StatePointsPrice <= BehaviourSingleton<Funds>.instance.statePoints;
        }
    }

    private void OnInstallButtonClick()
    {
        Install();
    }

    /// <summary>
    /// Установка элемента в инвентарь.
    /// </summary>
    private void OnBuyButtonClick()
    {
        // Money purchases go through Install and every other currency goes through
        // BuyForStatePoints.
        if (m_Item.Currency == InventoryItemBase.CurrencyInShop.Money)
        {
            Install();
        }
        else
        {
            BuyForStatePoints();
        }
    }

    /// <summary>
    /// Обработка выбора.
    /// </summary>
    private void OnSelectButtonClick(bool _value)
    {
        Sprite preview = null;
        string description = string.Empty;

        // When the toggle turns off, preview stays null and description stays empty, and
        // ShowDescription treats both as "hide".
        if (_value)
        {
            // InventoryItemSpyDevice arrays are stored as InventoryItem[] in ShopItems, so the spy
            // check has to come before the general InventoryItem branch. Otherwise spy devices
            // would show their icon instead of Preview.
            if (m_Item is InventoryItemSpyDevice)
            {
                var spyDevice = m_Item as InventoryItemSpyDevice;
                preview = spyDevice.Preview;
                description = LC.T(spyDevice.Name) + "\n\n" + LC.T(spyDevice.Description);
            }
            else if (m_Item is InventoryItemFurniture)
            {
                var furniture = m_Item as InventoryItemFurniture;
                preview = furniture.Preview;
                description = LC.T(furniture.Name) + "\n\n" + LC.T(furniture.Description);
            }
            else if (m_Item is InventoryItem)
            {
                var inventoryItem = m_Item as InventoryItem;
                preview = inventoryItem.icon;
                description = LC.T(inventoryItem.Name) + "\n\n" + LC.T(inventoryItem.Description);
            }

        }

        m_ShopWindow.ShowDescription(preview, description);
    }

    /// <summary>
    /// Установить предмет.
    /// </summary>
    private void Install()
    {
        // Funds are checked again here, then the item is added to the inventory and its price is
        // charged. If the check fails, nothing is bought and the cell is only refreshed.
        if (BehaviourSingleton<Funds>.instance.money >= m_Item.Price)
        {
            BehaviourSingleton<Player>.instance.inventory.Add(m_Item, 1);
            BehaviourSingleton<Funds>.instance.BuyFurniture(m_Item.Price, LC.T(m_Item.Name), InventoryItemBase.CurrencyInShop.Money);
        }

        // Refreshing redraws the buy button and the availability state against the new balance.
        UpdateState(m_ShopWindow);
    }

    private void BuyForStatePoints()
    {
        if (BehaviourSingleton<Funds>.instance.statePoints >= m_Item.StatePointsPrice)
        {
            BehaviourSingleton<Player>.instance.inventory.Add(m_Item, 1);
            // The item's own currency is passed here, since it is not Money on this path.
            BehaviourSingleton<Funds>.instance.BuyFurniture(m_Item.StatePointsPrice, LC.T(m_Item.Name), m_Item.Currency);
        }

        UpdateState(m_ShopWindow);
    }

    void OnDisable()
    {
        // Clearing both toggles on disable means the window reopens with no item selected.
        m_SelectButton.isOn = false;
        m_SelectButtonDisabled.isOn = false;
    }    
}
