using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The jobs of the program's start (Host/), run as the README runs it: a process that reads
    /// typed commands, with its own HOME (where the game keeps its options and saves).
    /// </summary>
    [Collection("Host")]
    public class HostJobsTests
    {
        /// <summary>A hot-seat game of the player and one AI lord, on the plane the menu ticks.</summary>
        internal const string NewGame = "click MainGUIHotSeatButton\nclick HotSeatLordsTab\nclick LordsSlot2\nclick HotSeatDone\nframes 300\n";

        /// <summary>
        /// Ends the player's turn: T asks for it, the game selects each army that can still move
        /// instead, Space skips that army; then the AI lords play theirs.
        /// </summary>
        internal const string EndTurn = "key T\nkey Space\nkey T\nkey Space\nkey T\nkey Space\nkey T\nframes 300\n";

        [Fact]
        public void StartShowsTheMainMenuWithItsVersion()
        {
            using (HostRun host = new HostRun())
            {
                host.Send("labels\nquit\n");
                host.WaitForExit();
                string version = File.ReadAllLines(Path.Combine(HostRun.Folder, "Resources", "version.txt"))[0].Trim();
                Assert.Contains("MainGUI/versionLabel: " + version, host.Output);
            }
        }

        [Fact]
        public void NewGameBuildsAWorldWithLordsAndCities()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(NewGame + "labels\n");
                List<string> save = host.QuickSave(1);

                List<List<string>> lords = Lords(save);
                Assert.Equal(2, lords.Count);
                Assert.Single(lords, l => l.Contains("Player=True"));
                Assert.Single(lords, l => l.Contains("Player=False"));
                // Each lord holds a city of the world (its capital at least).
                foreach (List<string> lord in lords)
                    Assert.Contains("CapturedBy=" + Value(lord, "FactionID"), save);
                Assert.Contains(host.Output.Split('\n'), l => l.StartsWith("WGUI/worldHUD/cityHUDObject(Clone)/name: "));
            }
        }

        [Fact]
        public void AITurnGivesTheAILordsOrders()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(NewGame);
                List<string> before = host.QuickSave(1);
                host.Send(EndTurn);
                List<string> after = host.QuickSave(2);

                Assert.Contains("Turn=1", before);
                Assert.Contains("Turn=2", after);
                List<string> aiBefore = Lords(before).Single(l => l.Contains("Player=False"));
                List<string> aiAfter = Lords(after).Single(l => l.Contains("Player=False"));
                // The AI lord has split its power anew, and has its cities build the armies it wants.
                Assert.NotEqual(Value(aiBefore, "PowerDesignation"), Value(aiAfter, "PowerDesignation"));
                Assert.DoesNotContain(before, l => l.StartsWith("AIArmyType="));
                Assert.Contains(after, l => l.StartsWith("AIArmyType="));
            }
        }

        [Fact]
        public void QuickSaveLoadsBackTheSameGame()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(NewGame);
                List<string> saved = host.QuickSave(1);
                host.Send("key F9\nframes 600\n");
                host.WaitFor("Load Completed", 1);
                host.Send("frames 10\n");
                List<string> loaded = host.QuickSave(2);

                // The turn, the lords and their treasuries, the cities and their owners, the units.
                string[] keys = { "Turn", "FactionsCount", "FactionID", "Race", "Gold", "Mana", "Name", "CapturedBy", "Population", "UnitID", "UnitHP" };
                Func<List<string>, List<string>> state = lines => lines.Where(l => keys.Contains(l.Split('=')[0])).ToList();
                Assert.NotEmpty(state(saved));
                Assert.Equal(state(saved), state(loaded));
            }
        }

        /// <summary>The sorcerer lords' blocks of a save, as trimmed lines.</summary>
        internal static List<List<string>> Lords(List<string> save)
        {
            List<List<string>> lords = new List<List<string>>();
            for (int i = 0; i < save.Count; i++)
                if (save[i] == "SorcererLord= {")
                    lords.Add(save.Skip(i + 1).TakeWhile(l => l != "AI= {").ToList());
            return lords;
        }

        /// <summary>An army of a save: its id, the plane and tile it stands on, its units' kinds.</summary>
        internal sealed class Army
        {
            public string Id;
            public int Plane, X, Y;
            public List<string> Units = new List<string>();
        }

        /// <summary>The faction's armies of the save: each listed under the tile (and plane) it stands on.</summary>
        internal static List<Army> Armies(List<string> save, string faction)
        {
            List<Army> armies = new List<Army>();
            string[] tile = null;
            int plane = 0;
            for (int i = 0; i < save.Count; i++)
            {
                if (save[i].StartsWith("PlaneID=")) plane = int.Parse(save[i].Substring(8));
                if (save[i] == "Tile= {") tile = save[i + 1].Split('\t');
                if (save[i] != "Army= {" || save[i + 1] != "FactionID=" + faction) continue;
                Army army = new Army { Id = save[i + 2].Substring("ArmyID=".Length), Plane = plane, X = int.Parse(tile[0]), Y = int.Parse(tile[1]) };
                for (int j = i; save[j] != "AI= {"; j++)
                    if (save[j].StartsWith("UnitID=")) army.Units.Add(save[j].Substring(7));
                armies.Add(army);
            }
            return armies;
        }

        /// <summary>A number of the player's lord (the first, in a game of two) in the save: its gold, its mana ...</summary>
        internal static double PlayerNumber(List<string> save, string key)
        {
            return double.Parse(Value(Lords(save).First(l => l.Contains("Player=True")), key), CultureInfo.InvariantCulture);
        }

        internal static string Value(List<string> lines, string key)
        {
            return lines.First(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
        }
    }
}
