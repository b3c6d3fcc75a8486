// Stands in for the game's PBEM server: accounts, sessions and their saves kept in memory, served on loopback to ZenleNo.PBEMClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace PBEM
{
	/// <summary>
	/// The play-by-e-mail server. Each request of the client gets one reply: a type byte, then ASCII
	/// JSON closed by the byte 0xFF (a save comes in as the type byte, its length as a 64-bit number
	/// and the bytes). A connection first logs the game client in (the answer carries the code that
	/// later requests pass back), then a player; saves are kept under a file name that the client
	/// names in a session and fetches again over FTP (FtpPort).
	/// </summary>
	public class PBEMServer
	{
		class Account
		{
			public uint id;
			public string name;
			public string passwordHash;
			public string mail;
			public string[] logins = new string[2]; // by LoginKind
			public ulong createDate;
			public ulong lastActive;
		}

		class Session
		{
			public uint id;
			public string name;
			public string passwordHash;
			public uint creatorId;
			public uint currentPlayerId; // 0 until the slots are full
			public uint lockedBy;        // the player who has claimed the session to join or play, 0 if none
			public uint joinTime;
			public uint turnTime;
			public byte turnSkipCount;
			public byte downloadSaveLimit;
			public long createTime;
			public SessionStateKind state;
			public string save;
			public List<SlotInfo> slots;
		}

		class Connection
		{
			public Socket socket;
			public uint code;      // 0 until the game client has logged in
			public Account player; // null until a player has logged in
		}

		readonly string clientName;
		readonly string clientPasswordHash;
		readonly object gate = new object();
		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<uint, Session> sessions = new Dictionary<uint, Session>();
		readonly Dictionary<string, byte[]> saves = new Dictionary<string, byte[]>();
		readonly HashSet<uint> codes = new HashSet<uint>();
		readonly List<Connection> connections = new List<Connection>();
		readonly List<Thread> threads = new List<Thread>();
		readonly Random random = new Random();
		uint nextPlayerId = 1;
		uint nextSessionId = 1;
		uint nextSave = 1;
		TcpListener[] listeners;
		SaveFtp ftp;

		/// <summary>Port of the PBEM protocol (the client connects to 1234).</summary>
		public int Port { get; private set; }

		/// <summary>Port of the FTP service that hands out the saves (the client fetches from port 21).</summary>
		public int FtpPort { get { return ftp != null ? ftp.Port : 0; } }

		/// <summary>
		/// clientName and clientPassword are what the game client logs in to the server with
		/// (LoginToServerRequest); any other name or password is refused.
		/// </summary>
		public PBEMServer(string clientName, string clientPassword)
		{
			this.clientName = clientName;
			clientPasswordHash = Md5(clientPassword);
		}

		/// <summary>Starts listening on the loopback address; a port of 0 takes a free one (see Port, FtpPort).</summary>
		public void Start(int port = 1234, int ftpPort = 21)
		{
			listeners = Listen(port);
			Port = ((IPEndPoint)listeners[0].LocalEndpoint).Port;
			foreach (TcpListener listener in listeners)
				Run(() => Accept(listener));
			ftp = new SaveFtp(FindSave);
			ftp.Start(ftpPort);
		}

		/// <summary>Stops listening and closes every connection.</summary>
		public void Stop()
		{
			if (listeners != null)
				foreach (TcpListener listener in listeners)
					listener.Stop();
			lock (gate)
			{
				foreach (Connection connection in connections)
					connection.socket.Close();
			}
			if (ftp != null)
				ftp.Stop();
			Thread[] running;
			lock (gate)
				running = threads.ToArray();
			foreach (Thread thread in running)
				thread.Join(5000);
		}

		/// <summary>A listener on 127.0.0.1, and one on ::1 at the same port where the machine has it (localhost may name either).</summary>
		internal static TcpListener[] Listen(int port)
		{
			TcpListener v4 = new TcpListener(IPAddress.Loopback, port);
			v4.Start();
			int taken = ((IPEndPoint)v4.LocalEndpoint).Port;
			if (!Socket.OSSupportsIPv6)
				return new[] { v4 };
			try
			{
				TcpListener v6 = new TcpListener(IPAddress.IPv6Loopback, taken);
				v6.Start();
				return new[] { v4, v6 };
			}
			catch (SocketException)
			{
				return new[] { v4 };
			}
		}

		void Run(ThreadStart work)
		{
			Thread thread = new Thread(work) { IsBackground = true };
			lock (gate)
				threads.Add(thread);
			thread.Start();
		}

		void Accept(TcpListener listener)
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = listener.AcceptSocket();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (InvalidOperationException)
				{
					return;
				}
				Connection connection = new Connection { socket = socket };
				lock (gate)
					connections.Add(connection);
				Run(() => Serve(connection));
			}
		}

		void Serve(Connection connection)
		{
			try
			{
				using (NetworkStream stream = new NetworkStream(connection.socket, true))
				{
					while (true)
					{
						int type = stream.ReadByte();
						if (type < 0)
							break;
						byte[] reply;
						if (type == (byte)Kind.SESSION_SAVE)
						{
							byte[] head = new byte[8];
							stream.ReadExactly(head, 0, 8);
							ulong length = BitConverter.ToUInt64(head, 0);
							if (length > int.MaxValue)
								break;
							byte[] data = new byte[length];
							stream.ReadExactly(data, 0, data.Length);
							lock (gate)
								reply = StoreSave(connection, data);
						}
						else
						{
							MemoryStream json = new MemoryStream();
							int b;
							while ((b = stream.ReadByte()) != (byte)Kind.JSON_END)
							{
								if (b < 0)
									return;
								json.WriteByte((byte)b);
							}
							string text = Encoding.ASCII.GetString(json.ToArray());
							try
							{
								lock (gate)
									reply = Handle(connection, (Kind)type, text);
							}
							catch (JsonException e)
							{
								reply = General(Code.INTERNAL_SERVER_ERROR, 0, e.Message);
							}
						}
						stream.Write(reply, 0, reply.Length);
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (SocketException)
			{
			}
			finally
			{
				connection.socket.Close();
				lock (gate)
					connections.Remove(connection);
			}
		}

		byte[] Handle(Connection connection, Kind type, string json)
		{
			switch (type)
			{
				case Kind.PING_CHECK:
					return General(Code.OK, 0, null);
				case Kind.LOGIN_TO_SERVER:
					return LoginToServer(connection, JsonConvert.DeserializeObject<LoginToServerRequest>(json));
				case Kind.PLAYER_REGISTRATION:
					return Register(connection, JsonConvert.DeserializeObject<PlayerRegistrationRequest>(json));
				case Kind.PLAYER_AUTHORIZE:
					return LoginPlayer(connection, JsonConvert.DeserializeObject<LoginPlayerToGameServerRequest>(json));
				case Kind.SESSION_LIST_REQUEST:
					return SessionList(connection, JsonConvert.DeserializeObject<GeneralRequestPacket>(json));
				case Kind.SESSION_DETAIL_REQUEST:
					return SessionDetail(connection, JsonConvert.DeserializeObject<GeneralRequestPacket>(json));
				case Kind.SESSION_NEW:
					return NewSession(connection, JsonConvert.DeserializeObject<NewSessionPacket>(json));
				case Kind.SESSION_LOCK:
					return LockSession(connection, JsonConvert.DeserializeObject<GeneralRequestPacket>(json));
				case Kind.SESSION_JOIN:
					return JoinSession(connection, JsonConvert.DeserializeObject<JoinSessionPacket>(json));
				case Kind.SESSION_UPDATE:
					return UpdateSession(connection, JsonConvert.DeserializeObject<UpdateSessionPacket>(json));
				case Kind.SESSION_UNLOCK:
					return UnlockSession(connection, JsonConvert.DeserializeObject<GeneralRequestPacket>(json));
				default:
					return General(Code.INTERNAL_SERVER_ERROR, 0, "unknown request " + (byte)type);
			}
		}

		#region requests

		byte[] LoginToServer(Connection connection, LoginToServerRequest request)
		{
			if (request == null || request.userName != clientName)
				return General(Code.USER_DOESNT_EXISTS, 0, null);
			if (!SameHash(request.passwordHash, clientPasswordHash))
				return General(Code.WRONG_PASSWORD, 0, null);
			if (connection.code != 0)
				codes.Remove(connection.code);
			uint code;
			do
				code = (uint)random.Next(1, int.MaxValue);
			while (!codes.Add(code));
			connection.code = code;
			connection.player = null;
			return General(Code.OK, code, null);
		}

		byte[] Register(Connection connection, PlayerRegistrationRequest request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode))
				return General(Code.WRONG_SESSION_ID, 0, null);
			if (request.loginType > (byte)LoginKind.STEAM)
				return General(Code.INTERNAL_SERVER_ERROR, 0, "unknown login type");
			if (accounts.Any(a => SameName(a.name, request.dorvoNorLogin) || SameName(a.logins[request.loginType], request.playerLogin)))
				return General(Code.USER_EXISTS, 0, null);
			if (!string.IsNullOrEmpty(request.mailAddress) && accounts.Any(a => SameName(a.mail, request.mailAddress)))
				return General(Code.EMAIL_EXISTS, 0, null);
			Account account = new Account
			{
				id = nextPlayerId++,
				name = request.dorvoNorLogin,
				passwordHash = request.passwordHash,
				mail = request.mailAddress,
				createDate = Now()
			};
			account.logins[request.loginType] = request.playerLogin;
			account.logins[(int)LoginKind.WASTELANDS_INTERACTIVE] = request.dorvoNorLogin;
			accounts.Add(account);
			return General(Code.OK, account.id, null);
		}

		byte[] LoginPlayer(Connection connection, LoginPlayerToGameServerRequest request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode))
				return General(Code.WRONG_SESSION_ID, 0, null);
			if (request.loginType > (byte)LoginKind.STEAM)
				return General(Code.INTERNAL_SERVER_ERROR, 0, "unknown login type");
			Account account = accounts.FirstOrDefault(a => SameName(a.logins[request.loginType], request.playerLogin));
			if (account == null)
				return General(Code.USER_DOESNT_EXISTS, 0, null);
			// A Steam login names the platform's user id, for which the client sends no password (it
			// hashes an empty one); an account's own login must give its password.
			if (request.loginType == (byte)LoginKind.WASTELANDS_INTERACTIVE && !SameHash(request.passwordHash, account.passwordHash))
				return General(Code.WRONG_PASSWORD, 0, null);
			account.lastActive = Now();
			connection.player = account;
			FullPlayerInfo info = new FullPlayerInfo
			{
				id = account.id,
				name = account.name,
				mail = account.mail,
				createDate = account.createDate,
				lastActive = account.lastActive,
				accounts = account.logins.Select(l => l != null).ToArray()
			};
			return Packet(Kind.PLAYER_DETAIL_INFO, info);
		}

		byte[] StoreSave(Connection connection, byte[] data)
		{
			if (connection.code == 0 || connection.player == null)
				return General(Code.WRONG_SESSION_ID, 0, null);
			string name = "save_" + nextSave++ + ".sav";
			saves[name] = data;
			return General(Code.OK, (uint)data.Length, name);
		}

		byte[] SessionList(Connection connection, GeneralRequestPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode))
				return General(Code.WRONG_SESSION_ID, 0, null);
			SessionListResponse response = new SessionListResponse
			{
				authorizationCode = connection.code,
				sessions = sessions.Values.OrderBy(s => s.id).Select(s => new SessionDesc
				{
					sessionId = s.id,
					isLocked = !string.IsNullOrEmpty(s.passwordHash),
					sessionName = s.name,
					creatorInfo = PlayerInfo(s.creatorId),
					currentPlayerInfo = PlayerInfo(s.currentPlayerId),
					freeSlotCount = FreeSlots(s),
					slotCount = (byte)s.slots.Count,
					sessionState = (byte)s.state
				}).ToArray()
			};
			return Packet(Kind.SESSION_LIST_RESPONSE, response);
		}

		byte[] SessionDetail(Connection connection, GeneralRequestPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode))
				return General(Code.WRONG_SESSION_ID, 0, null);
			Session session;
			if (!sessions.TryGetValue(request.numericalInfo, out session))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such session");
			return Packet(Kind.SESSION_DETAIL_RESPONSE, new SessionInfoPacket { authorizationCode = connection.code, sessionDetail = Info(session, false) });
		}

		byte[] NewSession(Connection connection, NewSessionPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode) || connection.player == null)
				return General(Code.WRONG_SESSION_ID, 0, null);
			FullSessionDetail detail = request.sessionDetail;
			if (detail == null || detail.ftpLink == null || !saves.ContainsKey(detail.ftpLink))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such save");
			Session session = new Session
			{
				id = nextSessionId++,
				name = detail.name,
				passwordHash = detail.passwordHash,
				creatorId = connection.player.id,
				joinTime = detail.joinTime,
				turnTime = detail.turnTime,
				turnSkipCount = detail.turnSkipCount,
				downloadSaveLimit = detail.downloadSaveLimit,
				createTime = (long)Now(),
				save = detail.ftpLink,
				slots = (detail.slots ?? new SlotInfo[0]).Select(s => new SlotInfo { orderId = s.orderId, playerId = s.playerId, state = s.state }).ToList()
			};
			UpdateState(session);
			sessions.Add(session.id, session);
			return General(Code.OK, session.id, null);
		}

		/// <summary>
		/// Claims a session for the player: to join it while it has a free slot that the player does not
		/// already hold, or to play it when it is the player's turn. The answer names the save to fetch.
		/// </summary>
		byte[] LockSession(Connection connection, GeneralRequestPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode) || connection.player == null)
				return General(Code.WRONG_SESSION_ID, 0, null);
			Session session;
			if (!sessions.TryGetValue(request.numericalInfo, out session))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such session");
			uint player = connection.player.id;
			if (session.lockedBy != 0 && session.lockedBy != player)
				return General(Code.INTERNAL_SERVER_ERROR, 0, "session claimed by another player");
			bool canJoin = session.state == SessionStateKind.WAIT_FOR_PLAYERS && FreeSlots(session) > 0 && !session.slots.Any(s => s.playerId == player);
			bool canPlay = session.state == SessionStateKind.WAIT_FOR_PLAYER && session.currentPlayerId == player;
			if (!canJoin && !canPlay)
				return General(Code.INTERNAL_SERVER_ERROR, 0, "session not open to this player");
			session.lockedBy = player;
			return Packet(Kind.SESSION_DETAIL_RESPONSE, new SessionInfoPacket { authorizationCode = connection.code, sessionDetail = Info(session, true) });
		}

		/// <summary>The player who claimed the session takes a free slot; the save sent with it becomes the session's save.</summary>
		byte[] JoinSession(Connection connection, JoinSessionPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode) || connection.player == null)
				return General(Code.WRONG_SESSION_ID, 0, null);
			Session session;
			if (!sessions.TryGetValue(request.sessionId, out session))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such session");
			uint player = connection.player.id;
			if (session.lockedBy != player || session.state != SessionStateKind.WAIT_FOR_PLAYERS)
				return General(Code.INTERNAL_SERVER_ERROR, 0, "session not claimed by this player");
			SlotInfo slot = request.slot == null ? null : session.slots.FirstOrDefault(s => s.orderId == request.slot.orderId && s.state == (byte)SlotKind.FREE);
			if (slot == null || session.slots.Any(s => s.playerId == player))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "slot not free");
			if (request.saveFileName == null || !saves.ContainsKey(request.saveFileName))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such save");
			slot.playerId = player;
			slot.state = (byte)SlotKind.PLAYER;
			session.save = request.saveFileName;
			session.lockedBy = 0;
			UpdateState(session);
			return General(Code.OK, session.id, null);
		}

		/// <summary>The player whose turn it was sends the session's new save: the turn goes to the next slot's player, and the session is free again.</summary>
		byte[] UpdateSession(Connection connection, UpdateSessionPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode) || connection.player == null)
				return General(Code.WRONG_SESSION_ID, 0, null);
			Session session;
			if (!sessions.TryGetValue(request.sessionId, out session))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such session");
			uint player = connection.player.id;
			if (session.state != SessionStateKind.WAIT_FOR_PLAYER || session.currentPlayerId != player || (session.lockedBy != 0 && session.lockedBy != player))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "not this player's turn");
			if (request.saveFileName == null || !saves.ContainsKey(request.saveFileName))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such save");
			List<SlotInfo> players = session.slots.Where(s => s.playerId != 0).OrderBy(s => s.orderId).ToList();
			int at = players.FindIndex(s => s.playerId == player);
			session.currentPlayerId = players[(at + 1) % players.Count].playerId;
			session.save = request.saveFileName;
			session.lockedBy = 0;
			return General(Code.OK, session.id, null);
		}

		byte[] UnlockSession(Connection connection, GeneralRequestPacket request)
		{
			if (request == null || !Authorized(connection, request.authorizationCode) || connection.player == null)
				return General(Code.WRONG_SESSION_ID, 0, null);
			Session session;
			if (!sessions.TryGetValue(request.numericalInfo, out session))
				return General(Code.INTERNAL_SERVER_ERROR, 0, "no such session");
			if (session.lockedBy != 0 && session.lockedBy != connection.player.id)
				return General(Code.INTERNAL_SERVER_ERROR, 0, "session claimed by another player");
			session.lockedBy = 0;
			return General(Code.OK, session.id, null);
		}

		#endregion

		#region state

		bool Authorized(Connection connection, uint code)
		{
			return connection.code != 0 && connection.code == code;
		}

		/// <summary>Once no slot is free the game runs: the player of the first slot has the turn.</summary>
		static void UpdateState(Session session)
		{
			if (FreeSlots(session) > 0)
			{
				session.state = SessionStateKind.WAIT_FOR_PLAYERS;
				return;
			}
			if (session.state == SessionStateKind.WAIT_FOR_PLAYERS || session.currentPlayerId == 0)
			{
				SlotInfo first = session.slots.OrderBy(s => s.orderId).FirstOrDefault();
				session.currentPlayerId = first != null ? first.playerId : 0;
			}
			session.state = SessionStateKind.WAIT_FOR_PLAYER;
		}

		static byte FreeSlots(Session session)
		{
			return (byte)session.slots.Count(s => s.state == (byte)SlotKind.FREE);
		}

		ShortPlayerInfo PlayerInfo(uint id)
		{
			if (id == 0)
				return null;
			Account account = accounts.FirstOrDefault(a => a.id == id);
			return new ShortPlayerInfo { playerId = id, playerName = account != null ? account.name : null };
		}

		ShortSessionInfo Info(Session session, bool withSave)
		{
			return new ShortSessionInfo
			{
				id = session.id,
				name = session.name,
				isLocked = !string.IsNullOrEmpty(session.passwordHash),
				freeSlotCount = FreeSlots(session),
				slotCount = (byte)session.slots.Count,
				creatorInfo = PlayerInfo(session.creatorId),
				currentPlayerInfo = PlayerInfo(session.currentPlayerId),
				joinTime = session.joinTime,
				turnTime = session.turnTime,
				turnSkipCount = session.turnSkipCount,
				downloadSaveLimit = session.downloadSaveLimit,
				createTime = session.createTime,
				state = (byte)session.state,
				ftpLink = withSave ? session.save : null,
				slots = session.slots.Select(s => new SlotInfo { orderId = s.orderId, playerId = s.playerId, state = s.state }).ToArray()
			};
		}

		byte[] FindSave(string name)
		{
			lock (gate)
			{
				byte[] data;
				return saves.TryGetValue(name, out data) ? data : null;
			}
		}

		#endregion

		#region packets

		static byte[] General(Code code, uint info, string text)
		{
			return Packet(Kind.GENERAL_RESPONSE, new GeneralResponsePacket { messageCode = (uint)code, additionalInfo = info, additionalText = text });
		}

		/// <summary>Type byte, the body as ASCII JSON (other characters escaped), the closing byte.</summary>
		static byte[] Packet(Kind type, object body)
		{
			string json = JsonConvert.SerializeObject(body, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
			byte[] text = Encoding.ASCII.GetBytes(json);
			byte[] packet = new byte[text.Length + 2];
			packet[0] = (byte)type;
			text.CopyTo(packet, 1);
			packet[packet.Length - 1] = (byte)Kind.JSON_END;
			return packet;
		}

		/// <summary>MD5 as upper-case hex, as the client hashes its passwords.</summary>
		static string Md5(string text)
		{
			byte[] hash = MD5.HashData(Encoding.ASCII.GetBytes(text ?? string.Empty));
			return Convert.ToHexString(hash);
		}

		static bool SameHash(string a, string b)
		{
			return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		static bool SameName(string a, string b)
		{
			return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		static ulong Now()
		{
			return (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		#endregion
	}
}
