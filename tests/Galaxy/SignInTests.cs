/*
 * Drives the GalaxyAPI calls in the order Init, SignIn, ProcessData, Shutdown, checking the
 * player's name and id after each sign-in and that Shutdown signs out.
 */
using Galaxy;
using Xunit;

namespace Tests.Galaxy
{
    [Collection("CGalaxy")]
    public class SignInTests
    {
        [Fact]
        public void SignsInAndReadsWhoThePlayerIs()
        {
            GalaxyAPI.Init();
            GalaxyAPI.SignIn("alice", "secret");
            GalaxyAPI.ProcessData();
            Assert.True(GalaxyAPI.SignedIn());
            Assert.Equal("alice", GalaxyAPI.GetPlayerName());
            ulong alice = GalaxyAPI.GetPlayerId();
            // A second SignIn without Shutdown must switch to the new player, with a different id.
            GalaxyAPI.SignIn("bob", "secret");
            Assert.Equal("bob", GalaxyAPI.GetPlayerName());
            Assert.NotEqual(alice, GalaxyAPI.GetPlayerId());
            GalaxyAPI.Shutdown();
            Assert.False(GalaxyAPI.SignedIn());
        }

        [Fact]
        public void EmptyLoginStaysSignedOut()
        {
            GalaxyAPI.Init();
            GalaxyAPI.SignIn("", "secret");
            Assert.False(GalaxyAPI.SignedIn());
            Assert.Equal("", GalaxyAPI.GetPlayerName());
            GalaxyAPI.Shutdown();
        }
    }
}
