/// <summary>
/// The kind of work a progress marker counts down; a marker holds one slot per value.
/// </summary>
public enum WorkProgressEnum
{
	ROAD,
	CORRUPT,
	PURIFY,
	SIPHON,
	OTHER
}
