/*
 * Counts spy device installs toward a target. OnActivated sets m_Count to Count, and each matching
 * install adds _count to it. The condition holds once m_Count reaches zero or below. The remaining
 * count is written and read after the base data, so the progress survives a reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviourMachine;

public class InstallSpyDeviceCondition : QuestCondition
{
   public readonly ApartmentSettings SettingsU;

   public readonly InventoryItemSpyDevice DeviceU;

   public readonly int Count = 1;

   /// <summary>
   /// Remaining count: it starts at Count and is met at zero or below.
   /// </summary>
   private int m_Count;

   public override void OnActivated()
   {
       m_Count = Count;
       DescriptionChanged();
   }

   /// <summary>
   /// A null DeviceU or SettingsU accepts any device or apartment. Devices are matched by name and
   /// apartments by settings.
   /// </summary>
   public bool CheckCondition (InventoryItemSpyDevice item, Apartment apartment, int _count)
   {
        if (DeviceU == null || DeviceU.name.Equals(item.name))
        {
           if (SettingsU == null || SettingsU.Equals(apartment.m_Settings))
            {
                m_Count += _count;
                DescriptionChanged();
                return m_Count <= 0;
            }
        }
        return false;
    }

    protected override string DescriptionUpdater(string _description)
    {
        // Shows progress as Count minus m_Count. For example, Count 3 and m_Count 1 fill the
        // description with "2".
        return string.Format(_description, (Count - m_Count).ToString());
    }

    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}
