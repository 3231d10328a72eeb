/// <summary>
/// Pairs an npc type with a set of stat values.
/// </summary>
public class NPCActionModifier
{
	public NPCType.NPCTypes Id;
	public NPCStats Stats;
}
