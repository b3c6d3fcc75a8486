/// <summary>
/// The ground a tactical battle is fought over.
/// </summary>
public enum BattleTerrainType
{
	LAND,
	SEA,
	AIR
}
