// Stands in for the game's PBEM server: the packets it reads and writes, with the field names of the client's JSON (ZenleNo.cs).
namespace PBEM
{
	/// <summary>First byte of each packet, as the client numbers them (ZenleNo.PackageType).</summary>
	internal enum Kind : byte
	{
		GENERAL_RESPONSE = 0,
		LOGIN_TO_SERVER = 1,
		PLAYER_AUTHORIZE = 2,
		PLAYER_REGISTRATION = 3,
		SESSION_LIST_REQUEST = 4,
		SESSION_LIST_RESPONSE = 5,
		SESSION_DETAIL_REQUEST = 6,
		SESSION_DETAIL_RESPONSE = 7,
		SESSION_NEW = 8,
		SESSION_LOCK = 9,
		SESSION_JOIN = 10,
		SESSION_SAVE = 11,
		PLAYER_DETAIL_INFO = 13,
		SESSION_UNLOCK = 14,
		PING_CHECK = 15,
		SESSION_UPDATE = 16,
		JSON_END = 0xFF
	}

	/// <summary>Result codes of a general response (ZenleNo.GeneralErrorCode).</summary>
	internal enum Code : uint
	{
		OK = 0,
		INTERNAL_SERVER_ERROR,
		WRONG_SESSION_ID,
		WRONG_PASSWORD,
		USER_DOESNT_EXISTS,
		USER_EXISTS,
		EMAIL_EXISTS
	}

	/// <summary>Account kinds (ZenleNo.LoginType), the index of FullPlayerInfo.accounts.</summary>
	internal enum LoginKind : byte
	{
		WASTELANDS_INTERACTIVE = 0,
		STEAM = 1
	}

	/// <summary>Session states (ZenleNo.SessionState).</summary>
	internal enum SessionStateKind : byte
	{
		WAIT_FOR_PLAYERS = 0,
		WAIT_FOR_PLAYER = 1
	}

	/// <summary>Slot states (ZenleNo.SlotState).</summary>
	internal enum SlotKind : byte
	{
		FREE = 0,
		PLAYER = 1,
		MAIN_PLAYER = 2
	}

	internal class GeneralResponsePacket
	{
		public uint messageCode;
		public uint additionalInfo;
		public string additionalText;
	}

	internal class GeneralRequestPacket
	{
		public uint authorizationCode;
		public uint numericalInfo;
		public string textInfo;
	}

	internal class LoginToServerRequest
	{
		public string userName;
		public string passwordHash;
	}

	internal class LoginPlayerToGameServerRequest
	{
		public uint authorizationCode;
		public byte loginType;
		public string playerLogin;
		public string passwordHash;
		public byte gameID;
		public byte gameVersion;
	}

	internal class PlayerRegistrationRequest
	{
		public uint authorizationCode;
		public string dorvoNorLogin;
		public string passwordHash;
		public byte loginType;
		public string playerLogin;
		public string mailAddress;
	}

	internal class ShortPlayerInfo
	{
		public uint playerId;
		public string playerName;
	}

	internal class FullPlayerInfo
	{
		public uint id;
		public string name;
		public string mail;
		public ulong createDate;
		public ulong lastActive;
		public bool[] accounts;
	}

	internal class SlotInfo
	{
		public byte orderId;
		public uint playerId;
		public byte state;
	}

	internal class SessionDesc
	{
		public uint sessionId;
		public bool isLocked;
		public string sessionName;
		public ShortPlayerInfo creatorInfo;
		public ShortPlayerInfo currentPlayerInfo;
		public byte freeSlotCount;
		public byte slotCount;
		public byte sessionState;
	}

	internal class SessionListResponse
	{
		public uint authorizationCode;
		public SessionDesc[] sessions;
	}

	internal class ShortSessionInfo
	{
		public uint id;
		public string name;
		public bool isLocked;
		public byte freeSlotCount;
		public byte slotCount;
		public ShortPlayerInfo creatorInfo;
		public ShortPlayerInfo currentPlayerInfo;
		public uint joinTime;
		public uint turnTime;
		public byte turnSkipCount;
		public byte downloadSaveLimit;
		public long createTime;
		public byte state;
		public string ftpLink;
		public SlotInfo[] slots;
	}

	/// <summary>A new session as the client sends it: the short info plus the join password's hash.</summary>
	internal class FullSessionDetail : ShortSessionInfo
	{
		public string passwordHash;
	}

	internal class SessionInfoPacket
	{
		public uint authorizationCode;
		public ShortSessionInfo sessionDetail;
	}

	internal class NewSessionPacket
	{
		public uint authorizationCode;
		public FullSessionDetail sessionDetail;
	}

	internal class JoinSessionPacket
	{
		public uint authorizationCode;
		public uint sessionId;
		public SlotInfo slot;
		public string saveFileName;
	}

	internal class UpdateSessionPacket
	{
		public uint authorizationCode;
		public uint sessionId;
		public string saveFileName;
	}
}
