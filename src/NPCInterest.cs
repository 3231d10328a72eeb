/*
 * Balance data linking an interest to inventory items and actions.
 */
using UnityEngine;

public class NPCInterest:BalanceObject {

	public string Comment;
	public string Desription;
	public InventoryItem[]  InventoryItems = new InventoryItem[0];
	public NPCAction[] Actions = new NPCAction[0];

}
