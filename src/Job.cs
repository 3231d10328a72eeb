/*
 * Balance data for a job: name, rent multiplier defaulting to 1, action timetable, items, level
 * and per-item sale counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FullInspector;

public class Job : BalanceObject{
	public String Name;
	public String SreId;
	public float RentKoefficient = 1.0f;
	public NPCAction[] Timetable;
	public InventoryItem[] Items;
	public int Level;

	public Dictionary<InventoryItemBase, int> SaleItems = new Dictionary<InventoryItemBase, int>();
}
