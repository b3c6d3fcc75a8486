/// <summary>
/// Outcome of a battle; saved by name.
/// </summary>
public enum BattleWinner
{
	ATTACKER,
	DEFENDER,
	DRAW
}
