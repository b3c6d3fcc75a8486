using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The cities of the player's: the city screen (opened from the cities list), its citizens, its
    /// production queue, purchase, and the cities list with the taxes.
    /// </summary>
    [Collection("HostCity")]
    public class CityTests
    {
        const string Screen = "CGUI/mainPanel/";
        const string Queued = Screen + "queuePanel/queueGrid/1000/";
        const string Entries = "CGUI/entriesPanelControl/moveTransform/buildingsEntries/";
        const string List = "WGUI/citiesListPanel/grid/entryTemplate(Clone)/";
        /// <summary>Ends the player's turn: T, and Space skips each army the game selects instead (as HostJobsTests.EndTurn, without its wait).</summary>
        const string EndTurnKeys = "key T\nkey Space\nkey T\nkey Space\nkey T\nkey Space\nkey T\n";
        /// <summary>
        /// A hot seat of two humans (as HostJobsTests.NewGame, the second lord a human): no AI lord
        /// plays between the player's turns.
        /// </summary>
        const string TwoHumans = "click MainGUIHotSeatButton\nclick HotSeatLordsTab\nclick LordsSlot2\nselect LordsSlot2Control mmHs_Human\nclick HotSeatDone\nframes 300\n";

        /// <summary>
        /// The first city of the F2 list opens from its entry, with its name, people and incomes;
        /// a citizen moves between farmers and workers and back; the cheapest building added to
        /// the queue shows there. Turns build it (what is left of it falls) until purchase
        /// finishes it, once its price (four or three times what is left) is in the treasury, or
        /// the turns do (the undead pay in people, keeping a thousand: at once). The save holds
        /// the building, and a purchase took its price.
        /// </summary>
        [Fact]
        public void CityScreenQueuesABuildingThatTurnsBuildAndPurchaseFinishes()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(TwoHumans + "key F2\nframes 2\nlabels\nkey F2\n");
                host.WaitFor(List + "nameLabel: ", 1);
                string name = host.Output.Split('\n').First(l => l.StartsWith(List + "nameLabel: ")).Substring(List.Length + 11);
                int saves = 1;
                List<string> save = host.QuickSave(saves);
                string player = HostJobsTests.Value(save, "CurrentFaction");
                List<string> city = City(save, name);
                string hud = "WGUI/worldHUD/cityHUDObject(Clone)/name: " + name + "\n";

                int shown = 0;
                string output = Open(host, ref shown);
                Assert.Equal(name, Last(output, Screen + "cityNameLabel"));
                Assert.Contains(" " + HostJobsTests.Value(city, "Population") + " (", Last(output, Screen + "populationLabel"));
                Assert.NotNull(Last(output, Screen + "goldIncomeLabel"));

                // A worker goes back to the fields and to work again (with none, a farmer beyond the
                // needed ones goes to work and back).
                int workers = int.Parse(Last(output, Screen + "workersCountLabel"));
                int farmers = Farmers(Last(output, Screen + "farmersCountLabel"));
                int step = workers > 0 ? -1 : 1;
                host.Send("click " + (step < 0 ? "workersMinusButton" : "workersPlusButton") + "\nlabels\n"
                    + "click " + (step < 0 ? "workersPlusButton" : "workersMinusButton") + "\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", shown += 2);
                output = host.Output;
                string moved = output.Substring(0, output.LastIndexOf(Screen + "cityNameLabel: "));
                Assert.Equal(workers + step, int.Parse(Last(moved, Screen + "workersCountLabel")));
                Assert.Equal(farmers - step, Farmers(Last(moved, Screen + "farmersCountLabel")));
                Assert.Equal(workers, int.Parse(Last(output, Screen + "workersCountLabel")));

                // The cheapest building of the list (its rows 10 and 11, housing and trade goods, cost nothing).
                host.Send("click CityBuildingsTab\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", ++shown);
                string row = host.Output.Split('\n').Where(l => l.StartsWith(Entries) && l.Contains("/InfoGrid/costLabel: "))
                    .OrderBy(l => int.Parse(l.Split(": ")[1])).First().Substring(Entries.Length).Split('/')[0];
                string building = Last(host.Output, Entries + row + "/nameLabel");
                host.Send("click buildingsEntries/" + row + "/button\nframes 2\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", ++shown);
                output = host.Output;
                Assert.Equal(building, Last(output, Queued + "nameLabel"));
                string turnsLabel = Last(output, Queued + "InfoGrid/turnsLabel");
                int turns = int.Parse(turnsLabel.Split(' ')[0]);
                float left = Remaining(turnsLabel);

                bool undead = Last(output, Screen + "raceNameLabel") == "UNHALLOWED";
                int price = 0;
                double funds = 0;
                for (int turn = 0; ; turn++)
                {
                    if (Last(output, Queued + "nameLabel") != building) break;
                    float now = Remaining(Last(output, Queued + "InfoGrid/turnsLabel"));
                    Assert.True(turn == 0 || now < left, "a turn builds part of the building");
                    left = now;
                    price = int.Parse(Last(output, Screen + "purchaseButton/purchaseLabel"));
                    funds = undead ? Number(City(save, name), "Population") - 1000 : Number(Lord(save, player), "Gold");
                    if (undead ? price < funds : price <= funds) break;
                    Assert.True(turn <= turns + 2, "the building was neither built nor affordable after " + turn + " turns");
                    // The player's turn ends, then the other human's.
                    host.Send("click backButton\nframes 2\n" + EndTurnKeys + "frames 10\n" + EndTurnKeys + "frames 30\n");
                    save = TurnSave(host, hud, player, Number(save, "Turn"), ref saves);
                    output = Open(host, ref shown);
                }
                bool bought = Last(output, Queued + "nameLabel") == building;
                if (bought)
                {
                    host.Send("click purchaseButton\nframes 2\nlabels\n");
                    host.WaitFor(Screen + "cityNameLabel: ", ++shown);
                    Assert.NotEqual(building, Last(host.Output, Queued + "nameLabel"));
                }
                host.Send("click backButton\nframes 2\n");
                List<string> after = host.QuickSave(++saves);

                Assert.Single(Buildings(City(after, name)).Except(Buildings(city)));
                if (bought && undead)
                    Assert.Equal(funds + 1000 - price, Number(City(after, name), "Population"), 3);
                else if (bought)
                    Assert.Equal(funds - price, Number(Lord(after, player), "Gold"), 3);
            }
        }

        /// <summary>
        /// F2 lists the player's cities; the taxes slider sets the tax rate, and the gold shown
        /// (per citizen, and each city's) grows with it. The first city, opened from the list,
        /// recruits a unit (the list names it, and the turn goes on) and switches its lists' side;
        /// of its buildings, NO on the removal keeps the second and YES removes it; back on the
        /// world map, an army's order shows its hint.
        /// </summary>
        [Fact]
        public void TaxesSliderChangesTheGoldIncomeShown()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame + "key F2\nframes 2\nlabels\n");
                host.WaitFor("CLTaxesSlider/goldV: ", 1);
                string before = host.Output;
                List<string> save = host.QuickSave(1);
                List<string> lord = HostJobsTests.Lords(save).Single(l => l.Contains("Player=True"));
                int cities = save.Count(l => l == "CapturedBy=" + HostJobsTests.Value(lord, "FactionID"));
                Assert.Equal(cities, Regex.Matches(before, "entryTemplate\\(Clone\\)/nameLabel: ").Count);
                Assert.Equal("1", Last(before, "WGUI/citiesListPanel/CLTaxesSlider/goldV"));

                // A value past the end is refused; 0.6 is the tax rate 6.
                host.Send("slide CLTaxesSlider 1.5\nslide CLTaxesSlider 0.6\nlabels\n");
                host.WaitFor("CLTaxesSlider/goldV: ", 2);
                string after = host.Output.Substring(before.Length);
                Assert.Equal("3", Last(after, "WGUI/citiesListPanel/CLTaxesSlider/goldV"));
                Assert.Contains("a slider runs from 0 to 1", host.Errors);
                if (HostJobsTests.Value(lord, "Race") != "UNHALLOWED")
                    Assert.True(Gold(after) > Gold(before), "the cities' gold grows with the taxes");
                Assert.Contains("TaxRate=6", host.QuickSave(2));

                string name = before.Split('\n').First(l => l.StartsWith(List + "nameLabel: ")).Substring(List.Length + 11);
                int shown = host.Output.Length;
                const string open = "click entryTemplate(Clone)/eButton\nframes 5\n";
                host.Send(open + "click CityRecruitmentTab\nclick unitsEntries/10/button\nclick CityGUISwitchSideButton\nframes 60\nclick backButton\nframes 5\n"
                    + HostJobsTests.EndTurn + "key F2\nframes 2\nlabels\n");
                host.WaitFor("CLTaxesSlider/goldV: ", 3);
                Assert.StartsWith(List + "producingLabel: Building: unit_", host.Output.Substring(shown).Split('\n').First(l => l.StartsWith(List + "producingLabel: ")));
                Assert.Contains("Turn=2", host.QuickSave(3));
                host.Send(open + "click CityCurrentBuildingsTab\nclick currentBuildingsEntries/11/button\nframes 2\nclick NO\nframes 2\n"
                    + "click currentBuildingsEntries/11/button\nframes 2\nclick YES\nframes 2\nclick backButton\nframes 5\n");
                Assert.Equal(Buildings(City(save, name)).Take(1), Buildings(City(host.QuickSave(4), name)));
                // Back on the world map, a world control's hint shows in the world's tooltip again.
                int shownWorld = HostRun.Occurrences(host.Output, "WGUI/mainPanel/goldLabel: ");
                host.Send("key T\nhover waitButton\nlabels\n");
                host.WaitFor("WGUI/mainPanel/goldLabel: ", shownWorld + 1);
                Assert.Equal("army_info_WAIT", Last(host.Output, "WGUI/tooltip/text"));
                Assert.DoesNotContain("host: no active object", host.Errors);
            }
        }

        /// <summary>
        /// Opens the first city of the F2 list from its entry (the list is in the order of the
        /// lord's cities), and shows the screen's labels.
        /// </summary>
        static string Open(HostRun host, ref int shown)
        {
            host.Send("key F2\nframes 2\nclick entryTemplate(Clone)/eButton\nframes 5\nlabels\n");
            host.WaitFor(Screen + "cityNameLabel: ", ++shown);
            return host.Output;
        }

        /// <summary>
        /// The save at the start of the player's next turn: F5 (and the labels, to know the key was
        /// read) until the game saves (it refuses while the neutrals and monsters play), the other
        /// human's turn ended as the player's.
        /// </summary>
        static List<string> TurnSave(HostRun host, string mark, string player, double turn, ref int saves)
        {
            for (int i = 0; i < 100; i++)
            {
                int marks = HostRun.Occurrences(host.Output, mark);
                host.Send((i == 0 ? "" : "frames 20\n") + "key F5\nlabels\n");
                Printed(host, mark, marks + 1);
                if (HostRun.Occurrences(host.Output, "Trying to save: QuickSave") <= saves) continue;
                saves += 2;
                List<string> save = host.QuickSave(saves);
                if (save.Contains("CurrentFaction=" + player) && Number(save, "Turn") > turn) return save;
                // The other human's turn, or still the player's (an army more than the keys skipped): T ends it.
                host.Send(EndTurnKeys + "frames 30\n");
            }
            string errors = host.Errors;
            Assert.Fail("the player's turn did not come back:\n" + errors.Substring(Math.Max(0, errors.Length - 3000)));
            return null;
        }

        /// <summary>
        /// Waits until the text has been printed count times (what comes before it is all there is
        /// to read: no wait for the rest of the command's labels, as HostRun.WaitFor has).
        /// </summary>
        static void Printed(HostRun host, string text, int count)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (HostRun.Occurrences(host.Output, text) < count)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromMinutes(5), "the host did not print '" + text + "'");
                System.Threading.Thread.Sleep(100);
            }
        }

        static double Number(List<string> lines, string key)
        {
            return double.Parse(HostJobsTests.Value(lines, key), CultureInfo.InvariantCulture);
        }

        static List<string> Lord(List<string> save, string faction)
        {
            return HostJobsTests.Lords(save).Single(l => HostJobsTests.Value(l, "FactionID") == faction);
        }

        /// <summary>The text of the last label shown at the path, or null.</summary>
        static string Last(string output, string path)
        {
            string line = output.Split('\n').LastOrDefault(l => l.StartsWith(path + ": "));
            return line == null ? null : line.Substring(path.Length + 2);
        }

        /// <summary>The cities' gold in the last list shown.</summary>
        static double Gold(string output)
        {
            string[] lines = output.Split('\n');
            int start = Array.FindLastIndex(lines, l => l.StartsWith("WGUI/citiesListPanel/CLTaxesSlider/goldV: "));
            return lines.Skip(start).Where(l => l.StartsWith("WGUI/citiesListPanel/grid/entryTemplate(Clone)/goldLabel: "))
                .Sum(l => double.Parse(l.Substring(l.IndexOf(": ") + 2), CultureInfo.InvariantCulture));
        }

        /// <summary>"needed + free" farmers.</summary>
        static int Farmers(string label)
        {
            return label.Split(" + ").Sum(int.Parse);
        }

        /// <summary>What is left to build of the queue's first entry: "turns (left/cost)".</summary>
        static float Remaining(string label)
        {
            return float.Parse(label.Substring(label.IndexOf('(') + 1).Split('/')[0], CultureInfo.InvariantCulture);
        }

        /// <summary>The city's block of a save.</summary>
        static List<string> City(List<string> save, string name)
        {
            return save.Skip(save.IndexOf("Name=" + name)).TakeWhile(l => l != "Progression= {").ToList();
        }

        static List<string> Buildings(List<string> city)
        {
            return city.Skip(city.IndexOf("Buildings= {") + 1).TakeWhile(l => l != "}").Select(l => l.Split('\t')[0]).ToList();
        }
    }
}
