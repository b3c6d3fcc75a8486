namespace ZenleNo
{
	/// <summary>
	/// Result code of a PBEM server reply (GeneralResponsePacket.messageCode) or of a connect. OK and
	/// NO_ERROR are the same code.
	/// </summary>
	public enum GeneralErrorCode
	{
		NO_ERROR = 0,
		OK = NO_ERROR,
		INTERNAL_SERVER_ERROR,
		WRONG_SESSION_ID,
		WRONG_PASSWORD,
		USER_DOESNT_EXISTS,
		USER_EXISTS,
		EMAIL_EXISTS
	}
}
