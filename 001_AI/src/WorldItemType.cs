/// <summary>
/// Cost ceilings of the items that world features offer, passed to ItemManager.CreateRandomItem
/// as its maxCost: 0 sets no ceiling, so an inn's item is rolled like any random item.
/// </summary>
public static class WorldItemType
{
	public const int RPG_INN = 0;
}
