/// <summary>
/// The tile income a tile buff raises.
/// </summary>
public enum WorldTileBonus
{
	food,
	production,
	gold,
	maxPopulation
}
