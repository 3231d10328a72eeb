/*
 * True for any apartment when SettingsU is null; otherwise only for an apartment with equal
 * settings.
 */
using System;

public class RepairApartmentCondition : QuestCondition
{
    public readonly ApartmentSettings SettingsU;

    public bool CheckCondition(Apartment apartment)
    {
        return SettingsU == null || apartment.m_Settings.Equals(SettingsU);
    }
}
