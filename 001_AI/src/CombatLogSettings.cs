/// <summary>
/// How much the battle log shows.
/// </summary>
public enum CombatLogSettings
{
	STANDARD,
	DETAILED
}
