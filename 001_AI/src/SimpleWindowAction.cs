/// <summary>
/// The button a simple window was closed with (SimpleWindowsSpawner.lastAction).
/// </summary>
public enum SimpleWindowAction
{
	CONFIRM,
	YES,
	NO,
	CANCEL
}
