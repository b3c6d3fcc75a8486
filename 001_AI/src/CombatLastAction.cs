/// <summary>
/// What the last world-map attack order ended with.
/// </summary>
public enum CombatLastAction
{
	NONE,
	DONE,
	CANT_ATTACK,
	NOT_ENOUGH_POINTS
}
