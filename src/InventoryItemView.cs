using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of an inventory list: its icon, how many are held, and a toggle choosing it. Parts:
/// m_Image (Image, the icon), m_SelectButton (Toggle), m_Count (Text, shown when more than one).
/// </summary>
public class InventoryItemView : MonoBehaviour
{
    public Image  m_Image;
    public Toggle m_SelectButton;
    public Text   m_Count;

    public InventoryItemBase item { get; private set; }

    /// <summary>
    /// The toggle joins the window's group; selected hears the item whenever it is chosen or left.
    /// </summary>
    public void Init(InventoryItemBase _item, ToggleGroup group, Action<InventoryItemBase, bool> selected)
    {
        item = _item;
        m_Image.sprite = item.icon;
        m_SelectButton.group = group;
        m_SelectButton.onValueChanged.AddListener(on => selected(item, on));
        Update();
    }

    void Update()
    {
        // Counts change in place (taking, repairing), so the label follows them.
        m_Count.text = item.count > 1 ? item.count.ToString() : string.Empty;
    }
}
