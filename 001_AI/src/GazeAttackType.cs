/// <summary>
/// What a gaze attack does to a target that fails its save.
/// </summary>
public enum GazeAttackType
{
	Death,
	Poison
}
