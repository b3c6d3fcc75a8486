/// <summary>
/// Who may interact with a world feature.
/// </summary>
public enum FeatureInteractionType
{
	None,
	NoInteraction,
	AnyPlayerInteraction,
	SamePlayerInteraction,
	ArmyInteraction
}
