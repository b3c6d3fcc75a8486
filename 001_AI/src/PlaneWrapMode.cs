/// <summary>
/// Which edges of a plane join the opposite edge; saved by name.
/// </summary>
public enum PlaneWrapMode
{
	NONE,
	LEFT_RIGHT,
	TOP_BOTTOM,
	BOTH
}
