/*
 * Finds the apartment whose settings equal apartment and calls MoveOut on it.
 */
using System;
using System.Linq;
using UnityEngine;
using BehaviourMachine;

public class MoveoutApartment : QuestAction
{
    public ApartmentSettings apartment;

    public override void Run()
    {
        var apart = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(apartment));

        apart.MoveOut();
    }
}
