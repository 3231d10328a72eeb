/*
 * True when the apartment's settings and the NPC's data match ApartmentU and NpcDataU; leaving
 * either filter null lets any value pass.
 */
using System;

public class SendCharacteristicCondition : QuestCondition
{
    public readonly ApartmentSettings ApartmentU;

    public readonly NPCData NpcDataU;

    public SendCharacteristicCondition()
    {

    }

    public bool CheckCondition(Apartment apartment, Npc npc)
    {
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (NpcDataU == null || NpcDataU.Equals(npc.Data));
    }
}
