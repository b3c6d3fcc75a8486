/// <summary>
/// What a tactical spell or ability may be cast on; the CE members are combat enchantments.
/// </summary>
public enum BattleTargetEnum
{
	Unit,
	Friendly,
	FriendlyHero,
	Enemy,
	Tile,
	EmptyTile,
	Wall,
	CETile,
	CEAllUnits,
	CEMyUnits,
	CEEnemyUnits,
	CEBattlefield
}
