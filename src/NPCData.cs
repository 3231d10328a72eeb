/*
 * Balance data describing one npc: gender, names, photo, age, description, interests, compromising
 * and carried items, dialogue ids, temperament type and job.
 */
using System;
using UnityEngine;
using FullInspector;

public class NPCData : BalanceObject
{
	public enum NPCGender
	{
		Man,
		Woman,
		Child
	}

	public NPCGender Gender;
	
	public string FirstName;
	public string LastName;
	
	public Sprite Photo;
	
	public int Age;
	
	public string Description;
	
	public NPCInterest[] Interests = new NPCInterest[0];
	
	[InspectorName("Компромат")]
	public InventoryItem[] Сompromising = new InventoryItem[0];
	
	/// <summary>
	/// Dialogue ids; offenceDialog is the one PlayerOffence starts.
	/// </summary>
	public string defaultDialog;
	public string offenceDialog;
	
	[InspectorName("Багаж")]
	public InventoryItem[] Items;
	
	public NPCType Type;
	
	public Job Job;
}
