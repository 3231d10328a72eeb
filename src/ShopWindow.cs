/*
 * The shop window creates one ShopCell per catalog item on its first enable and refreshes every
 * cell on each enable. It also runs furniture placement: ShowAll or ShowFCell opens it without or
 * with a target FurnitureCell, and CloseFCell installs the chosen ShopItem into that cell or
 * through FurnitureController and then closes the window. Show and Close keep the window's active
 * state, the inventory toggle and the CloseableWindow stack in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow : MonoBehaviour
{
    public ListView m_FurnitureList;
    public ListView m_DecorList;
    public ListView m_TechnicsList;
    public ListView m_SpyDevicesList;
    public GameObject m_CellPrefab;
    public RawImage m_Preview;
    public Text m_Description;

    private List<ShopCell> m_Cells;
    private FurnitureCell m_FurnitureCell;

    void OnEnable()
    {
        // m_Cells is null only before the first enable, so the lists are filled only once.
        if (m_Cells == null)
        {
            m_Cells = new List<ShopCell>();
            FillList(m_FurnitureList, BalanceSingleton<GameSettings>.instance.m_ShopItems.Furniture);
            FillList(m_SpyDevicesList, BalanceSingleton<GameSettings>.instance.m_ShopItems.Devices);
        }
        UpdateState();
    }

    /// <summary>
    /// Заполняет одну из вкладочек.
    /// </summary>
    private void FillList(ListView list, InventoryItemBase[] items)
    {
        if (items != null)
            foreach (var value in items)
            {
                GameObject cell = Instantiate(m_CellPrefab);
                // Passing false keeps the prefab's local transform, so the list's layout decides
                // where the cell goes.
                cell.transform.SetParent(list.transform, false);

                ShopCell shopCell = cell.GetComponent<ShopCell>();
                // m_Item must be set before UpdateState runs, because UpdateState reads it
                // straight away.
                shopCell.m_Item = value;
                m_Cells.Add(shopCell);

                // Putting every cell's toggles in the window's ToggleGroup keeps at most one of
                // them on.
                ToggleGroup group = GetComponent<ToggleGroup>();
                shopCell.m_SelectButton.group = group;
                shopCell.m_SelectButtonDisabled.group = group;
            }
    }

    /// <summary>
    /// Обновить состояние элементов в окне.
    /// </summary>
    private void UpdateState()
    {
        foreach (ShopCell cell in m_Cells)
        {
            cell.UpdateState(this);
        }
    }

    /// <summary>
    /// Просмотр мебели Gj mode
    /// </summary>
    public void ShowAll()
    {
        InventoryWindow.instance.InventoryToggle.isOn = true;
        // With no target cell, GetCellSize returns -1, so CloseFCell allows any size and installs
        // through FurnitureController.
        m_FurnitureCell = null;
        Show();
    }
    /// <summary>
    /// Установка из ячейки
    /// </summary>
    public void ShowFCell(FurnitureCell _cell)
    {
        m_FurnitureCell = _cell;
        Show();
    }

    public void CloseFCell(ShopItem _item)
    {
        // A piece is taken only if a returned one is reused or it can be paid for, and a cell's
        // own shop takes only a piece of the cell's size.
        if (_item.count == 0 && !Funds.instance.CanBuy(_item.m_Price) || GetCellSize() >= 0 && GetCellSize() != (int)_item.m_Size)
        {
            return;
        }

        // When a target cell exists, the item goes straight into it instead of through the general
        // controller.
        if (m_FurnitureCell)
            m_FurnitureCell.InstallGodMode(_item);
        else
            FurnitureController.instance.InstallItem(_item);

        // Clearing the target means the next time the shop opens, it does not reuse the old cell.
        m_FurnitureCell = null;

        Close();
    }

    public int GetCellSize()
    {
        // -1 means there is no target cell; otherwise the cell's size enum is compared as an int
        // with ShopItem.ItemSize.
        return m_FurnitureCell == null ? -1 : (int)m_FurnitureCell.ItemSize;
    }

    /// <summary>
    /// Показать окно магазина.
    /// </summary>
    public void Show()
    {
        // The description is hidden on every show so text from the last selection does not carry
        // over.
        HideDescription();
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();
    }

    /// <summary>
    /// Показать описание товара.
    /// </summary>
    public void ShowDescription(Sprite _sprite, string _text)
    {
        if (_sprite)
        {
            m_Preview.gameObject.SetActive(true);
            m_Preview.texture = _sprite.texture;
        }
        else
        {
            m_Preview.gameObject.SetActive(false);
        }

        // An empty text hides the description label instead of showing an empty box.
        if (_text != string.Empty)
        {
            m_Description.gameObject.SetActive(true);
            m_Description.text = _text;
        }
        else
        {
            m_Description.gameObject.SetActive(false);
        }
    }

    public void HideDescription()
    {
        m_Preview.gameObject.SetActive(false);
        m_Description.gameObject.SetActive(false);
    }

    /// <summary>
    /// Закрыть окно магазина.
    /// </summary>
    public void Close()
    {
        // Closing turns the inventory toggle off, matching ShowAll, which turns it on.
        InventoryWindow.instance.InventoryToggle.isOn = false;
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
    }
}
