/*
 * A temperament type with Vector2 ranges for mood, patriotism and loyalty, plus items.
 */
using FullInspector;
using UnityEngine;

public class NPCType
{
	public enum NPCTypes
	{
		None,
		Sanguine,//весельчак
		Phlegmatic,
		Holeric,
		Melancholic,//меланхолик
	}
	public NPCTypes Id;
	public Vector2 MoodRange;
	public Vector2 PatriotismRange;
	public Vector2 LoyaltyRange;
	
	public InventoryItem[] Items;
}
