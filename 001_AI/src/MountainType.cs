/// <summary>
/// Which part of a mountain range a mountain tile shows: a single peak, a piece of a block, or a bend.
/// </summary>
public enum MountainType
{
	M1x1,
	M1x2,
	M1x3,
	M2x1,
	M2x2,
	M3x1,
	L,
	T
}
