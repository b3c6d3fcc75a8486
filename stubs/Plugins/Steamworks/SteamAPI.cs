// Stands in for Steamworks.NET's SteamAPI: no Steam client is here, so the API never comes up.
namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>False: there is no running Steam client to connect to.</summary>
		public static bool Init()
		{
			return false;
		}
	}
}
