/// <summary>
/// How many features, resources or neutrals a new world gets; saved by name.
/// </summary>
public enum FeaturesAmountSetting
{
	Few,
	Average,
	Many,
	Enormous
}
