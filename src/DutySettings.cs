/// <summary>
/// Balance data made of per-day entries, each with money, a trust award and a trust penalty.
/// </summary>
public class DutySettings : BalanceObject
{
	public readonly DailyDuty[] Duty;

	public class DailyDuty
	{
		public readonly int Day = 1;
		public readonly int Money;
		public readonly int TrustAward;
		public readonly int TrustPenalty;
	}
}
