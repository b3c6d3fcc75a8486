using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The end of a game through the host, from the battles' save edited: the AI lord's last city
    /// taken shows the win screen, whose button goes back to the menu; in a single-player game the
    /// player's last city taken by the AI shows the defeat, then the menu.
    /// </summary>
    [Collection("HostEndGame")]
    public class EndGameTests
    {
        [Fact]
        public void LastCityTakenWinsOrLosesTheGame()
        {
            using (HostRun host = new HostRun())
            {
                // The AI lord's cities are neutral but the one beside the player's army.
                BattleTests.StartBeforeTheCity(host, save => Owner(save.Replace("CapturedBy=0\n", "CapturedBy=11\n"), "CapturedBy=0"));
                host.Send("tile 23 32\nframes 10\ntile 22 31\nframes 300\nclick automatic\nframes 100\nclick BSCloseButton\nframes 100\n"
                    + "click YES\nframes 100\nclick OK\nframes 100\nlabels\n");
                host.WaitFor("WGUI/winLoseOB/main/statusLabel: ", 1);
                Assert.Contains("WGUI/winLoseOB/main/statusLabel: gameOver_win", host.Output);
                Assert.Contains("WGUI/lordStatusPanel/lordStatus: lordStatus_defeated", host.Output);
                int shown = host.Output.Length;
                host.Send("click CloseLordPanel\nframes 10\nlabels\n");
                host.WaitFor("WGUI/winLoseOB/main/statusLabel: ", 2);
                Assert.DoesNotContain("WGUI/lordStatusPanel/", host.Output.Substring(shown));
                host.Send("click WinLoseButton\nframes 300\nlabels\n");
                host.WaitFor("MainGUI/versionLabel: ", 2);

                // A single-player game where the player's one city stands beside an army of the AI
                // lord (the player's armies made its own), at war: the AI takes it at its turn.
                BattleTests.StartBeforeTheCity(host, save =>
                {
                    host.WriteQuickSave(host.QuickSaveText("SmallSave").Replace("Type=HOT_SEAT", "Type=SINGLE"), "SmallSave");
                    return Owner(save.Replace("CapturedBy=1\n", "CapturedBy=11\n"), "CapturedBy=1").Replace("\t\t\t\tFactionID=1\n", "\t\t\t\tFactionID=0\n")
                        .Replace("CurrentState=PEACE", "CurrentState=WAR").Replace("EverMet=False", "EverMet=True");
                });
                int start = host.Output.Length;
                host.Send("key T\nkey Space\nkey T\nframes 600\nclick automatic\nframes 200\nclick BSCloseButton\nframes 200\nlabels\n");
                host.WaitFor("SimpleWindowOK(Clone)/label: gameOver_lose", 1);
                host.Send("click OK\nframes 300\nlabels\n");
                host.WaitFor("MainGUI/versionLabel: ", 3);
                Assert.DoesNotContain("gameOver_win", host.Output.Substring(start));
            }
        }

        /// <summary>The city at 22,31 (neutral, faction 11) given to the owner.</summary>
        static string Owner(string save, string owner)
        {
            return new Regex("CapturedBy=11").Replace(save, owner, 1, save.IndexOf("\t22\t31\n"));
        }
    }
}
