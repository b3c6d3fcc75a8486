using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The cities of the player's: the city screen (opened from the map), its citizens, its
    /// production queue, purchase, and the cities list with the taxes.
    /// </summary>
    [Collection("HostCity")]
    public class CityTests
    {
        const string Screen = "CGUI/mainPanel/";

        /// <summary>
        /// A double click on the player's city shows its screen; a citizen moves between farmers
        /// and workers; a building added to the queue shows there, a turn builds part of it, and
        /// purchase (once the treasury holds its price) finishes it: the save holds the building
        /// and the treasury is smaller by the price.
        /// </summary>
        [Fact]
        public void CityScreenQueuesABuildingThatTurnsBuildAndPurchaseFinishes()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame + "key F2\nframes 2\nlabels\nkey F2\n");
                host.WaitFor("entryTemplate(Clone)/nameLabel: ", 1);
                string name = host.Output.Split('\n').First(l => l.StartsWith("WGUI/citiesListPanel/grid/entryTemplate(Clone)/nameLabel: ")).Split(": ")[1];
                List<string> save = host.QuickSave(1);
                List<string> city = City(save, name);
                string[] xy = save[save.LastIndexOf("Tile= {", save.IndexOf("Name=" + name)) + 1].Split('\t');

                // N selects the first city (the list's first); a double click on its tile opens it.
                host.Send("key N\ntile " + xy[0] + " " + xy[1] + " double\nframes 5\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", 1);
                string output = host.Output;
                Assert.Equal(name, Last(output, Screen + "cityNameLabel"));
                Assert.Contains(" " + HostJobsTests.Value(city, "Population") + " (", Last(output, Screen + "populationLabel"));
                Assert.NotNull(Last(output, Screen + "goldIncomeLabel"));

                // A worker goes back to the fields (or, with none, a farmer beyond the needed ones goes to work).
                int workers = int.Parse(Last(output, Screen + "workersCountLabel"));
                int farmers = Farmers(Last(output, Screen + "farmersCountLabel"));
                host.Send("click " + (workers > 0 ? "workersMinusButton" : "workersPlusButton") + "\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", 2);
                int step = workers > 0 ? -1 : 1;
                Assert.Equal(workers + step, int.Parse(Last(host.Output, Screen + "workersCountLabel")));
                Assert.Equal(farmers - step, Farmers(Last(host.Output, Screen + "farmersCountLabel")));

                // The first building the city can build (the rows 10 and 11 are housing and trade goods).
                host.Send("click CityBuildingsTab\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", 3);
                string building = Last(host.Output, "CGUI/entriesPanelControl/moveTransform/buildingsEntries/12/nameLabel");
                host.Send("click 12/button\nframes 2\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", 4);
                output = host.Output;
                string queued = Screen + "queuePanel/queueGrid/1000/";
                Assert.Equal(building, Last(output, queued + "nameLabel"));
                float cost = Remaining(Last(output, queued + "InfoGrid/turnsLabel"));

                // Turns build it; purchase finishes the rest once the price is in the treasury
                // (the undead pay in people, keeping a thousand).
                bool undead = Last(output, Screen + "raceNameLabel") == "UNHALLOWED";
                int shown = 4;
                int price = 0, funds = 0;
                for (int turn = 0; turn < 16 && (turn == 0 || price > funds); turn++)
                {
                    // The AI lords' turn may take longer than the frames EndTurn waits.
                    host.Send("click backButton\nframes 2\n" + HostJobsTests.EndTurn + "frames 600\nkey F2\nframes 2\nclick entryTemplate(Clone)/eButton\nframes 5\nlabels\n");
                    host.WaitFor(Screen + "cityNameLabel: ", ++shown);
                    output = host.Output;
                    Assert.Equal(building, Last(output, queued + "nameLabel"));
                    float remaining = Remaining(Last(output, queued + "InfoGrid/turnsLabel"));
                    Assert.True(remaining < cost, "a turn builds part of the building");
                    cost = remaining;
                    price = int.Parse(Last(output, Screen + "purchaseButton/purchaseLabel"));
                    funds = undead ? Population(output) - 1001 : int.Parse(Last(output, Screen + "globalGoldLabel").Split(' ')[0]);
                }
                Assert.True(price <= funds, "the treasury never held the price");
                host.Send("click purchaseButton\nframes 2\nlabels\n");
                host.WaitFor(Screen + "cityNameLabel: ", ++shown);
                Assert.NotEqual(building, Last(host.Output, queued + "nameLabel"));
                host.Send("click backButton\nframes 2\n");
                List<string> after = host.QuickSave(2);

                List<string> built = Buildings(City(after, name)).Except(Buildings(city)).ToList();
                Assert.Single(built);
                if (undead)
                    Assert.Equal(funds + 1001 - price, (int)Math.Round(double.Parse(HostJobsTests.Value(City(after, name), "Population"), CultureInfo.InvariantCulture)));
                else
                {
                    List<string> lord = HostJobsTests.Lords(after).Single(l => l.Contains("Player=True"));
                    Assert.Equal(funds - price, (int)Math.Round(double.Parse(HostJobsTests.Value(lord, "Gold"), CultureInfo.InvariantCulture)));
                }
            }
        }

        /// <summary>
        /// F2 lists the player's cities; the taxes slider sets the tax rate, and the gold shown
        /// (per citizen, and each city's) grows with it.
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
            }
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

        /// <summary>The city's people in the last screen shown ("... 4000 (+0)").</summary>
        static int Population(string output)
        {
            string label = Last(output, Screen + "populationLabel");
            return (int)Math.Round(double.Parse(label.Split(' ')[1], CultureInfo.InvariantCulture));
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
            return city.Skip(city.IndexOf("Buildings= {") + 1).TakeWhile(l => l != "}").ToList();
        }
    }
}
