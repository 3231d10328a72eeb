/*
 * Read-only balance record for a furniture item: size category, prefab, NPC actions on adding and
 * removing, a texture and a rent addition.
 */
using FullInspector;

public class FurnitureData : BalanceObject {

    [InspectorName("Название")]
    public readonly string m_Name;
    public enum ItemSize
    {
        Small,
        Middle,
        Big
    }
    public readonly ItemSize m_Size;
    public readonly UnityEngine.GameObject m_Prefab;

    public readonly NPCAction AddAction;
    public readonly NPCAction RemoveAction;
    public readonly UnityEngine.Texture Texture;

    public readonly float RentAddition;

}
