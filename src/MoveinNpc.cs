/*
 * Rents an apartment to the NPC whose Data equals Candidate. When OwnerU is set, the apartment is
 * the one that NPC lives in; otherwise it is the apartment whose settings equal ApartmentU.
 */
using System;
using System.Linq;
using UnityEngine;
using BehaviourMachine;

public class MoveinNpc : QuestAction
{
    public NPCData Candidate;

    public NPCData OwnerU;

    public ApartmentSettings ApartmentU;

    public override void Run()
    {
        Apartment apartment = null;

        var allNpc = Npc.GetAllNpcs();

        // OwnerU takes precedence, so ApartmentU is read only when OwnerU is null.
        if (OwnerU != null)
        {
            apartment = allNpc.FirstOrDefault(n => n.Data.Equals(OwnerU)).apartment;
        }
        else if (ApartmentU != null)
        {
            apartment = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(ApartmentU));
        }
        apartment.Rent(new Npc[] { allNpc.FirstOrDefault(n => n.Data.Equals(Candidate)) });
    }
}
