using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PBEM;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Play by e-mail through the program: the server's stand-in runs here on the ports the game's
    /// client names (localhost:1234, FTP 21), so only one such run at a time.
    /// </summary>
    [Collection("HostPBEM")]
    public class PBEMHostTests
    {
        static readonly TimeSpan Patience = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Sends the commands again (with frames: the network takes real time) until the host prints
        /// the text once more than before.
        /// </summary>
        static void Until(HostRun host, string commands, string text)
        {
            int seen = Count(host.Output, text);
            Stopwatch watch = Stopwatch.StartNew();
            while (Count(host.Output, text) <= seen)
            {
                Assert.True(watch.Elapsed < Patience, "the host did not show '" + text + "':\n" + host.Output + host.Errors);
                host.Send("frames 100\n" + commands + "labels\n");
                Thread.Sleep(300);
            }
        }

        static int Count(string text, string part)
        {
            int n = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal)) n++;
            return n;
        }

        /// <summary>The new player registers in the popup the lobby opens for an unknown player.</summary>
        static void Register(HostRun host, string login)
        {
            host.Send("click MainGUIPBEMButton\n");
            Until(host, "type login " + login + "\n", "pbemRegisterPopup/login/Label: " + login);
            host.Send("type password pw\ntype rpassword pw\ntype email " + login + "@example.org\nclick PBEMRegisterButton\n");
            // The lobby shows no sign of the login that follows (a new server lists no game): time for it.
            Thread.Sleep(2000);
            host.Send("frames 300\n");
        }

        [Fact]
        public void AGameIsCreatedJoinedAndPlayed()
        {
            PBEMServer server = new PBEMServer("game_client", "<SERVER_PASSWORD>");
            try
            {
                server.Start(1234, 21);
            }
            catch (SocketException e)
            {
                server.Stop();
                Assert.Fail("the PBEM server's ports (1234, FTP 21) are taken, or need root: " + e.Message);
            }
            string alice = Path.Combine(Path.GetTempPath(), "pbem-alice-" + Guid.NewGuid().ToString("N"));
            string bob = Path.Combine(Path.GetTempPath(), "pbem-bob-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Alice registers and creates a game from the hot-seat panel with a free slot; it is
                // sent as Duel and listed.
                using (HostRun host = new HostRun(alice))
                {
                    Register(host, "alice");
                    host.Send("frames 300\nclick PBEMCreateButton\nclick HotSeatLordsTab\nclick LordsSlot2\nclick LordsSlot2\nframes 5\nclick HotSeatDone\n");
                    Until(host, "type nameInput Duel\n", "pbemSendGamePopup/nameInput/Label: Duel");
                    host.Send("click PBEMSendGameButton\n");
                    Until(host, "click PBEMRefreshButton\nframes 100\n", "10000/sessionState: pbem_ss_WAIT_FOR_PLAYERS\n");
                }
                // Bob registers, joins Duel with a lord of his own and sends it back: the game now
                // waits for the player whose turn it is.
                using (HostRun host = new HostRun(bob))
                {
                    Register(host, "bob");
                    Until(host, "", "10000/sessionName: Duel");
                    host.Send("click 10000\n");
                    Until(host, "", "pbem_details_creator_namealice");
                    host.Send("click PBEMJoinButton\n");
                    Until(host, "click HotSeatLordsTab\n", "LordsSlot1Edit/Label");
                    host.Send("click LordsSlot2\nselect LordsSlot2Control mmHs_Human\nframes 5\nclick HotSeatDone\n");
                    Until(host, "click PBEMRefreshButton\nframes 100\n", "10000/sessionState: pbem_ss_WAIT_FOR_PLAYER\n");
                }
                // Alice's turn: PLAY fetches the game's save and starts the world from it.
                using (HostRun host = new HostRun(alice))
                {
                    host.Send("click MainGUIPBEMButton\n");
                    Until(host, "", "10000/sessionName: Duel");
                    host.Send("click 10000\n");
                    Until(host, "", "pbem_details_current_namealice");
                    host.Send("click PBEMJoinButton\n");
                    Until(host, "", "WGUI/mainPanel/remainingSpellcraftLabel");
                    Assert.DoesNotContain("Exception", host.Errors);
                }
            }
            finally
            {
                server.Stop();
                foreach (string home in new[] { alice, bob })
                    try { Directory.Delete(home, true); } catch (Exception) { }
            }
        }
    }
}
