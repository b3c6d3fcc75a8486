/// <summary>
/// Interface sound cues. INTERFACE_ERROR is passed to SimpleWindowsSpawner.SpawnSimpleWindow as
/// its gui index when an action on the world map is refused, so its value is the world GUI's (0).
/// </summary>
public static class Sounds
{
	public const int INTERFACE_ERROR = 0;
}
