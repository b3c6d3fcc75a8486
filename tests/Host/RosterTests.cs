using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The armies roster (F1): the lord's armies, their units and heroes with their stats, locate,
    /// dismiss and close.
    /// </summary>
    [Collection("HostRoster")]
    public class RosterTests
    {
        const string Stats = "WGUI/armiesPanel/unitPanel/abilities/grid/";

        static readonly string[] Abilities = { "STR", "DEX", "CON", "INT", "WIS", "CHA" };

        /// <summary>
        /// F1 shows a button per army of the player's (the save tells them); each lists its units,
        /// and each unit shows the ability scores of its kind; the heroes tab shows the hero (the
        /// battle's save: the capital's army holds the mentor's hero) and its equipment button; dismiss
        /// takes the hero out of the save, and then, with nothing selected, dismiss and locate do
        /// nothing; close hides the roster; locate centres the map on the army chosen.
        /// </summary>
        [Fact]
        public void RosterShowsArmiesUnitsAndHeroesLocatesAndDismisses()
        {
            // The units' kinds by id (a kind that names none has the id 0).
            Dictionary<string, XElement> kinds = XDocument.Load(Path.Combine(HostRun.Folder, "Resources", "XML", "Units.xml"))
                .Descendants("WorldUnitTemplate").ToDictionary(t => (string)t.Element("id") ?? "0");
            using (HostRun host = new HostRun())
            {
                BattleTests.StartBeforeTheCity(host, null);
                List<string> save = host.QuickSave(1);
                List<HostJobsTests.Army> armies = Armies(save);
                Assert.NotEmpty(armies);

                int shown = 0;
                // The commands, then the labels: the ability scores shown, "STR DEX CON INT WIS CHA".
                Func<string, string> step = commands =>
                {
                    int from = host.Output.Length;
                    host.Send(commands + "labels\n");
                    host.WaitFor(Stats + "strLabel: ", ++shown);
                    string output = host.Output.Substring(from);
                    return string.Join(" ", Abilities.Select(a => Regex.Match(output, Regex.Escape(Stats) + a.ToLower() + "Label: " + a + ": (\\d+) ").Groups[1].Value));
                };
                step("key F1\nclick UnitAbilitiesTab\n");
                List<string> seen = new List<string>();
                for (int i = 0; i < armies.Count; i++)
                {
                    List<string> units = new List<string> { step("click armiesGrid/" + i.ToString("D2") + "\nclick unitsGrid/00\n") };
                    for (int k = 1; k < 16; k++)
                    {
                        int missing = Count(host.Errors, "'unitsGrid/");
                        string scores = step("click unitsGrid/" + k.ToString("D2") + "\n");
                        if (Count(host.Errors, "'unitsGrid/") > missing) break;
                        units.Add(scores);
                    }
                    seen.Add(string.Join(", ", units.OrderBy(u => u, StringComparer.Ordinal)));
                }
                List<string> expected = armies.Select(a => string.Join(", ", a.Units.Select(u => Scores(kinds[u])).OrderBy(u => u, StringComparer.Ordinal))).ToList();
                Assert.Equal(expected.OrderBy(a => a, StringComparer.Ordinal), seen.OrderBy(a => a, StringComparer.Ordinal));

                // No button past the last army; the heroes tab lists the hero.
                string heroKind = Assert.Single(armies.SelectMany(a => a.Units), u => kinds[u].Element("battleStats").Element("type").Value == "HERO");
                string hero = step("click armiesGrid/" + armies.Count.ToString("D2") + "\nclick ArmiesRosterHeroesTab\nclick heroesGrid/00\nclick heroesGrid/01\n");
                Assert.Contains("no active object 'armiesGrid/" + armies.Count.ToString("D2") + "'", host.Errors);
                Assert.Contains("no active object 'heroesGrid/01'", host.Errors);
                Assert.Equal(Scores(kinds[heroKind]), hero);
                Assert.Equal(hero, step("click eqButton\nclick UnitAbilitiesTab\n"));
                Assert.DoesNotContain("'eqButton'", host.Errors);

                // Dismiss: the hero leaves the lord's armies; then nothing is selected.
                host.Send("click ArmiesRosterDismissButton\nclick ArmiesRosterDismissButton\nclick locateButton\nclick ArmiesRosterCloseButton\nclick armiesGrid/00\n");
                List<string> dismissed = host.QuickSave(2);
                List<HostJobsTests.Army> left = Armies(dismissed);
                Assert.Equal(armies.Sum(a => a.Units.Count) - 1, left.Sum(a => a.Units.Count));
                Assert.DoesNotContain(left.SelectMany(a => a.Units), u => u == heroKind);
                Assert.Equal(1, Count(host.Errors, "no active object 'armiesGrid/00'"));
                Assert.DoesNotContain("Exception", host.Errors);
                int saves = 2;

                // Locate (one click: the map glides there): the map's centre comes to each army in turn.
                HashSet<string> located = new HashSet<string>();
                for (int i = 0; i < left.Count; i++)
                {
                    host.Send("key F1\nclick armiesGrid/" + i.ToString("D2") + "\nclick locateButton\nframes 300\n");
                    List<string> after = host.QuickSave(++saves);
                    located.UnionWith(left.Where(a => Near(after, a)).Select(a => a.Id));
                }
                Assert.Equal(left.Select(a => a.Id).OrderBy(a => a), located.OrderBy(a => a));
            }
        }

        /// <summary>The player's armies in a save.</summary>
        static List<HostJobsTests.Army> Armies(List<string> save)
        {
            return HostJobsTests.Armies(save, HostJobsTests.Value(HostJobsTests.Lords(save).Single(l => l.Contains("Player=True")), "FactionID"));
        }

        /// <summary>A kind's ability scores, as the roster shows them.</summary>
        static string Scores(XElement kind)
        {
            XElement scores = kind.Element("battleStats").Element("abilityScores");
            return string.Join(" ", new[] { "strength", "dexterity", "constitution", "intellegence", "wisdom", "charisma" }.Select(a => scores.Element(a).Element("score").Value));
        }

        /// <summary>
        /// Whether the map's centre in the save (its window of patches of 8 tiles, one before the
        /// centre's, and the camera in it) is within a tile of the army's tile.
        /// </summary>
        static bool Near(List<string> save, HostJobsTests.Army army)
        {
            float[] camera = HostJobsTests.Value(save, "Camera").Split('\t').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            int width = int.Parse(HostJobsTests.Value(save, "Width")), height = int.Parse(HostJobsTests.Value(save, "Height"));
            float x = (int.Parse(HostJobsTests.Value(save, "PatchX")) + 1) % (width / 8) * 8 + camera[0];
            float y = (int.Parse(HostJobsTests.Value(save, "PatchY")) + 1) % (height / 8) * 8 + camera[2];
            float dx = Math.Abs(x - army.X) % width, dy = Math.Abs(y - army.Y) % height;
            return Math.Min(dx, width - dx) <= 1 && Math.Min(dy, height - dy) <= 1;
        }

        static int Count(string text, string part)
        {
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }
    }
}
