/// <summary>
/// Answers of a window by the colour of its button, as read from SimpleWindowsSpawner.lastAction:
/// the blue button is the one that agrees (yes).
/// </summary>
public static class WindowResult
{
	public const SimpleWindowAction WR_BLUE = SimpleWindowAction.YES;
}
