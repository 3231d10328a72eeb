using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's inventory (a HUD toggle opens it), the searched prop's window, the shop (a HUD
    /// button; its furniture and device cells from GameSettings' ShopItems, and a scene list of
    /// furniture pieces that go into the flats' cells), the furniture cells (a HUD toggle shows
    /// them over the flats, each with a shop button) and the rent window that free flats open.
    /// </summary>
    public static partial class Scenes
    {
        static partial void BuildShop()
        {
            var hud = s_Gui.transform.Find("Hud");
            s_Gui.gameObject.AddComponent<ToggleGroup>();
            var item = Build.Template("Item", go =>
            {
                var view = go.AddComponent<InventoryItemView>();
                view.m_SelectButton = Build.Toggle(go.transform, "Select");
                view.m_Image = Build.Image(go.transform, "Icon");
                view.m_Count = Build.Label(go.transform, "Count");
                go.AddComponent<ItemName>();
            });

            var inventory = Build.Ui("Inventory", s_Gui.transform).AddComponent<InventoryWindow>();
            inventory.gameObject.AddComponent<ToggleGroup>();
            inventory.InventoryToggle = Build.Toggle(hud, "Inventory");
            Build.Label(inventory.InventoryToggle.transform, "Text", "$9200");
            inventory.m_Panel = Build.Ui("Panel", inventory.transform, new Vector2(1700, 300), new Vector2(400, 500));
            inventory.m_Panel.AddComponent<CloseableWindow>();
            inventory.m_List = List("List", inventory.m_Panel.transform, item);
            inventory.m_Description = Build.Label(inventory.m_Panel.transform, "Description");
            inventory.m_Panel.SetActive(false);

            // Time stands still under the props window: it covers the screen, so a click goes to no
            // world object beneath it; the inventory beside it stays on top.
            var props = Window<PropsInventoryWindow>("PropsInventoryWindow");
            props.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            props.transform.SetSiblingIndex(inventory.transform.GetSiblingIndex());
            props.m_Caption = Build.Label(props.transform, "Caption");
            props.m_List = List("List", props.transform, item);
            props.m_Description = Build.Label(props.transform, "Description");
            props.m_TakeButton = Build.Button(props.transform, "Take", null, "$9205");
            props.m_CloseButton = Build.Button(props.transform, "Close", null, "$9204");
            s_SceneGui.m_PropsInventoryWindow = props;

            var shop = Shop();
            Build.Button(hud, "Shop", shop.ShowAll, "$9201");
            var furniture = GameObject.Find("House").AddComponent<FurnitureController>();
            furniture.ShopWindow = shop;
            Build.Toggle(hud, "Furniture").onValueChanged.AddListener(furniture.SwitchCells);
            Build.Label(hud.Find("Furniture"), "Text", "$9202");
            var flat = GameObject.Find("apartment_01").GetComponent<Apartment>();
            Cell(flat, "Slot", -8, ShopItem.ItemSize.Middle);
            Cell(flat, "Corner", -6.8f, ShopItem.ItemSize.Middle);
            Cell(flat, "Stand", -4.6f, ShopItem.ItemSize.Small);

            var rent = Window<RentWindow>("RentWindow");
            rent.GetComponent<CloseableWindow>().OnEscape.AddListener(rent.Close);
            Build.Label(rent.transform, "Caption", "$9207");
            rent.m_NpcList = List("Ads", rent.transform, null);
            rent.ItemPrefabForOne = Ad("Ad");
            rent.ItemPrefabForTwo = Ad("Ads");
            Build.Button(rent.transform, "Close", rent.Close, "$9204");
        }

        /// <summary>Each flat rents through the window.</summary>
        static partial void WireShop()
        {
            var rent = Part<RentWindow>();
            foreach (var flat in Resources.FindObjectsOfTypeAll<Apartment>().Where(a => a.gameObject.scene.isLoaded))
                flat.m_RentWindow = rent;
        }

        /// <summary>A closed window (on the HUD unless another parent is given): Escape closes it, its item toggles in one group.</summary>
        static T Window<T>(string name, Transform parent = null) where T : Component
        {
            var window = Build.Ui(name, parent ?? s_Gui.transform, new Vector2(960, 540), new Vector2(800, 600)).AddComponent<T>();
            window.gameObject.AddComponent<Image>();
            window.gameObject.AddComponent<CloseableWindow>();
            window.gameObject.AddComponent<ToggleGroup>();
            window.gameObject.SetActive(false);
            return window;
        }

        static ListView List(string name, Transform parent, GameObject item)
        {
            var list = Build.Ui(name, parent).AddComponent<ListView>();
            list.m_ItemPrefab = item;
            return list;
        }

        /// <summary>
        /// The shop: furniture and devices in cells (price in money or state points, a toggle
        /// choosing the item for the description), and the pieces for the flats' furniture cells.
        /// </summary>
        static ShopWindow Shop()
        {
            var shop = Window<ShopWindow>("ShopWindow");
            shop.GetComponent<CloseableWindow>().OnEscape.AddListener(shop.Close);
            Build.Label(shop.transform, "Caption", "$9201");
            shop.m_FurnitureList = List("Furniture", shop.transform, null);
            shop.m_SpyDevicesList = List("Devices", shop.transform, null);
            shop.m_TechnicsList = List("Pieces", shop.transform, null);
            foreach (var name in new[] { "TV", "Wardrobe" })
            {
                var piece = Build.Asset<ShopItem>("House/" + name + "Item");
                Build.Label(Build.Button(shop.m_TechnicsList.transform, name, () => shop.CloseFCell(piece), piece.m_Name).transform, "Price", piece.m_Price.ToString());
            }
            shop.m_Preview = Build.Ui("Preview", shop.transform).AddComponent<RawImage>();
            shop.m_Description = Build.Label(shop.transform, "Description");
            Build.Button(shop.transform, "Close", shop.Close, "$9204");
            shop.m_CellPrefab = Build.Template("Cell", go =>
            {
                go.AddComponent<RectTransform>();
                go.layer = Build.UiLayer;
                var cell = go.AddComponent<ShopCell>();
                cell.m_Texture = Build.Ui("Texture", go.transform).AddComponent<RawImage>();
                cell.m_SelectButton = Build.Toggle(go.transform, "Select");
                cell.m_ToggleImage = Build.Image(cell.m_SelectButton.transform, "Icon");
                cell.m_SelectButtonDisabled = Build.Toggle(go.transform, "Unavailable");
                cell.m_ToggleDisableImage = Build.Image(cell.m_SelectButtonDisabled.transform, "Icon");
                cell.m_PriceMoneyContainer = Price(go.transform, "Money");
                cell.m_PriceStateContainer = Price(go.transform, "StatePoints");
                cell.m_BuyButton = Build.Button(go.transform, "Buy", null, "$9203");
                cell.m_DisableImage = Build.Image(go.transform, "Disabled");
                go.AddComponent<ItemName>();
            });
            return shop;
        }

        /// <summary>A price: the figure, then the currency's sign.</summary>
        static GameObject Price(Transform cell, string currency)
        {
            var price = Build.Ui(currency, cell);
            Build.Label(price.transform, "Text");
            Build.Image(price.transform, "Sign").sprite = Build.Asset<Sprite>("Icons/" + currency.ToLower());
            return price;
        }

        /// <summary>A place for a piece of furniture in a flat: the cell's box (shown in furniture mode) and its buttons.</summary>
        static void Cell(Apartment flat, string name, float x, ShopItem.ItemSize size)
        {
            var slot = Build.Obj(name, flat.m_Props.transform, new Vector3(x, flat.transform.position.y, 0));
            var cell = Build.Add<FurnitureCell>("Cell", slot.transform);
            cell.ItemSize = size;
            Build.Box(cell.gameObject, new Vector3(1.2f, 1.5f, 1)).center = new Vector3(0, 0.75f, -0.5f);
            cell.GetComponent<Collider>().enabled = false;
            var canvas = Build.Ui("Canvas", cell.transform).AddComponent<Canvas>();
            canvas.enabled = false;
            cell.ShopButton = Build.Button(canvas.transform, "Shop", null, "$9201");
            cell.RemoveButton = Build.Button(canvas.transform, "Remove");
            cell.ShopButton.gameObject.SetActive(false);
            cell.RemoveButton.gameObject.SetActive(false);
        }

        /// <summary>An offer in the rent window: the rent, the rent button and the tenants' photos, names and jobs.</summary>
        static GameObject Ad(string name)
        {
            var tenant = Build.Template("Tenant", go =>
            {
                go.AddComponent<RectTransform>();
                go.layer = Build.UiLayer;
                var view = go.AddComponent<NpcRentInfoView>();
                view.m_Photo = Build.Image(go.transform, "Photo");
                view.m_Name = Build.Label(go.transform, "Name");
                view.m_Job = Build.Label(go.transform, "Job");
            });
            return Build.Template(name, go =>
            {
                go.AddComponent<RectTransform>();
                go.layer = Build.UiLayer;
                var ad = go.AddComponent<RentWindowItem>();
                ad.m_RentCost = Build.Label(go.transform, "Cost");
                ad.m_Timer = Build.Label(go.transform, "Timer");
                ad.m_RentButton = Build.Button(go.transform, "Rent", ad.OnRentButton, "$9206");
                ad.m_NpcInfoList = List("Tenants", go.transform, tenant);
            });
        }

        /// <summary>Names a list's view after its item, so a path picks it: ShopWindow/Furniture/poster/Buy.</summary>
        class ItemName : MonoBehaviour
        {
            void Start()
            {
                var cell = GetComponent<ShopCell>();
                name = cell != null ? cell.m_Item.name : GetComponent<InventoryItemView>().item.name;
            }
        }
    }
}
