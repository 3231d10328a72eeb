/*
 * Coordinates furniture placement across the FurnitureCell children found at Start, and exposes
 * itself as the static instance. InstallItem creates a cursor preview with its colliders off and
 * enables the cells that fit it. A cell's pointer press installs the preview and calls
 * ItemInstalled, which turns the colliders back on and closes placement. While cells are shown,
 * the game is paused through Time.timeScale.
 */
using UnityEngine;

public class FurnitureController : MonoBehaviour {
    public static FurnitureController instance { get; private set;}

    public ShopWindow ShopWindow;

    FurnitureCell[] m_Cells;
	bool m_Show;

	ShopItem m_ShopItem;
	Transform m_CursorItem;

	public void InstallItem(ShopItem _item) {
		m_ShopItem = _item;

		m_CursorItem = Instantiate(_item.m_Prefab).transform;
		var col = m_CursorItem.GetComponentsInChildren<Collider>(true);
		foreach (var c in col) {
			c.enabled = false;
		}

		foreach (var cell in m_Cells) {
            cell.Enable(false);
            cell.ShowButtons(false);
            // A cell qualifies when its size matches, it is empty, it belongs to an apartment and
            // no Npc targets its item.
            if (cell.ItemSize == m_ShopItem.m_Size && cell.IsEmpty() && cell.CanInstall() && NobodyUseIt(cell.Item)) {
				cell.Enable(true);
			}
		}
	}
	public void ItemInstalled() {
		var col = m_CursorItem.GetComponentsInChildren<Collider>(true);
		foreach (var c in col) {
            c.enabled = true;
        }
        m_ShopItem = null;
        m_CursorItem = null;

		ShowCells(false);
    }

    public bool CanInstall( ShopItem shopItem, Apartment apartment )
    {
        foreach( var cell in m_Cells )
        {
            // cell.CanInstall is checked first, so apartment is non-null before Equals runs.
            if ( cell.ItemSize == shopItem.m_Size && cell.IsEmpty() && cell.CanInstall() && cell.apartment.Equals( apartment ) ) {
                return true;
            }
        }
        return false;
    }

	void Clear() {
		m_ShopItem = null;
		if (m_CursorItem) {
			Destroy(m_CursorItem.gameObject);
		}
		m_CursorItem = null;
	}
	public void ClearItem() {
		Clear();
		ShowCells(false);
    }
	public Transform GetCursorItem(){
		return m_CursorItem;
	}
	public ShopItem GetShopItem(){
		return m_ShopItem;
	}

	void Start() {
        instance = this;

        m_Cells = GetComponentsInChildren<FurnitureCell>(true);
		foreach (var cell in m_Cells) {
			var fcell = cell;
			// The per-iteration copy gives each listener its own cell to pass to the shop window.
			cell.ShopButton.onClick.AddListener(() => {
                ShopWindow.ShowFCell(fcell);
			});
		}
    }

	/// <summary>
	/// Only Npcs below this object count; an item is in use when an Npc targets it or one of its
	/// direct children.
	/// </summary>
	bool NobodyUseIt(Transform _item){
		if (_item == null) {
			return true;
		}
		var npcs = GetComponentsInChildren<Npc>();
		foreach (var npc in npcs) {
			if (npc.Target != null) {
				if (npc.Target == _item || npc.Target.parent == _item) {
					return false;
				}
			}
		}
		return true;
	}

	void Update() {
	}


    public void SwitchCells(bool on) {
        Clear();
        m_Show = on;
        ShowCells(m_Show);
    }

    public void InstallToFreeCell(ShopItem item, Apartment apartment ) {
        m_ShopItem = item;
        // Fills the first matching cell in m_Cells order; cells after it are not visited or
        // disabled.
        foreach (var cell in m_Cells) {
            cell.Enable(false);
            cell.ShowButtons(false);
            if (cell.ItemSize == m_ShopItem.m_Size && cell.IsEmpty() && cell.CanInstall() && cell.apartment.Equals( apartment ) ) {
                cell.InstallByNpc(m_ShopItem);
                break;
            }
        }
    }

    float m_TimeScale;
	void ShowCells(bool _show) {
		foreach (var c in m_Cells) {
			if( NobodyUseIt(c.Item) && c.CanInstall()) {
                c.Enable(_show);
				c.ShowButtons(_show);
			}
		}

        // A zero scale is never saved, so closing restores the last running scale; e.g. 1 is
        // saved, set to 0 on show, then restored to 1.
        if( Time.timeScale != 0 ) {
            m_TimeScale = Time.timeScale;
        }
        Time.timeScale = _show ? 0 : m_TimeScale;

        m_Show = _show;
	}
}
