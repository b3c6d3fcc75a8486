using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Two starts of the host with the same HOME. The first plays a new game and saves it from the
    /// world's menu by name, with no name, then by a name typed and entered (Enter shows the save
    /// button that the save with no name hid), then loads one from the world's menu; the second
    /// lists the saves from the main menu, deletes the first (answering NO, then YES) and loads the
    /// second listed, which now holds an event of the player's.
    /// </summary>
    public sealed class SavesRuns : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
        public readonly string Saves;
        public readonly string First;
        public readonly List<string> NamedSave;
        public readonly List<string> LoadedInWorld;
        public readonly string[] AfterSaving;
        public readonly string[] AfterNo;
        public readonly string[] AfterYes;
        public readonly string Second;
        public readonly List<string> LoadedFromMenu;

        public SavesRuns()
        {
            Saves = Path.Combine(Home, "Documents", "DorvoNor", "Worlds of Magic", "Saves");
            using (HostRun host = new HostRun(Home))
            {
                host.Send(HostJobsTests.NewGame + "key Escape\nclick SaveGameMenuButton\ntype inputName MySave1\nclick saveButton\nframes 30\n"
                    + "key Escape\nclick SaveGameMenuButton\ntype inputName\nclick saveButton\nframes 30\n"
                    + "key Escape\nclick SaveGameMenuButton\nclick inputName\ntype inputName Gamma\nkey Return\nclick saveButton\nframes 30\n");
                host.WaitFor("Trying to save: ", 3);
                AfterSaving = Names();
                NamedSave = Read(Path.Combine(Saves, "MySave1.WoMSaveFile"));
                host.Send("key Escape\nclick LoadGameMMButton\nlabels\nclick savesGridItemTemplate(Clone)\nclick loadButton\nframes 600\n");
                host.WaitFor("Load Completed", 1);
                host.Send("frames 10\n");
                LoadedInWorld = host.QuickSave(1);
                host.Send("quit\n");
                host.WaitForExit();
                First = host.Output;
            }
            File.Delete(Path.Combine(Saves, "Autosave", "QuickSave.WoMSaveFile"));
            HoldAnEvent(Path.Combine(Saves, "MySave1.WoMSaveFile"));
            // The saves' times: the one with no name the newest, listed first, then Gamma, then MySave1.
            string dated = Path.Combine(Saves, Dated(Names()));
            File.SetLastWriteTime(Path.Combine(Saves, "Gamma.WoMSaveFile"), File.GetLastWriteTime(dated).AddMinutes(-1));
            File.SetLastWriteTime(Path.Combine(Saves, "MySave1.WoMSaveFile"), File.GetLastWriteTime(dated).AddMinutes(-2));
            const string Listed = "MainGUI/loadGamePanel/pagesGrid/1/Label: 1";
            using (HostRun host = new HostRun(Home))
            {
                host.Send("click LoadGameMMButton\nlabels\nclick deleteButton\nlabels\nclick NO\nframes 2\nlabels\n");
                host.WaitFor(Listed, 3);
                AfterNo = Names();
                host.Send("click deleteButton\nclick YES\nframes 5\nlabels\n");
                host.WaitFor(Listed, 4);
                AfterYes = Names();
                host.Send("click loadButton\nclick savesGridItemTemplate(Clone)#2\nclick loadButton\nframes 600\n");
                host.WaitFor("Load Completed", 1);
                host.Send("frames 10\n");
                LoadedFromMenu = host.QuickSave(1);
                host.Send("quit\n");
                host.WaitForExit();
                Second = host.Output;
            }
        }

        /// <summary>
        /// Gives the player (FactionID=1) of a save the first event of the data, on one of its cities,
        /// for two more turns, as the game writes an active event.
        /// </summary>
        static void HoldAnEvent(string file)
        {
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Update))
            {
                ZipArchiveEntry entry = zip.GetEntry("SaveGame");
                List<string> lines;
                using (StreamReader reader = new StreamReader(entry.Open()))
                    lines = reader.ReadToEnd().Split('\n').ToList();
                int city = lines.FindIndex(l => l.Trim() == "CapturedBy=1");
                int tile = lines.FindLastIndex(city, l => l.Trim() == "Tile= {");
                string[] at = lines[tile + 1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                int block = Enumerable.Range(1, lines.Count - 1).First(i => lines[i].Trim() == "FactionID=1" && lines[i - 1].Trim() == "ActiveEvents= {");
                lines.InsertRange(block + 1, new[] { "\tEvent= {", "\t\tEvent= 0 1 2 0", "\t\tEffects= {", "\t\t}", "\t\tCities= {", "\t\t" + at[0] + " " + at[1] + " 0", "\t\t}", "\t}" });
                entry.Delete();
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("SaveGame").Open()))
                    writer.Write(string.Join("\n", lines));
            }
        }

        /// <summary>The name the game gave the save with none.</summary>
        internal static string Dated(string[] names)
        {
            return names.Single(n => n != "MySave1.WoMSaveFile" && n != "Gamma.WoMSaveFile");
        }

        string[] Names()
        {
            return Directory.GetFiles(Saves, "*.WoMSaveFile").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        static List<string> Read(string file)
        {
            using (ZipArchive zip = ZipFile.OpenRead(file))
            using (StreamReader reader = new StreamReader(zip.GetEntry("SaveGame").Open()))
                return reader.ReadToEnd().Split('\n').Select(l => l.Trim()).ToList();
        }

        public void Dispose()
        {
            try { Directory.Delete(Home, true); } catch (Exception) { }
        }
    }

    [Collection("HostSaves")]
    public class SavesTests : IClassFixture<SavesRuns>
    {
        readonly SavesRuns runs;

        public SavesTests(SavesRuns runs)
        {
            this.runs = runs;
        }

        /// <summary>The turn, the lords and their treasuries, the cities and their owners, the units.</summary>
        static List<string> State(List<string> save)
        {
            string[] keys = { "Turn", "FactionsCount", "FactionID", "Race", "Gold", "Mana", "Name", "CapturedBy", "Population", "UnitID", "UnitHP" };
            return save.Where(l => keys.Contains(l.Split('=')[0])).ToList();
        }

        [Fact]
        public void SaveByNameAndWithNoNameThenLoadFromTheWorldsMenu()
        {
            // The typed names, and the date-and-time name the game gives a save with none.
            Assert.Equal(3, runs.AfterSaving.Length);
            Assert.Contains("MySave1.WoMSaveFile", runs.AfterSaving);
            Assert.Contains("Gamma.WoMSaveFile", runs.AfterSaving);
            Assert.Matches(@"^\d{4}_\d{2}_\d{2}_\d{2}_\d{2}_\d{2}\.WoMSaveFile$", SavesRuns.Dated(runs.AfterSaving));
            Assert.Contains("WGUI/loadGamePanel/savesGrid/savesGridItemTemplate(Clone)/nameLabel: MySave1", runs.First);
            Assert.NotEmpty(State(runs.NamedSave));
            Assert.Equal(State(runs.NamedSave), State(runs.LoadedInWorld));
        }

        [Fact]
        public void DeleteAsksAndNoKeepsTheSaveYesDeletesIt()
        {
            Assert.Contains("MainGUI/Camera/SimpleWindowsPanel/SimpleWindowYES_NO(Clone)/buttons/YES/Label: Yes", runs.Second);
            Assert.Equal(runs.AfterSaving, runs.AfterNo);
            Assert.Equal(new[] { "Gamma.WoMSaveFile", "MySave1.WoMSaveFile" }, runs.AfterYes);
        }

        [Fact]
        public void LoadFromTheMainMenuGivesTheSavedGame()
        {
            Assert.Contains("MainGUI/loadGamePanel/savesGrid/savesGridItemTemplate(Clone)/nameLabel: MySave1", runs.Second);
            Assert.Equal(State(runs.NamedSave), State(runs.LoadedFromMenu));
            // The second listed (MySave1; Gamma is first): its event is the data's, loaded back with its turns and its city.
            int block = runs.LoadedFromMenu.IndexOf("FactionID=1", runs.LoadedFromMenu.IndexOf("ActiveEvents= {"));
            Assert.Equal(new[] { "Event= {", "Event= 0 1 2 0", "Effects= {", "}", "Cities= {" }, runs.LoadedFromMenu.Skip(block + 1).Take(5));
        }
    }
}
