using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The start's own jobs through the host: the world's top bar on turn 1, a click on a map tile
    /// (the player's army, read from a quick save), then the screenshot key and the end of the run,
    /// which closes the game's logs.
    /// One run serves both: the steps follow each other.
    /// </summary>
    [Collection("HostStart")]
    public class StartTests
    {
        [Fact]
        public void TileClickSelectsAnArmyAndTheEndOfTheRunLeavesAScreenshotAndClosedLogs()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame);
                List<string> save = host.QuickSave(1);
                List<string> lord = HostJobsTests.Lords(save).Single(l => l.Contains("Player=True"));
                string player = HostJobsTests.Value(lord, "FactionID");
                string[] tile = ArmyTiles(save, player).First();

                // The tile of one of the player's armies: the click selects it, and its panel shows.
                host.Send("labels\ntile " + tile[0] + " " + tile[1] + "\nlabels\nframes 1\nkey F12\nframes 2\nquit\n");
                host.WaitForExit();
                string[] lines = host.Output.Split('\n');
                int clicked = Array.LastIndexOf(lines, "Trying to save: QuickSave");
                // Each `labels` prints the main panel's spellcraft label once: where the two lists start.
                int before = Array.FindIndex(lines, clicked, l => l.StartsWith("WGUI/mainPanel/remainingSpellcraftLabel"));
                int after = Array.FindIndex(lines, before + 1, l => l.StartsWith("WGUI/mainPanel/remainingSpellcraftLabel"));
                Assert.True(before > 0 && after > before, host.Output);
                // The top bar on turn 1: the lord's gold and the turn's number.
                string[] bar = lines.Skip(clicked).Take(before - clicked).ToArray();
                Assert.Contains(bar, l => l.StartsWith("WGUI/mainPanel/goldLabel: " + HostJobsTests.Value(lord, "Gold") + " ("));
                Assert.Contains("WGUI/mainPanel/turnCounterLabel: Turn 1", bar);
                Assert.DoesNotContain(lines.Skip(before).Take(after - before), l => l.StartsWith("WGUI/armyInfoPanel/"));
                Assert.Contains(lines.Skip(after), l => l.StartsWith("WGUI/armyInfoPanel/selectedMainUnit/"));

                // F12 leaves a picture of the screen's size in the working folder (nothing renders: a blank one).
                byte[] png = File.ReadAllBytes(Directory.GetFiles(host.WorkingFolder, "WOM_*.png").Single());
                Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
                Assert.Equal(1280, BigEndian(png, 16));
                Assert.Equal(720, BigEndian(png, 20));

                // The end of the run destroys the logger: its HTML log is closed.
                string html = File.ReadAllText(Directory.GetFiles(host.WorkingFolder, "WOther_WorldAI-*.html").Single());
                Assert.EndsWith("</table></html>", html.TrimEnd());
            }
        }

        /// <summary>The tiles (x, y) that hold an army of the faction, from the save's tiles.</summary>
        static IEnumerable<string[]> ArmyTiles(List<string> save, string faction)
        {
            string[] tile = null;
            for (int i = 0; i + 1 < save.Count; i++)
            {
                if (save[i] == "Tile= {") tile = save[i + 1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                else if (save[i] == "Army= {" && save[i + 1] == "FactionID=" + faction && tile != null) yield return tile;
            }
        }

        static int BigEndian(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }
}
