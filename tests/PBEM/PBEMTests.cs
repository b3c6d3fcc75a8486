using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PBEM;
using Xunit;
using ZenleNo;

namespace Tests.PBEM
{
    /// <summary>
    /// The play-by-e-mail job through the game's own client (ZenleNo.PBEMClient, called as
    /// UnityPBEMClient calls it) against the server's stand-in, started here on free loopback ports.
    /// </summary>
    [Collection("Game")]
    public class PBEMTests : IDisposable
    {
        const int Wait = 15000;

        readonly PBEMServer server = new PBEMServer("game_client", "<SERVER_PASSWORD>");
        // What the client hands back: connect results, replies, exceptions and timeouts, in order.
        readonly BlockingCollection<object> answers = new BlockingCollection<object>();

        public PBEMTests()
        {
            server.Start(0, 0);
            PBEMClient.Init(e => answers.Add(e), log => { });
        }

        public void Dispose()
        {
            PBEMClient.Disconnect();
            server.Stop();
        }

        object Next()
        {
            object answer;
            Assert.True(answers.TryTake(out answer, Wait), "no answer within " + Wait + " ms");
            if (answer is Exception)
                throw new Xunit.Sdk.XunitException("the client failed: " + answer);
            return answer;
        }

        T Ask<T>(Action<PBEMClient.OnReceive, PBEMClient.OnReceiveTimeout> request)
        {
            request((data, type) => answers.Add(data), () => answers.Add(new TimeoutException("receive timeout")));
            return Assert.IsType<T>(Next());
        }

        GeneralErrorCode Code(Action<PBEMClient.OnReceive, PBEMClient.OnReceiveTimeout> request)
        {
            return Ask<GeneralResponsePacket>(request).MessageCode;
        }

        /// <summary>Connects and logs the game client in, as the lobby does; returns the code that later requests pass.</summary>
        uint Connect()
        {
            PBEMClient.Connect("localhost", server.Port, err => answers.Add(err));
            Assert.Equal(GeneralErrorCode.OK, Assert.IsType<GeneralErrorCode>(Next()));
            GeneralResponsePacket login = Ask<GeneralResponsePacket>((r, t) => PBEMClient.LoginToServer(r, t));
            Assert.Equal(GeneralErrorCode.OK, login.MessageCode);
            return login.additionalInfo;
        }

        /// <summary>Fetches a save as PBEMLobbyPanel.LockSessionCallback does, at the stand-in's FTP port.</summary>
        byte[] Fetch(string ftpLink)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://localhost:" + server.FtpPort + "/" + ftpLink);
            request.Timeout = Wait;
            request.ReadWriteTimeout = Wait;
            using (WebResponse response = request.GetResponse())
            using (MemoryStream copy = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(copy);
                return copy.ToArray();
            }
        }

        static byte[] Save(int length, int seed)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * seed + seed)).ToArray();
        }

        [Fact]
        public void APlayerCreatesAGameAndTheNextFetchesItsSaveJoinsAndHandsTheTurnBack()
        {
            // Alice registers as the lobby does (her Steam id and a login of her own), is logged in by
            // her Steam id, uploads her save and creates a session with one free slot.
            uint code = Connect();
            Assert.Equal(GeneralErrorCode.OK, Code((r, t) => PBEMClient.PlayerRegistration(code, LoginType.STEAM, "alice", "1001", "a-secret", "alice@example.org", r, t)));
            FullPlayerInfo alice = Ask<FullPlayerInfo>((r, t) => PBEMClient.LoginPlayerToGameServer(code, LoginType.STEAM, "1001", string.Empty, GameType.WOM, 0, r, t));
            Assert.Equal("alice", alice.name);
            byte[] aliceSave = Save(3000, 3);
            GeneralResponsePacket saved = Ask<GeneralResponsePacket>((r, t) => PBEMClient.SendSave(new MemoryStream(aliceSave), r, t));
            Assert.Equal(GeneralErrorCode.OK, saved.MessageCode);
            FullSessionDetail detail = new FullSessionDetail
            {
                name = "Duel",
                slotCount = 2,
                freeSlotCount = 1,
                creatorInfo = new ShortPlayerInfo { playerId = alice.id, playerName = alice.name },
                slots = new[]
                {
                    new SlotInfo { orderId = 0, playerId = alice.id, State = SlotState.MAIN_PLAYER },
                    new SlotInfo { orderId = 1, State = SlotState.FREE }
                }
            };
            GeneralResponsePacket created = Ask<GeneralResponsePacket>((r, t) => PBEMClient.SendNewSession(code, detail, saved.additionalText, r, t));
            Assert.Equal(GeneralErrorCode.OK, created.MessageCode);
            uint session = created.additionalInfo;
            SessionDesc listed = Assert.Single(Ask<SessionListResponse>((r, t) => PBEMClient.GetSessionList(code, r, t)).sessions);
            Assert.Equal("Duel", listed.sessionName);
            Assert.Equal(SessionState.WAIT_FOR_PLAYERS, listed.SessionState);
            Assert.Equal(1, listed.freeSlotCount);
            PBEMClient.Disconnect();

            // Bob logs in with his login and password, claims the session, fetches Alice's save, sends
            // his own and joins: the slots are full and the turn is Alice's.
            code = Connect();
            Assert.Equal(GeneralErrorCode.OK, Code((r, t) => PBEMClient.PlayerRegistration(code, LoginType.STEAM, "bob", "1002", "b-secret", "bob@example.org", r, t)));
            FullPlayerInfo bob = Ask<FullPlayerInfo>((r, t) => PBEMClient.LoginPlayerToGameServer(code, LoginType.WASTELANDS_INTERACTIVE, "bob", "b-secret", GameType.WOM, 0, r, t));
            ShortSessionInfo claimed = Ask<SessionInfoPacket>((r, t) => PBEMClient.LockSession(code, session, r, t)).sessionDetail;
            Assert.True(claimed.CanJoin(bob.id));
            Assert.Equal(aliceSave, Fetch(claimed.ftpLink));
            byte[] bobSave = Save(1500, 7);
            saved = Ask<GeneralResponsePacket>((r, t) => PBEMClient.SendSave(new MemoryStream(bobSave), r, t));
            Assert.Equal(GeneralErrorCode.OK, saved.MessageCode);
            Assert.Equal(GeneralErrorCode.OK, Code((r, t) => PBEMClient.JoinSession(code, session, new SlotInfo { playerId = bob.id, orderId = 1 }, saved.additionalText, r, t)));
            ShortSessionInfo joined = Ask<SessionInfoPacket>((r, t) => PBEMClient.GetSessionDetail(code, session, r, t)).sessionDetail;
            Assert.Equal(SessionState.WAIT_FOR_PLAYER, joined.State);
            Assert.Equal(0, joined.freeSlotCount);
            Assert.Equal(bob.id, joined.slots[1].playerId);
            Assert.True(joined.CanPlay(alice.id));
            Assert.False(joined.CanPlay(bob.id));
            PBEMClient.Disconnect();

            // Alice claims her turn and gets Bob's save.
            code = Connect();
            Ask<FullPlayerInfo>((r, t) => PBEMClient.LoginPlayerToGameServer(code, LoginType.WASTELANDS_INTERACTIVE, "alice", "a-secret", GameType.WOM, 0, r, t));
            claimed = Ask<SessionInfoPacket>((r, t) => PBEMClient.LockSession(code, session, r, t)).sessionDetail;
            Assert.Equal(bobSave, Fetch(claimed.ftpLink));
            Assert.Equal(GeneralErrorCode.OK, Code((r, t) => PBEMClient.UnLockSession(code, session, r, t)));

            // Alice plays her turn and sends it (UnityPBEMClient's CALL_SEND_SAVE_UPDATE, then
            // CALL_UPDATE_SESSION): the turn is Bob's, and his claim fetches her turn's save.
            Ask<SessionInfoPacket>((r, t) => PBEMClient.LockSession(code, session, r, t));
            byte[] turnSave = Save(2000, 5);
            saved = Ask<GeneralResponsePacket>((r, t) => PBEMClient.SendSave(new MemoryStream(turnSave), r, t));
            Assert.Equal(GeneralErrorCode.OK, Code((r, t) => PBEMClient.UpdateSession(code, session, saved.additionalText, r, t)));
            ShortSessionInfo sent = Ask<SessionInfoPacket>((r, t) => PBEMClient.GetSessionDetail(code, session, r, t)).sessionDetail;
            Assert.True(sent.CanPlay(bob.id));
            // No longer her turn: a second update is refused.
            Assert.NotEqual(GeneralErrorCode.OK, Code((r, t) => PBEMClient.UpdateSession(code, session, saved.additionalText, r, t)));
            PBEMClient.Disconnect();
            code = Connect();
            Ask<FullPlayerInfo>((r, t) => PBEMClient.LoginPlayerToGameServer(code, LoginType.WASTELANDS_INTERACTIVE, "bob", "b-secret", GameType.WOM, 0, r, t));
            claimed = Ask<SessionInfoPacket>((r, t) => PBEMClient.LockSession(code, session, r, t)).sessionDetail;
            Assert.Equal(turnSave, Fetch(claimed.ftpLink));
        }

        [Fact]
        public void AConnectionThatTheServerClosesBeforeItsReplyEndsTheRequestAsATimeout()
        {
            // A server that reads the request and hangs up: the request ends at once, as a timeout,
            // rather than waiting with no answer.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                PBEMClient.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, err => answers.Add(err));
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    Assert.Equal(GeneralErrorCode.OK, Assert.IsType<GeneralErrorCode>(Next()));
                    PBEMClient.LoginToServer((data, type) => answers.Add(data), () => answers.Add(new TimeoutException("receive timeout")));
                    Assert.True(peer.GetStream().Read(new byte[1024], 0, 1024) > 0);
                }
                object answer;
                Assert.True(answers.TryTake(out answer, Wait), "no answer within " + Wait + " ms");
                Assert.IsType<TimeoutException>(answer);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            uint code = Connect();
            Assert.Equal(GeneralErrorCode.OK, Code((r, t) => PBEMClient.PlayerRegistration(code, LoginType.STEAM, "carol", "1003", "c-secret", "carol@example.org", r, t)));
            Assert.Equal(GeneralErrorCode.WRONG_PASSWORD, Code((r, t) => PBEMClient.LoginPlayerToGameServer(code, LoginType.WASTELANDS_INTERACTIVE, "carol", "guess", GameType.WOM, 0, r, t)));
            // Refused, the connection has no player: the server takes no save from it.
            Assert.NotEqual(GeneralErrorCode.OK, Code((r, t) => PBEMClient.SendSave(new MemoryStream(Save(10, 1)), r, t)));
            Assert.Equal("carol", Ask<FullPlayerInfo>((r, t) => PBEMClient.LoginPlayerToGameServer(code, LoginType.WASTELANDS_INTERACTIVE, "carol", "c-secret", GameType.WOM, 0, r, t)).name);
        }
    }
}
