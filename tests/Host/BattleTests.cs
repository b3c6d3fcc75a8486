using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The battles' jobs through the host: a battle on the map resolved automatically (and one
    /// fled, and one fought by hand, after which the world goes on), and the arena's tactical
    /// battle, from the picks to its end.
    /// </summary>
    [Collection("HostBattle")]
    public class BattleTests
    {
        /// <summary>The player's two units and the enemy's two, then Done (the first unit of each side's list, twice).</summary>
        const string PickArmies = "click ArenaArmiesTab\nclick leftGrid/arenaUnitTemplate(Clone)\nclick leftGrid/arenaUnitTemplate(Clone)\n"
            + "click rightGrid/arenaUnitTemplate(Clone)\nclick rightGrid/arenaUnitTemplate(Clone)\nclick ArenaDoneButton\nframes 100\n";

        /// <summary>
        /// A game of the player and one AI lord at turn 8, saved by the game: the player's army
        /// (three units) stands at 23,32 beside the neutral city at 22,31.
        /// </summary>
        static readonly string BeforeTheCity = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "Host", "Data", "BattleQuickSave.WoMSaveFile");

        [Fact]
        public void BattleOnTheMapIsFledResolvedAutomaticallyOrFoughtByHand()
        {
            using (HostRun host = new HostRun())
            {
                StartBeforeTheCity(host, null);
                host.QuickSave(1);

                // The army attacks the city: the panel before the battle shows the threat; flee
                // steps back, no battle.
                host.Send("tile 23 32\nframes 10\ntile 22 31\nframes 300\nlabels\n");
                host.WaitFor("WGUI/beforeBattlePanel/threatLabel: ", 1);
                host.Send("click flee\nframes 100\n");
                List<string> fled = host.QuickSave(2);
                string beforeTheBattle = host.QuickSaveText();
                Assert.Equal("CapturedBy=11", City(fled));
                Assert.DoesNotContain(fled, l => l.StartsWith("UnitEXP=") && l != "UnitEXP=0");

                // Again, resolved automatically: the summary lists the player's units; closed, the
                // won city asks to be taken or razed, then reports what it yields.
                host.Send("tile 22 31\nframes 300\nlabels\n");
                host.WaitFor("WGUI/beforeBattlePanel/threatLabel: ", 2);
                host.Send("click automatic\nframes 100\nlabels\n");
                host.WaitFor("WGUI/battleSummaryPanel/headers: Experience: ", 1);
                // The fallen come first, with no level shown: a rare blow of the city's guard takes one.
                Assert.Matches(@"WGUI/battleSummaryPanel/myUnits/1\d/label0: ", host.Output);
                host.Send("click BSCloseButton\nframes 100\nlabels\n");
                host.WaitFor("SimpleWindowYES_NO(Clone)/label: Keep ", 1);
                host.Send("click YES\nframes 100\nlabels\n");
                host.WaitFor("SimpleWindowOK(Clone)/label: ", 1);
                host.Send("click OK\nframes 100\n");
                List<string> won = host.QuickSave(3);

                // The city is the player's, the winners have their experience.
                Assert.Equal("CapturedBy=1", City(won));
                Assert.Contains(won, l => l.StartsWith("UnitEXP=") && l != "UnitEXP=0");

                // The same battle fought by hand, from the save before it: the units are placed, the
                // ranged one (at 7,0) shoots the city's guard (at 7,13); the log tells whose turn it is.
                host.WriteQuickSave(beforeTheBattle);
                File.SetLastWriteTimeUtc(host.QuickSaveFile, DateTime.UtcNow.AddDays(-1));
                host.Send("key F9\nframes 600\n");
                host.WaitFor("Load Completed", 2);
                host.Send("tile 23 32\nframes 10\ntile 22 31\nframes 300\nlabels\n");
                host.WaitFor("WGUI/beforeBattlePanel/threatLabel: ", 3);
                int start = host.Output.Length;
                host.Send("click manual\nframes 300\nclick EndDeployButton\nframes 100\ntile 7 0\nframes 5\ntile 7 13\nframes 150\nkey T\nframes 400\nlabels\n");
                host.WaitFor("BGUI/mainPanel/manaLabel: ", 1);
                Assert.Matches(@"\nlord_\d+_name\r?\n", host.Output.Substring(start));
                Assert.DoesNotContain("{0}", host.Output.Substring(start));
                // Turns go until the guard is gone (it comes to the player's units and falls to their
                // blows); the city is taken.
                int summaries = HostRun.Occurrences(host.Output, "WGUI/battleSummaryPanel/headers: ");
                for (int turn = 0; HostRun.Occurrences(host.Output, "WGUI/battleSummaryPanel/headers: ") == summaries; turn++)
                {
                    Assert.True(turn < 12, "the battle fought by hand did not end");
                    int shown = HostRun.Occurrences(host.Output, "BGUI/mainPanel/manaLabel: ");
                    host.Send("key T\nframes 400\nlabels\n");
                    for (int wait = 0; wait < 1500 && HostRun.Occurrences(host.Output, "BGUI/mainPanel/manaLabel: ") == shown
                        && HostRun.Occurrences(host.Output, "WGUI/battleSummaryPanel/headers: ") == summaries; wait++) Thread.Sleep(200);
                }
                host.Send("click BSCloseButton\nframes 100\nclick YES\nframes 100\nclick OK\nframes 100\n");
                // The world goes on: the winners stand in the city, another army moves, the turn ends.
                host.Send("tile 20 15\nframes 10\ntile 21 16\nframes 200\n" + HostJobsTests.EndTurn);
                List<string> after = host.QuickSave(4);
                Assert.Equal("CapturedBy=1", City(after));
                Assert.Contains(HostJobsTests.Armies(after, "1"), a => a.X == 22 && a.Y == 31);
                Assert.Contains(HostJobsTests.Armies(after, "1"), a => a.X == 21 && a.Y == 16);
                Assert.Contains("Turn=9", after);
                Assert.DoesNotContain("Coroutine couldn't be started", host.Errors);
            }
        }

        /// <summary>
        /// A new game, then the save above loaded in its place (F9): it goes where F9 loads it from,
        /// its text changed first when a change is given (the loads-th load of the run).
        /// </summary>
        internal static void StartBeforeTheCity(HostRun host, Func<string, string> change, int loads = 1)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(host.QuickSaveFile));
            File.Copy(BeforeTheCity, host.QuickSaveFile, true);
            if (change != null) host.WriteQuickSave(change(host.QuickSaveText()));
            // Older than any save the game writes.
            File.SetLastWriteTimeUtc(host.QuickSaveFile, DateTime.UtcNow.AddDays(-1));
            host.Send(HostJobsTests.NewGame + "key F9\nframes 600\n");
            host.WaitFor("Load Completed", loads);
        }

        /// <summary>The owner line of the city at 22,31.</summary>
        static string City(List<string> save)
        {
            int tile = save.IndexOf("22\t31");
            return save.Skip(tile).First(l => l.StartsWith("CapturedBy="));
        }

        [Fact]
        public void ArenaBattlePlaysToItsEnd()
        {
            using (HostRun host = new HostRun())
            {
                // Done with no unit picked starts nothing.
                host.Send("click MainGUIArenaButton\nclick ArenaDoneButton\nframes 30\nlabels\n");
                host.WaitFor("MainGUI/versionLabel: ", 2);
                Assert.DoesNotContain("BGUI/", host.Output);

                // The battle: the units are placed, the player's first unit (at 7,2) walks three
                // tiles up; the enemy comes to meet it in two turns, and the player's unit hits
                // the one in front of it.
                host.Send(PickArmies + "labels\n");
                host.WaitFor("BGUI/deployPanel/textLabel: ", 1);
                host.Send("click EndDeployButton\nframes 100\ntile 7 2\nframes 5\ntile 7 5\nframes 200\nkey T\nframes 400\nkey T\nframes 400\n"
                    + "tile 7 5\nframes 5\ntile 7 6\nframes 10\nlabels\n");
                host.WaitFor("BGUI/mainPanel/manaLabel: ", 2);
                string battle = host.Output;
                Assert.Contains(battle.Split('\n'), l => l.StartsWith("BGUI/HUD root/parentObject(Clone)/numbers/damageElementPrefab(Clone)/label: ")
                    && int.Parse(l.Split(": ")[1]) > 0);
                // The combat log tells of each attack roll, a hit or a miss (the dice decide).
                Assert.Matches(@"Attack \d+ \+ -?\d+ = -?\d+ against -?\d+: ", battle);

                // Turns go until one side is gone; the menu's arena comes back.
                host.Send(string.Concat(Enumerable.Repeat("key T\nframes 400\n", 12)) + "labels\n");
                host.WaitFor("MainGUI/versionLabel: ", 3);
                string end = host.Output.Substring(battle.Length);
                Assert.DoesNotContain("BGUI/", end);
                Assert.Contains("MainGUI/arenaPanel/armiesSelection/leftRaceLabel: ", end);
            }
        }
    }
}
