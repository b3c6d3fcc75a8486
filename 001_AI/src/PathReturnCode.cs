/// <summary>
/// Why an army cannot reach a tile: OK, or which end of the path is missing or on another map part.
/// </summary>
public enum PathReturnCode
{
	OK,
	NO_START_POINT,
	NO_END_POINT,
	NO_START_END_POINT,
	DIFFERENT_START_POINT,
	DIFFERENT_END_POINT,
	DIFFERENT_START_END_POINT
}
