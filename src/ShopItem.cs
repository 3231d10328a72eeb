/*
 * Describes one furniture piece in balance data: its name, price, size, prefab, texture and rent
 * addition, plus a runtime count of returned pieces that is not serialized. Install uses up a
 * returned piece if one exists, and otherwise charges the price and reports a props-purchase quest
 * condition. Return and Clear change that count.
 */
using FullInspector;
using UnityEngine;

public class ShopItem : BalanceObject
{
    public enum ItemSize { Small, Middle, Big }

    [InspectorName("Название")]
    public readonly string m_Name;

    [InspectorName("Цена")]
    public readonly int m_Price;

    public readonly ItemSize m_Size;

    public readonly GameObject m_Prefab;
    public readonly Texture Texture;
    public readonly float RentAddition;

    [NotSerialized]
    private int m_Count;

    public ShopItem()
    { }

    public int count
    {
        get { return m_Count; }
    }

    public void Install()
    {
        // With a count of 2, Install leaves 1 and charges nothing; with a count of 0, the quest
        // condition fires and m_Price is paid in money.
        if (m_Count > 0)
        {
            m_Count--;
        }
        else
        {
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<BuyPropsCondition>(this);
            BehaviourSingleton<Funds>.instance.BuyFurniture(m_Price, m_Name, InventoryItemBase.CurrencyInShop.Money);
        }
    }

    public void Return()
    {
        m_Count++;
    }

    public void Clear()
    {
        m_Count = 0;
    }
} 
