/*
 * Captures a characteristic filed about an NPC and grades it against the live NPC. Check tests the
 * fields in a fixed order and stops at the first mismatch, adding one localized reason to the
 * message. Only a fully matching characteristic yields a successful ReportResult of Characteristic
 * type.
 */
using System;
using System.Linq;

public class Characteristic
{
	public Characteristic(Npc npc, string department, int apartment, NPCData.NPCGender gender, Npc spouse, Job job, DossierInterest[] interests)
    {
        this.npc = npc;
        this.department = department;
        this.apartment = apartment;
        this.gender = gender;
        this.spouse = spouse;
        this.job = job;
        this.interests = interests;
        // The date is the game clock at filing time, not the time when Check later runs.
        this.date = BehaviourSingleton<TimeManager>.instance.DateTime;
    }

    public Npc npc { get; private set; }
    public int num { get; private set; }
    public string department { get; private set; }
    public int apartment { get; private set; }
    public NPCData.NPCGender gender { get; private set; }
    public Npc spouse { get; private set; }
    public Job job { get; private set; }
    public DossierInterest[] interests { get; private set; }
    public DateTime date { get; private set; }

    public ReportResult Check(int num)
    {
        var correctDepartment = LC.T(578);
        var message = LC.T(833)+" ";
        var success = false;
        if (!correctDepartment.Equals(this.department))
        {
            message += LC.T(838);
        }
        else if (this.apartment != npc.apartment.number)
        {
            message += LC.T(834);
        }
        else if (npc.Data.Gender != this.gender)
        {
            message += LC.T(835);
        }
        else if (!npc.Job.Equals(this.job))
        {
            message += LC.T(837);
        }
        else
        {
            // The spouse is taken to be the first roomer in the NPC's apartment who isn't the NPC.
            // With no other roomer, sp is null, so a filed null spouse then matches.
            var sp = npc.apartment.roomers.FirstOrDefault(n => !n.Equals(npc));
            if (sp != this.spouse)
            {
                message += LC.T(836);
            }
            else
            {
                success = true;
			}
		}
        var result = new ReportResult(num, success, npc, department, message, date, apartment, ReportResult.RaportType.Characteristic);
        
        return result;
    }
}
