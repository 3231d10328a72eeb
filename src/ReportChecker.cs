/*
 * Scene singleton that receives reports, characteristics and blackmail letters, grades them, and
 * keeps every ReportResult with the newest first. Reports and characteristics are checked on
 * submission. Update then acts on each new result once: quest conditions for characteristics,
 * police arrests or searches for successful reports, and immediate completion for failures.
 * OnCheckComplete is the single finishing step: it raises CheckResultEvent, pays or fines through
 * Funds and marks the result complete. Blackmail letters wait for CheckBlackmail instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ReportChecker : BehaviourSingleton<ReportChecker>, SaveLoadHandler
{
    public event Action<String, String> AddReportEvent;
    public event Action<ReportResult> CheckResultEvent;

    private ObservableList<ReportResult> m_Results = new ObservableList<ReportResult>();

    public int reportNumber { get; private set; }
    public int characteristicNumber { get; private set; }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // Load reads these back in the same order: the two counters, the result count, then each
        // result.
        data.Enqueue(reportNumber);
        data.Enqueue(characteristicNumber);
        data.Enqueue(m_Results.Count);
        foreach (var r in m_Results)
        {
            r.OnSave(data);
        }
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        reportNumber = (int)data.Dequeue();
        characteristicNumber = (int)data.Dequeue();
		int count = (int)data.Dequeue();
		// Loaded results start unprocessed, so Update takes up again any that are not yet
		// complete.
		while (count-- > 0)
        {
            m_Results.Add(new ReportResult(data));
        }
    }

    String SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    private void Start()
    {

    }

    /// <summary>
    /// False while any result about this NPC is still incomplete, whatever its type.
    /// </summary>
    public bool AvailableForRaport(Npc npc)
    {
        foreach (var r in m_Results)
        {
            if (r.npc == npc && !r.Complete)
            {
                return false;
            }
        }
        return true;
    }

    public void AddRaport(Raport raport)
    {
        if (AddReportEvent != null)
        {
            AddReportEvent(raport.department, LC.T(603));
        }
        // Post-increment means the first report gets number 0 and the next gets 1; characteristics
        // keep a separate counter.
        var result = raport.Check(reportNumber++);
        m_Results.Insert(0, result);
    }

    public IObservableCollection<ReportResult> reportResults { get { return m_Results; } }

    public void AddCharacteristics(Characteristic c)
    {
        if (AddReportEvent != null)
        {
            AddReportEvent(c.department, LC.T(604));
        }

        var result = c.Check(characteristicNumber++);
        m_Results.Insert(0, result);
    }

    public ReportResult AddBlackmail(Npc npc)
    {
        // Starts with number 0 and Success false until CheckBlackmail decides. Update marks it
        // processed but has no branch for Blackmail, so it stays pending until then.
        ReportResult result = new ReportResult(0, false, npc, String.Empty, String.Empty, BehaviourSingleton<TimeManager>.instance.DateTime, npc.apartment.number, ReportResult.RaportType.Blackmail);
        m_Results.Insert(0, result);
        return result;
    }

    /// <summary>
    /// A blackmail letter stays pending until the tenant reads it and decides here.
    /// </summary>
    public void CheckBlackmail(ReportResult letter, bool success)
    {
        letter.Success = success;
        OnCheckComplete(letter);
    }

    private void Update()
    {
        // Processed is set first so that a result waiting on the police is not started again on
        // later frames.
        foreach (var result in m_Results.Where(rr => !rr.Processed && !rr.Complete))
        {
            ReportResult r = result;
            r.Processed = true;
            if (r.Type == ReportResult.RaportType.Characteristic)
            {
                if (r.Success)
                {
                    BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendCharacteristicCondition>(r.apartment,
                        r.npc);
                }
                OnCheckComplete(r);
            }
            else if (r.Type == ReportResult.RaportType.Raport)
            {
                if (r.Success)
                {
					if(r.Arrest)
					{
						// Completion and the quest condition both wait for the arrest's completion
						// callback.
						BehaviourSingleton<Police>.instance.StartArrest(r.npc).CompleteCallback +=
							(c) =>
							{
								OnCheckComplete(r);
								BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(r.apartment, r.npc);
							};
					}
					else
					{
						// Evidence names are turned back into items through
						// InventoryItemBase.FindItem before the police search.
						InventoryItemBase[] evidences = new InventoryItemBase[r.evidences.Count()];
						for(int i = 0; i < r.evidences.Count(); ++i)
						{
							evidences[i] = InventoryItemBase.FindItem(r.evidences[i]);
						}
						BehaviourSingleton<Police>.instance.StartReportSearch(r.apartment, r.npc,
						                                                evidences,
						                                                (res, np) =>
						                                                {
							                                                // The search outcome overrides the result's success
							                                                // and punishment before it completes, so the award
							                                                // or penalty follows the search.
							                                                r.OnPoliceChecking(res, np);
							                                                OnCheckComplete(r);
							                                                if (res)
							                                                {
								                                                BehaviourSingleton<QuestManager>.instance.InvokeCondition<SendReportCondition>(r.apartment, r.npc);
							                                                }
						                                                });
					}
                }
                else
                {
                    OnCheckComplete(r);
                }
            }
        }
    }

    private void OnCheckComplete(ReportResult r)
    {
        r.Pending = false;
        if (CheckResultEvent != null)
        {
            CheckResultEvent(r);
        }

        switch (r.Type)
        {
            case ReportResult.RaportType.Raport:
                // With the default settings, a correct report adds 10 and a wrong one subtracts
                // 10; blackmail results change no money.
                BehaviourSingleton<Funds>.instance.AddReportMoney(r.Success
                    ? BalanceSingleton<GameSettings>.instance.m_ReportAward
                    : -BalanceSingleton<GameSettings>.instance.m_ReportPenalty);
                break;
            case ReportResult.RaportType.Characteristic:
                BehaviourSingleton<Funds>.instance.AddCharacteristicMoney(r.Success
                    ? 0
                    : -BalanceSingleton<GameSettings>.instance.m_CharacteristicPenalty);
                break;
        }
        r.Complete = true;
    }
}
