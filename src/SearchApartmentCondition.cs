/*
 * True when the searched apartment and prop match ApartmentU and PropsU by their settings. Each
 * filter left null accepts any value.
 */
using System;
using UnityEngine;
using BehaviourMachine;

public class SearchApartmentCondition : QuestCondition
{
    public readonly ApartmentSettings ApartmentU;

    public readonly PropsSettings PropsU;

    public bool CheckCondition(Apartment apartment, SearchableProps props)
    {
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (PropsU == null || PropsU.Equals(props.m_Settings));
    }
}
