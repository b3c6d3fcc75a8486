/// <summary>
/// The button a simple window was closed with (SimpleWindowsSpawner.lastAction); the confirming
/// answer is 0 (CityGUI reads it so).
/// </summary>
public enum SimpleWindowAction
{
	YES,
	NO,
	CANCEL,
	CONFIRM
}
