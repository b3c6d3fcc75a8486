/// <summary>
/// The build version the game reports (the first line of the "version" text resource, or an
/// empty string without it), as the save files also record it.
/// </summary>
public static class VersionCheck
{
	public static string Version
	{
		get
		{
			return SaveLoadManager.Version;
		}
	}
}
