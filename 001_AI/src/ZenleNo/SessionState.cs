namespace ZenleNo
{
	/// <summary>
	/// State of a PBEM session, sent by the server as a byte: still waiting for players to join, or
	/// waiting for the current player's turn.
	/// </summary>
	public enum SessionState : byte
	{
		WAIT_FOR_PLAYERS,
		WAIT_FOR_PLAYER
	}
}
