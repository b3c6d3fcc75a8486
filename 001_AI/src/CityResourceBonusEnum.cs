/// <summary>
/// The city income a per-terrain bonus goes to; saved as its number.
/// </summary>
public enum CityResourceBonusEnum
{
	Food,
	Gold,
	Power
}
