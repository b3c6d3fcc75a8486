// Stands in for Steamworks.NET's SteamApps: no Steam client is here, so no DLC is installed.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamApps
	{
		static readonly HashSet<AppId_t> installedForTest = new HashSet<AppId_t>();

		/// <summary>False for every DLC, except one that a test has itself marked installed.</summary>
		public static bool BIsDlcInstalled(AppId_t appID)
		{
			return installedForTest.Contains(appID);
		}

		/// <summary>For tests only: the game never calls this, so in the game every DLC stays not installed.</summary>
		public static void SetDlcInstalledForTest(AppId_t appID, bool installed)
		{
			if (installed)
			{
				installedForTest.Add(appID);
			}
			else
			{
				installedForTest.Remove(appID);
			}
		}
	}
}
