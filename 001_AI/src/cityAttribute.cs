/// <summary>
/// A city value that a generic city effect changes; saved as its number.
/// </summary>
public enum cityAttribute
{
	MaxPopulation,
	PopulationGrowth,
	PopulationGrowthMultiplier,
	FoodIncomeMultiplier,
	ProductionIncomeMultiplier,
	GoldIncomeMultiplier,
	PowerIncomeMultiplier,
	ResearchIncomeMultiplier,
	Unrest,
	ReligiousPower,
	ViewRangeBonus
}
