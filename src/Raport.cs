/*
 * A denunciation report on an NPC that cites a published directive, with a date string and dossier
 * items as evidence. Check grades it in order: department, apartment, directive existence,
 * directive date, then every item, adding one localized reason for the first failure. Whatever the
 * outcome, it also derives whether an arrest is requested, the punishment from the importance of
 * the forbidden actions, and the names of the item evidence, and packs it all into a Raport-type
 * ReportResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class Raport
{
    public Raport(Npc npc, string department, int apartment, int directive, string date, DossierItem[] items)
    {
        this.npc = npc;
        this.department = department;
        this.apartment = apartment;
        this.directive = directive;
        this.date = date;
        this.items = items;
    }

    public Npc npc { get; private set; }
    public string department { get; private set; }
    public int apartment { get; private set; }
    public int directive { get; private set; }
    public string date { get; private set; }
    public DossierItem[] items { get; private set; }


    public ReportResult Check(int num)
    {
        var correctDepartment = LC.T(577);//"Милиция";
        var success = false;
        var message = LC.T(833) + " ";
		var arrest = false;
		var punishment = ReportResult.NpcPunishment.None;
		var importance = Directive.Importance.Middle;
		if (!correctDepartment.Equals(department))
        {
            message += LC.T(838);
        }
        else if (this.apartment != npc.apartment.number)
        {
            message += LC.T(834);
        }
        else
        {

            var d =
                BehaviourSingleton<Directives>.instance.publishedDirectives.FirstOrDefault(
                    dr => dr.number == this.directive);
            if (d == null)
            {
                message += LC.T(839);
            }
            else if (!d.Date.ToString("dd.MM.yy").Equals(date))
            {
                message += LC.T(840);
            }
            else
            {
				// An empty item list never succeeds. Each item must concern this NPC, any action
				// must be forbidden by the directive, and any object must match a forbidden object
				// by name. Importance keeps the lowest-ordered value among matched actions,
				// starting from Middle.
				var itemsMatch = items.Length > 0;
				foreach (var item in items)
                {
                    if (item.Npc != npc)
                    {
                        itemsMatch = false;
                        break;
                    }
                    if (item.Action != null)
                    {
                        var action = d.ForbiddenActions.FirstOrDefault(a => a.Action.Equals(item.Action));
                        if (action != null)
                        {
							var actionImportance = action.Importance;
							if (actionImportance < importance)
							{
								importance = actionImportance;
							}
						}
						else
                        {
                            itemsMatch = false;
                            break;
                        }
                    }
                    if (item.Item != null &&
                        d.ForbiddenObjects.FirstOrDefault(i => item.Item.name.Equals(i.Object.name)) == null)
                    {
                        itemsMatch = false;
                        break;
                    }
                }
                if (itemsMatch)
                {
					
                    success = true;
					
				}
                else
                {
					
                    message += LC.T(841);
					
				}
            }
        }
        // Set whenever any item carries an action, whatever the check outcome.
        arrest = items.Count(i => i.Action != null) > 0;
		punishment = ReportResult.NpcPunishment.None;
		// Middle maps to Penalty and Hard to Arrest; any other importance leaves None.
		switch (importance)
		{
			case Directive.Importance.Middle:
				punishment = ReportResult.NpcPunishment.Penalty;
				break;

			case Directive.Importance.Hard:
				punishment = ReportResult.NpcPunishment.Arrest;
				break;

		}
		List<string> evidences = new List<string>();		
		foreach(var item in items.Where(i => i.Item != null))
		{
			evidences.Add(item.Item.name);
		}
		// ParseExact throws FormatException if date is not in dd.MM.yy form, even after a failed
		// check.
		var result = new ReportResult(num, success, npc, department, message, DateTime.ParseExact(date, "dd.MM.yy", CultureInfo.InvariantCulture),
            apartment, ReportResult.RaportType.Raport, arrest, evidences.ToArray(), punishment);
        return result;
    }
}
