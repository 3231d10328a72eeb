/*
 * Three float stats for an npc: mood, patriotism and loyalty.
 */
using UnityEngine;

public class NPCStats  {

	public float Mood;
	public float Patriotism;
	public float Loyalty;

}
