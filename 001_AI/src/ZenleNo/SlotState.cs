namespace ZenleNo
{
	/// <summary>
	/// State of a player slot in a PBEM session, sent as a byte.
	/// </summary>
	public enum SlotState : byte
	{
		FREE,
		PLAYER,
		MAIN_PLAYER
	}
}
