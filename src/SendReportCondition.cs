/*
 * True when the apartment's settings and the NPC's data match ApartmentU and NpcDataU; a null
 * filter accepts any value.
 */
using System;

public class SendReportCondition : QuestCondition
{
    public readonly ApartmentSettings ApartmentU;
    public readonly NPCData NpcDataU;

    public SendReportCondition()
    {

    }

    public bool CheckCondition(Apartment apartment, Npc npc)
    {
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (NpcDataU == null || NpcDataU.Equals(npc.Data));
    }
}
