/// <summary>
/// Balance data holding a version triple, joined as major.minor.build by MakeVersionString.
/// </summary>
public class GameVersion : BalanceObject {
	public readonly int MajorNumber;
	public readonly int MinorNumber;
	public readonly int BuildNumber;

	public string MakeVersionString()
	{
		return MajorNumber + "." + MinorNumber + "." + BuildNumber;
	}
}
