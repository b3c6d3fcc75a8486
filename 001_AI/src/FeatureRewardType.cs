/// <summary>
/// The kind of reward a world feature gives.
/// </summary>
public enum FeatureRewardType
{
	None,
	General,
	ResearchProgress,
	UnitsEXP,
	UnitsHeal
}
