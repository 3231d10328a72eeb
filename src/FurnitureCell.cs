/*
 * A placement slot for furniture that reacts to pointer events while FurnitureController holds a
 * cursor preview. Entering the cell moves the preview onto the slot, and pressing installs it
 * there. Enable switches the slot's own colliders, renderers and canvases opposite to those of its
 * installed item. The installed object is parented beside the cell under the same parent, and
 * ShopItem records which shop entry it came from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FurnitureCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler {
	public ShopItem.ItemSize ItemSize;
	public Button ShopButton;
	public Button RemoveButton;

	Collider[] m_Collider;
	Renderer[] m_Renderer;
	Canvas[] m_Canvas;

	bool m_PointerDown;

	public ShopItem ShopItem { get; private set; }
	public Transform Item { get; private set; }
    public Apartment apartment{ get; private set; }

	/// <summary>
	/// The cursor preview itself becomes the installed object through the Transform overload, so no
	/// new instance is made; ItemInstalled then clears the controller's preview.
	/// </summary>
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        var cursorItem = FurnitureController.instance.GetCursorItem();
        var shopItem = FurnitureController.instance.GetShopItem();

        if (cursorItem && shopItem) {
            this.ShopItem = shopItem;
            InstallGodMode(cursorItem);

            FurnitureController.instance.ItemInstalled();
        }
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
        var cursorItem = FurnitureController.instance.GetCursorItem();

        if (cursorItem) {
            // Moves any installed item to the world origin so the preview alone occupies the slot;
            // OnPointerExit puts it back with a zero local position.
            cursorItem.position = transform.parent.position;
            if (Item) {
                Item.transform.position = Vector3.zero;
            }
        }
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
        var cursorItem = FurnitureController.instance.GetCursorItem();
        if (cursorItem) {
            cursorItem.transform.position = Vector3.zero;
        }
        if (Item) {
            Item.transform.localPosition = Vector3.zero;
        }
    }

    // Use this for initialization
    void Start () {
		// Cached including inactive children, so Enable also reaches parts that start disabled;
		// Enable needs Start to have run.
		m_Collider = GetComponentsInChildren<Collider>(true);
		m_Renderer = GetComponentsInChildren<Renderer>(true);
		m_Canvas = GetComponentsInChildren<Canvas>(true);
		apartment = GetComponentInParent<Apartment>();
	}

	// Update is called once per frame
	void Update () {
	}

	public bool IsEmpty(){
		return Item == null;
	}

    public bool CanInstall() {
        return apartment != null;
    }

	/// <summary>
	/// Returns a current item to the shop before replacing it, then instantiates a fresh copy of
	/// the prefab.
	/// </summary>
	public void InstallGodMode(ShopItem _item) {
		if (ShopItem != null) {
			ReturnItem();
		}
		var item = Instantiate(_item.m_Prefab);
		if (item) {
			ShopItem = _item;
			InstallGodMode(item.transform);
		}
	}
    /// <summary>
    /// Fills only a cell with no ShopItem and, unlike the god-mode path, calls neither
    /// ShopItem.Install nor UpdateButtons.
    /// </summary>
    public void InstallByNpc(ShopItem _item) {
        if (ShopItem != null) {
            return;
        }
        var item = Instantiate(_item.m_Prefab);
        if (item) {
            ShopItem = _item;
            Install(item.transform);
        }
    }
	public void InstallGodMode(Transform _item) {
		ShopItem.Install();
		if (Item) {
			Destroy(Item.gameObject);
			Item = null;
		}
		Install(_item);
		UpdateButtons();
	}
	void Install(Transform _item) {
		Item = _item;
		Item.parent = transform.parent;
		Item.localPosition = Vector3.zero;
        Item.localRotation = Quaternion.identity;
    }

	/// <summary>
	/// Does nothing on an inactive cell. The installed item's colliders get the opposite state, so
	/// while the cell is clickable the item does not block it.
	/// </summary>
	public void Enable(bool _enable) {
		if( !gameObject.activeInHierarchy ) {
			return;
		}
		foreach (var c in m_Collider) {
			c.enabled = _enable;
        }
		foreach (var c in m_Renderer) {
			c.enabled = _enable;
		}
		foreach (var c in m_Canvas) {
			c.enabled = _enable;
		}

        if (Item) {
            var col = Item.GetComponentsInChildren<Collider>();
            foreach (var c in col) {
                c.enabled = !_enable;
            }

			Item.transform.localPosition = Vector3.zero;
		}
	}

	void ReturnItem() {
        Destroy(Item.gameObject);
		ShopItem.Return();
        Item = null;
        ShopItem = null;
		UpdateButtons();
    }

	bool m_ShowButtons;
	/// <summary>
	/// Only the shop button follows this flag; the remove button is hidden in both branches.
	/// </summary>
	public void ShowButtons(bool _show) {
		m_ShowButtons = _show;
		UpdateButtons();
	}

	void UpdateButtons() {
		if (m_ShowButtons) {
            ShopButton.gameObject.SetActive(true);
            RemoveButton.gameObject.SetActive(false);
		} else {
            ShopButton.gameObject.SetActive(false);
            RemoveButton.gameObject.SetActive(false);
        }    
	}
}
