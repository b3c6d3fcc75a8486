using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The jobs of the world map, run through the host as a user plays them: an army of the
    /// player's moved with `tile` (on the map and in the strategic view), and the army panel's
    /// abilities (a road, a city founded), read back from the quick save.
    /// </summary>
    [Collection("HostWorldMap")]
    public class WorldMapTests
    {
        /// <summary>An army as the save holds it: its tile, its units' movement points and its target.</summary>
        sealed class Army
        {
            public string Id;
            public int X, Y;
            public List<int> Points = new List<int>();
            public string Target;
        }

        /// <summary>The faction's armies of the save (each listed under the tile it stands on).</summary>
        static List<Army> Armies(List<string> save, string faction)
        {
            List<Army> armies = new List<Army>();
            string[] tile = null;
            for (int i = 0; i < save.Count; i++)
            {
                if (save[i] == "Tile= {") tile = save[i + 1].Split('\t');
                if (save[i] != "Army= {" || save[i + 1] != "FactionID=" + faction) continue;
                Army army = new Army { Id = save[i + 2], X = int.Parse(tile[0]), Y = int.Parse(tile[1]), Target = save[i + 4] };
                for (int j = i; save[j] != "AI= {"; j++)
                    if (save[j].StartsWith("UnitMovP=")) army.Points.Add(int.Parse(save[j].Substring(9)));
                armies.Add(army);
            }
            return armies;
        }

        static readonly int[][] Directions = { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 }, new[] { 1, 1 }, new[] { -1, -1 }, new[] { 1, -1 }, new[] { -1, 1 } };

        static int Steps(int x, int y, int x2, int y2)
        {
            return Math.Max(Math.Abs(x - x2), Math.Abs(y - y2));
        }

        /// <summary>
        /// A new game; `tile` on the player's first army, then on a tile two steps away (the first
        /// of the eight directions that the army can take: the map is new each time). Returns the
        /// army before and after, and the player's faction.
        /// </summary>
        static (Army before, Army after, string faction) MoveTwoSteps(HostRun host, string before, ref int saves)
        {
            host.Send(HostJobsTests.NewGame + before);
            List<string> save = host.QuickSave(++saves);
            string me = HostJobsTests.Value(HostJobsTests.Lords(save).Single(l => l.Contains("Player=True")), "FactionID");
            Army army = Armies(save, me).First();
            host.Send("tile " + army.X + " " + army.Y + "\nframes 5\n");
            foreach (int[] d in Directions)
            {
                host.Send("tile " + (army.X + 2 * d[0]) + " " + (army.Y + 2 * d[1]) + "\nframes 200\n");
                save = host.QuickSave(++saves);
                // The army is listed once: at its new tile, and not at the one it left.
                Army moved = Armies(save, me).Single(a => a.Id == army.Id);
                if (moved.X != army.X || moved.Y != army.Y) return (army, moved, me);
            }
            throw new Xunit.Sdk.XunitException("the army at " + army.X + "," + army.Y + " took none of the eight directions:\n" + host.Errors);
        }

        [Fact]
        public void AnArmyMovesAlongThePathItsPointsPayFor()
        {
            using (HostRun host = new HostRun())
            {
                int saves = 0;
                var (army, moved, me) = MoveTwoSteps(host, "", ref saves);
                Assert.InRange(Steps(army.X, army.Y, moved.X, moved.Y), 1, 2);
                Assert.All(moved.Points, p => Assert.True(p < army.Points.Max(), "the movement points did not drop: " + p));

                // The army panel's abilities, in the battle's save (the insectoids' lord): a builder
                // joins the army in the city at 20,15 (its leader: the panel's buttons are its own),
                // a settler the army at 23,32, beside the city at 22,31.
                BattleTests.StartBeforeTheCity(host, text => Join(Join(text, "0", "73"), "1", "72"), "");
                // Beside a city the settler's button is refused; its army sets off to 26,32, three
                // steps away (Space lets an army go). The builder's army steps to 21,16 and starts a road.
                host.Send("key Space\ntile 23 32\nframes 5\nclick ArmyInfoAbilityButton\nframes 10\ntile 26 32\nframes 200\nkey Space\n"
                    + "tile 20 15\nframes 5\ntile 21 16\nframes 200\nkey Space\ntile 21 16\nframes 5\nclick ArmyInfoAbilityButton\nframes 10\nkey Space\n");
                List<string> save = host.QuickSave(++saves);
                Func<List<string>, string, List<string>> tile = (lines, xy) => lines.Skip(lines.IndexOf(xy) + 1).TakeWhile(l => l != "Tile= {").ToList();
                Assert.Contains(tile(save, "21\t16"), l => l.StartsWith("RBC="));
                Assert.Contains(HostJobsTests.Armies(save, "1"), a => a.Units.Contains("72"));
                // The turns build the road and bring the settler to 26,32 (its order given again each
                // turn: its points fall short of the next step), where it founds a city.
                for (int turn = 0; ; turn++)
                {
                    Army settler = Armies(save, "1").Single(a => a.Id == "ArmyID=1");
                    if (tile(save, "21\t16").Contains("Road=true") && settler.X == 26 && settler.Y == 32) break;
                    Assert.True(turn < 5, "the road or the settler's walk took more than five turns");
                    host.Send("key Space\ntile " + settler.X + " " + settler.Y + "\nframes 5\ntile 26 32\nframes 200\nkey Space\n" + HostJobsTests.EndTurn);
                    save = host.QuickSave(++saves);
                }
                host.Send("key Space\ntile 26 32\nframes 5\nclick ArmyInfoAbilityButton\nframes 30\n");
                save = host.QuickSave(++saves);
                Assert.Contains("Type=WFCity", tile(save, "26\t32"));
                Assert.Contains("CapturedBy=1", tile(save, "26\t32"));
                Assert.DoesNotContain(HostJobsTests.Armies(save, "1"), a => a.Units.Contains("72"));
            }
        }

        /// <summary>
        /// The player's first army: a unit picked and sent to a tile beside it splits off as a new
        /// army; next turn it moves back onto the first and they merge. Skip, then fortify, set the
        /// army's order; a fortified army keeps it over the turn's end.
        /// </summary>
        [Fact]
        public void AnArmySplitsMergesBackAndTakesOrders()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame);
                List<string> save = host.QuickSave(1);
                string me = HostJobsTests.Value(HostJobsTests.Lords(save).Single(l => l.Contains("Player=True")), "FactionID");
                Army army = Armies(save, me).First();
                string at = "tile " + army.X + " " + army.Y + "\nframes 5\n";
                int saves = 1;
                Army split = null;
                foreach (int[] d in Directions)
                {
                    host.Send(at + "click mainArmyGrid/11\ntile " + (army.X + d[0]) + " " + (army.Y + d[1]) + "\nframes 100\n");
                    save = host.QuickSave(++saves);
                    split = Armies(save, me).SingleOrDefault(a => a.Id != army.Id && Steps(a.X, a.Y, army.X, army.Y) == 1);
                    if (split != null) break;
                }
                Assert.NotNull(split);
                Assert.Single(split.Points);
                Assert.Equal(army.Points.Count - 1, Armies(save, me).Single(a => a.Id == army.Id).Points.Count);

                host.Send(HostJobsTests.EndTurn + "tile " + split.X + " " + split.Y + "\nframes 5\n" + at + "frames 100\n");
                Assert.Equal(army.Points.Count, Armies(host.QuickSave(++saves), me).Single(a => a.Id == army.Id).Points.Count);
                host.Send(at + "click skipButton\n");
                Assert.Contains("ArmyOrder=SKIP", host.QuickSave(++saves));
                host.Send(at + "click fortifyButton\n" + HostJobsTests.EndTurn);
                save = host.QuickSave(++saves);
                Assert.Contains("Turn=3", save);
                Assert.Contains("ArmyOrder=FORTIFY_FORCED", save);
                Assert.DoesNotContain("Exception", host.Errors);
            }
        }

        /// <summary>The save's text with a unit of the kind joined to the army: a copy of its first unit's entry, the first of the list.</summary>
        static string Join(string text, string army, string kind)
        {
            int start = text.IndexOf("Unit= {", text.IndexOf("\tArmyID=" + army + "\n", StringComparison.Ordinal), StringComparison.Ordinal);
            string unit = text.Substring(start, text.IndexOf("}\n", start, StringComparison.Ordinal) + 2 - start);
            unit = Regex.Replace(Regex.Replace(unit, "UnitID=\\d+", "UnitID=" + kind), "UnitUID=\\d+", "UnitUID=9" + kind);
            return text.Insert(start, unit + "\t\t\t\t\t");
        }

        [Fact]
        public void InTheStrategicViewAnArmyMovesAsOnTheMap()
        {
            using (HostRun host = new HostRun())
            {
                int saves = 0;
                var (army, moved, me) = MoveTwoSteps(host, "key F11\nframes 5\n", ref saves);
                Assert.InRange(Steps(army.X, army.Y, moved.X, moved.Y), 1, 2);
                Assert.All(moved.Points, p => Assert.True(p < army.Points.Max(), "the movement points did not drop: " + p));
            }
        }
    }
}
