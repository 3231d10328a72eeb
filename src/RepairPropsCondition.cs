/*
 * True when the apartment and the repaired prop match ApartmentU and PropsU by settings; a null
 * filter accepts any value.
 */
using System;

public class RepairPropsCondition : QuestCondition
{
    public readonly PropsSettings PropsU;
    public readonly ApartmentSettings ApartmentU;

    public bool CheckCondition(Apartment apartment, SearchableProps props)
    {
        return (ApartmentU == null || ApartmentU.Equals(apartment.m_Settings)) && (PropsU == null || PropsU.Equals(props.m_Settings));
    }
}
