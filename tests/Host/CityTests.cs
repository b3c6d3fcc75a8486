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
