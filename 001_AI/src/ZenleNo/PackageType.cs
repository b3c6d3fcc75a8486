namespace ZenleNo
{
	/// <summary>
	/// First byte of a packet to or from the PBEM server, naming the packet's type. BINARY_DATA (0) is
	/// also the general reply; JSON_END closes a JSON packet, so it is a byte that ASCII JSON text never
	/// holds.
	/// </summary>
	public enum PackageType : byte
	{
		BINARY_DATA = 0,
		C_LOGIN_TO_SERVER_PACKET,
		C_GAME_PLAYER_AUTHORIZATE_PACKET,
		C_GAME_PLAYER_REGISTRATION_PACKET,
		C_SESSION_LIST_REQUEST_PACKET,
		R_SESSION_LIST_RESPONCE_PACKET,
		C_SESSION_DETAIL_REQUEST_PACKET,
		R_SESSION_DETAIL_REQUEST_PACKET,
		C_SESSION_NEW_PACKET,
		C_SESSION_LOCK_PACKET,
		C_SESSION_JOIN_PACKET,
		C_SESSION_SAVE_PACKET,
		C_PLAYER_DETAIL_REQUEST_PACKET,
		R_PLAYER_DETAIL_INFO_PACKET,
		C_SESSION_UNLOCK_PACKET,
		PING_CHECK,
		JSON_END = 0xFF
	}
}
