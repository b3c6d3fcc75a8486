/// <summary>
/// The gaming platform's API (Steamworks): started on first use; Initialized tells whether it
/// came up, and the ownership checks (DLCManager) ask the platform only then.
/// </summary>
public static class GamingPlatformManager
{
	private static bool tried = false;
	private static bool initialized = false;

	public static bool Initialized
	{
		get
		{
			if (!tried)
			{
				tried = true;
				initialized = Steamworks.SteamAPI.Init();
			}
			return initialized;
		}
	}
}
