/*
 * Record of one submitted report, characteristic or blackmail letter and its outcome, kept by
 * ReportChecker. It stores the NPC by name and id, the date as dd.MM.yy text and the apartment
 * number. It also keeps a live Npc reference, which the load constructor recovers by matching
 * NpcId. The Processed, Pending and Complete flags track the record's way through checking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ReportResult
{
	public enum RaportType
	{
		Raport,
		Characteristic,
		Blackmail
	}

	public enum NpcPunishment
	{
		None,
		Arrest,
		Penalty
	}

    public RaportType Type;
    public int Number;
    public bool Success;
    /// <summary>
    /// Set true by the full constructor and cleared when the check finishes; it isn't saved, so
    /// loaded results have it false.
    /// </summary>
    public bool Pending;
    public String NpcName;
    public String NpcId;
	public bool Arrest;
    public String Department;
    public String Message;
    public String Date;
    public int ApartmentNum;
    /// <summary>
    /// Never saved, so every loaded result starts unprocessed.
    /// </summary>
    public bool Processed;
    public bool Complete;
	public string[] Evidences;
	public NpcPunishment Punishment;


    private Npc m_Npc;

	public ReportResult()
	{
	}

	/// <summary>
	/// Shorthand that files no arrest, no evidence and no punishment.
	/// </summary>
	public ReportResult(int num, bool success, Npc npc, string department, string message, DateTime date,
		int apartmentNum, RaportType type) : this(num, success, npc, department, message, date, apartmentNum, type,
		false, new string[0]){}

    public ReportResult(int num, bool success, Npc npc, string department, string message, DateTime date, int apartmentNum, RaportType type, bool arrest, string[] evidences, NpcPunishment _punishment = NpcPunishment.None)
    {
        this.Pending = true;
        this.Number = num;
        this.Success = success;
        this.NpcName = npc.GetName();
        this.NpcId = npc.Data.name;
        this.Department = department;
        this.Message = message;
        this.Date = date.ToString("dd.MM.yy");
        this.ApartmentNum = apartmentNum;
        this.Type = type;
        this.Arrest = arrest;
        this.Processed = false;
        this.Complete = false;
		this.Punishment = _punishment;
        this.Evidences = evidences;
        this.m_Npc = npc;
	}

    public ReportResult(Queue<object> data)
    {
        // Fields are read in exactly the order OnSave enqueues them; a change to one side must be
        // mirrored on the other.
        Number = (int)data.Dequeue();
        Success = (bool)data.Dequeue();
        NpcName = (string)data.Dequeue();
        NpcId = (string)data.Dequeue();
        Department = (string)data.Dequeue();
        Message = (string)data.Dequeue();
        Date = (string)data.Dequeue();
        ApartmentNum = (int)data.Dequeue();
        // The enum was boxed as itself on save; unboxing it as int works because int is its
        // underlying type.
        Type = (RaportType)(int)data.Dequeue();
        Arrest = (bool)data.Dequeue();
        Processed = false;
        Complete = (bool)data.Dequeue();
		Punishment = (NpcPunishment)(int)data.Dequeue();
		Evidences = (string[])data.Dequeue();
        // Null when no current NPC has that id.
        m_Npc = Npc.GetAllNpcs().FirstOrDefault(n => n.Data.name == NpcId);
    }

    public Npc npc { get { return m_Npc; } }
    /// <summary>
    /// Indexes the apartment list by ApartmentNum, so the number must be a valid index there.
    /// </summary>
    public Apartment apartment { get { return Apartment.GetAllApartments()[ApartmentNum]; } }

    public string[] evidences { get { return Evidences; } }

    public string shortMessage
    {
        get
        {
            var s = 0;
            switch (this.Type)
            {
                case RaportType.Blackmail:
                    s = 824;
                    break;
                case RaportType.Characteristic:
                    s = 598;
                    break;
                case RaportType.Raport:
                    s= 823;
                    break;
            }
            // The text key depends on the type and is formatted with the NPC's name as its first
            // argument.
            return string.Format(LC.T(s), NpcName);
        }
    }

	public void OnPoliceChecking(bool success, NpcPunishment _punishment = NpcPunishment.None)
	{
		this.Success = success;
		this.Punishment = _punishment;
	}

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(this.Number);
        data.Enqueue(this.Success);
        data.Enqueue(this.NpcName);
        data.Enqueue(this.NpcId);
        data.Enqueue(this.Department);
        data.Enqueue(this.Message);
        data.Enqueue(this.Date);
        data.Enqueue(this.ApartmentNum);
        data.Enqueue(this.Type);
        data.Enqueue(this.Arrest);
        data.Enqueue(this.Complete);
		data.Enqueue(this.Punishment);
		data.Enqueue(this.Evidences);
	}
}
