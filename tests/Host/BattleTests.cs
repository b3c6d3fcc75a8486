using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The battles' jobs through the host: a battle on the map resolved automatically (and one
    /// fled, and one fought by hand, after which the world goes on; then a feature's guardians,
    /// fought for its reward), and the arena's tactical battle, from the picks to its end.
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
                StartBeforeTheCity(host, Castle);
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

                // The army that moved stands on a guarded castle: its panel shows the guardian; entered,
                // the castle's guardian fights (the panel before the battle, automatic); the summary
                // shows the reward, and the lord has it (gold and mana, or units); the castle is spent.
                host.Send("tile 21 16\nframes 10\nlabels\nclick interactButton\nframes 300\nlabels\n");
                host.WaitFor("WGUI/beforeBattlePanel/threatLabel: ", 4);
                Assert.Contains("WGUI/featureInfoPanel/guardiansGrid/guardian(Clone)/label: unit_120", host.Output);
                host.Send("click automatic\nframes 100\nlabels\n");
                host.WaitFor("WGUI/battleSummaryPanel/headers: ", summaries + 2);
                Assert.Matches(@"WGUI/battleSummaryPanel/rewards/reward\w+\(Clone\)/label0: ", host.Output);
                host.Send("click BSCloseButton\nframes 100\n");
                List<string> looted = host.QuickSave(5);
                Func<List<string>, int> units = save => HostJobsTests.Armies(save, "1").Single(a => a.X == 21 && a.Y == 16).Units.Count;
                Assert.True(HostJobsTests.PlayerNumber(looted, "Gold") > HostJobsTests.PlayerNumber(after, "Gold") && HostJobsTests.PlayerNumber(looted, "Mana") > HostJobsTests.PlayerNumber(after, "Mana") || units(looted) > units(after), "no reward in the save");
                List<string> castle = looted.Skip(looted.IndexOf("21\t16")).TakeWhile(l => l != "}").ToList();
                Assert.Equal(new[] { "Looted=True", "AliveGuardians=" }, castle.Where(l => l.StartsWith("Looted=") || l.StartsWith("AliveGuardians=")));
            }
        }

        /// <summary>
        /// A new game (or the game of the run), then the save above loaded in its place (F9): it goes where F9 loads it from,
        /// its text changed first when a change is given.
        /// </summary>
        internal static void StartBeforeTheCity(HostRun host, Func<string, string> change, string start = HostJobsTests.NewGame)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(host.QuickSaveFile));
            File.Copy(BeforeTheCity, host.QuickSaveFile, true);
            if (change != null) host.WriteQuickSave(change(host.QuickSaveText()));
            // Older than any save the game writes.
            File.SetLastWriteTimeUtc(host.QuickSaveFile, DateTime.UtcNow.AddDays(-1));
            int loads = HostRun.Occurrences(host.Output, "Load Completed");
            host.Send(start + "key F9\nframes 600\n");
            host.WaitFor("Load Completed", loads + 1);
        }

        /// <summary>The save with a ruined castle on 21,16, where the capital's army goes, of level 1, guarded by one beast.</summary>
        static string Castle(string text)
        {
            int tiles = text.IndexOf("Tiles= {\n", StringComparison.Ordinal) + "Tiles= {\n".Length;
            return text.Insert(tiles, "Tile= {\n21\t16\nWorldFeature=true\nFeature= {\nType=WFRuinedCastle\nLevel=1\nRolledGuardians=\t120\nAliveGuardians=\t120\n}\n}\n");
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
                // Done with no unit picked starts nothing; its hint, on hover, says why.
                host.Send("click MainGUIArenaButton\nclick ArenaDoneButton\nframes 30\nhover ArenaDoneButton\nlabels\n");
                host.WaitFor("MainGUI/versionLabel: ", 2);
                Assert.DoesNotContain("BGUI/", host.Output);
                Assert.Contains("MainGUI/tooltip/text: mmA_VisitOtherPanelsFirst\n", host.Output);
                // Random armies fill each side with a random race's units; cleared, the sides are picked by hand.
                host.Send("click ArenaArmiesTab\nclick RandomArmiesLeft\nclick RandomArmiesRight\nlabels\nclick ArenaClearLeft\nclick ArenaClearRight\n");
                host.WaitFor("MainGUI/versionLabel: ", 3);
                Assert.Contains("/rightSelectedGrid/selectedUnitTemplate(Clone)/countLabel: ", host.Output);
                Assert.Contains("/leftSelectedGrid/selectedUnitTemplate(Clone)/countLabel: ", host.Output);

                // The battle: the units are placed, the player's first unit (at 7,2) walks three
                // tiles up; the second, selected next, throws its javelin (its ability) at the enemy
                // at 7,13, and the lord casts the battle spell at it: a second cast this turn is refused.
                host.Send(PickArmies + "labels\n");
                host.WaitFor("BGUI/deployPanel/textLabel: ", 1);
                // Escape's menu stops the mouse until Resume closes it. The spellbook's hint shows on hover.
                host.Send("click EndDeployButton\nframes 100\nhover Spellbook\nkey Escape\nclick ResumeButton\ntile 7 2\nframes 5\ntile 7 5\nframes 200\n"
                    + "click abilityButton\nclick UseAbilityButton1\nframes 5\ntile 7 13\nframes 100\n"
                    + "click Spellbook\nclick CastItem1\nclick MagicCastingCastButton\ntile 7 13\nframes 100\nclick Spellbook\nframes 5\nlabels\n");
                host.WaitFor("BGUI/mainPanel/manaLabel: ", 2);
                string magic = host.Output;
                magic = magic.Substring(magic.LastIndexOf("BGUI/mainPanel/manaLabel: "));
                Assert.StartsWith("BGUI/mainPanel/manaLabel: Mana: 197\n", magic);
                Assert.Matches(@"unit_0: \d+ Piercing damage\n(.*\n)*unit_0: \d+ Fire damage", magic);
                Assert.InRange(int.Parse(Regex.Match(magic, @"leftMiniPanel/hpLabel: HP (\d+) / 54").Groups[1].Value), 0, 53);
                Assert.DoesNotContain("BGUI/combatSpellbook/", magic);
                Assert.Contains("BGUI/tooltip/text: tooltipBattleMain3\n", host.Output);

                // The enemy comes to meet the first unit in two turns, and it hits the one in front of it.
                int turns = host.Output.Length;
                host.Send("key T\nframes 400\nkey T\nframes 400\ntile 7 5\nframes 5\ntile 7 6\nframes 10\nlabels\n");
                host.WaitFor("BGUI/mainPanel/manaLabel: ", 3);
                string battle = host.Output;
                Assert.Contains(battle.Substring(turns).Split('\n'), l => l.StartsWith("BGUI/HUD root/parentObject(Clone)/numbers/damageElementPrefab(Clone)/label: ")
                    && int.Parse(l.Split(": ")[1]) > 0);
                // The combat log tells of each attack roll, a hit or a miss (the dice decide).
                Assert.Matches(@"Attack \d+ \+ -?\d+ = -?\d+ against -?\d+: ", battle);

                // Turns go until one side is gone; the menu's arena comes back.
                host.Send(string.Concat(Enumerable.Repeat("key T\nframes 400\n", 12)) + "labels\n");
                host.WaitFor("MainGUI/versionLabel: ", 4);
                string end = host.Output.Substring(battle.Length);
                Assert.DoesNotContain("BGUI/", end);
                Assert.Contains("MainGUI/arenaPanel/armiesSelection/leftRaceLabel: ", end);
            }
        }
    }
}
