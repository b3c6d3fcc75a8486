namespace ZenleNo
{
	/// <summary>
	/// Kind of account a player logs into the PBEM server with; sent as a byte.
	/// </summary>
	public enum LoginType : byte
	{
		WASTELANDS_INTERACTIVE,
		STEAM
	}
}
