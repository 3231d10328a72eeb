/*
 * Adds one unit of Item to a prop in the apartment whose settings equal apartment.
 */
using System;
using System.Linq;
using UnityEngine;

public class AddItemToAppartment : QuestAction
{
    public ApartmentSettings apartment;
    public PropsSettings props;
    public InventoryItemBase Item;

    public override void Run()
    {
        var app = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(apartment));

        // With no props set, a random prop of that apartment gets the item; otherwise it goes to
        // the first prop whose settings equal props.
        if (props == null)
        {
            app.GetProps().RandomElement().Inventory.Add(Item, 1);
        }
        else
        {
            app.GetProps().FirstOrDefault(p => p.m_Settings.Equals(props)).Inventory.Add(Item, 1);
        }
        
    }
}
