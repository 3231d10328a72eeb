/*
 * Holds an npc type, two game times and Vector2 pairs for mood, patriotism and loyalty, all
 * read-only.
 */
using UnityEngine;
using System.Xml.Serialization;

public class NPCActionCondition
{
    public readonly NPCType.NPCTypes Id;
    public readonly GameTime Left;
    public readonly GameTime Right;

    public readonly Vector2 Mood;
    public readonly Vector2 Patriotism;
    public readonly Vector2 Loyalty;
}
