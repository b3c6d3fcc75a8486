/// <summary>
/// Answers of a simple window as read from SimpleWindowsSpawner.lastAction.
/// </summary>
public static class SimpleWindowResult
{
	public const SimpleWindowAction YES = SimpleWindowAction.YES;
}
