/// <summary>
/// Balance data holding the configured array of npc types.
/// </summary>
public class NPCTypesSettings : BalanceObject
{
	public NPCType[] Types;
}
