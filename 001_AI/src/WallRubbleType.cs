/// <summary>
/// Which rubble a destroyed wall segment shows, by the intact neighbours left (L, R, LR).
/// </summary>
public enum WallRubbleType
{
	NONE,
	DEFAULT,
	L,
	R,
	LR
}
