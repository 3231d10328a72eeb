/// <summary>
/// Balance data with male, female and second name lists.
/// </summary>
public class NamesData : BalanceObject
{
	public string[] MaleNames;
	public string[] FemaleNames;
	public string[] SecondNames;
}
