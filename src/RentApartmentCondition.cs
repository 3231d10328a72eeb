/*
 * True when the apartment's settings and the renting NPC's data match ApartmentU and NpcU; a null
 * filter accepts any value.
 */
using System;
using UnityEngine;
using BehaviourMachine;

public class RentApartmentCondition : QuestCondition
{
    public readonly ApartmentSettings ApartmentU;
    public readonly NPCData NpcU;

    public bool CheckCondition(Apartment apartment, Npc npc)
    {
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (NpcU == null || NpcU.Equals(npc.Data));
    }
}
