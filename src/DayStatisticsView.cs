/*
 * Fills one row of daily money and state-point figures from a Funds object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayStatisticsView : MonoBehaviour
{
    public Text m_Title;

    public DayStatisticsText m_ProfitMoney;
    public DayStatisticsText m_ProfitState;

    public DayStatisticsText m_CostsMoney;
    public DayStatisticsText m_CostsState;

    public DayStatisticsText m_TotalMoney;
    public DayStatisticsText m_TotalState;

    public void Init(System.DateTime? day, Funds s)
    {
        // A null day selects live mode, with a fixed title and every text re-reading the funds
        // each frame. A given day shows its localized date, and its values are read once. No
        // tooltip lines are supplied.
        m_Title.text = day == null ? "$386" : string.Format(LC.T(Term.N_Day), day.Value.Day + " " + Misc.MonthToString(day.Value.Month));

        m_ProfitMoney.Init(() => s.dailyProfitMoney.ToString(), null, day == null);
        m_CostsMoney.Init (() => s.dailyCostsMoney.ToString(),  null, day == null);

        m_ProfitState.Init(() => s.dailyProfitSP.ToString(), null, day == null);
        m_CostsState.Init (() => s.dailyCostsSP.ToString(),  null, day == null);

        m_TotalMoney.Init(() => s.Money.ToString(),         null, day == null);
        m_TotalState.Init(() => s.StatePoints.ToString(),   null, day == null);
    }
}
