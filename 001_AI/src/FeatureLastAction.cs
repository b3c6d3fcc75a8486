/// <summary>
/// What the last interaction with a world feature ended in.
/// </summary>
public enum FeatureLastAction
{
	None,
	ERROR,
	Interacted,
	Captured,
	FoughtGuardians,
	NotEnoughMP
}
