using System;
using System.Collections.Generic;
using System.Diagnostics;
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
    [Collection("Game")]
    public class HostJobsTests
    {
        /// <summary>A hot-seat game of the player and one AI lord, on the plane the menu ticks.</summary>
        const string NewGame = "click MainGUIHotSeatButton\nclick HotSeatLordsTab\nclick LordsSlot2\nclick HotSeatDone\nframes 300\n";

        /// <summary>
        /// Ends the player's turn: T asks for it, the game selects each army that can still move
        /// instead, Space skips that army; then the AI lords play theirs.
        /// </summary>
        const string EndTurn = "key T\nkey Space\nkey T\nkey Space\nkey T\nkey Space\nkey T\nframes 300\n";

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
        static List<List<string>> Lords(List<string> save)
        {
            List<List<string>> lords = new List<List<string>>();
            for (int i = 0; i < save.Count; i++)
                if (save[i] == "SorcererLord= {")
                    lords.Add(save.Skip(i + 1).TakeWhile(l => l != "AI= {").ToList());
            return lords;
        }

        static string Value(List<string> lines, string key)
        {
            return lines.First(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
        }
    }

    /// <summary>
    /// The host in its own process: commands go to its standard input; what it prints is kept.
    /// HOME is a new temporary folder, removed at the end.
    /// </summary>
    sealed class HostRun : IDisposable
    {
        static readonly TimeSpan Patience = TimeSpan.FromMinutes(5);

        /// <summary>Where the host's program and its data are (the tests' folder: Host is referenced).</summary>
        public static string Folder
        {
            get { return Path.GetDirectoryName(typeof(Program).Assembly.Location); }
        }

        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly string home = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
        DateTime lastSave = DateTime.MinValue;

        public HostRun()
        {
            Directory.CreateDirectory(home);
            string program = typeof(Program).Assembly.Location;
            string config = Path.ChangeExtension(program, ".runtimeconfig.json");
            if (!File.Exists(config)) config = Path.ChangeExtension(typeof(HostRun).Assembly.Location, ".runtimeconfig.json");
            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = home,
            };
            foreach (string arg in new[] { "exec", "--runtimeconfig", config, program }) start.ArgumentList.Add(arg);
            start.Environment["HOME"] = home;
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public void Send(string commands)
        {
            process.StandardInput.Write(commands);
            process.StandardInput.Flush();
        }

        public void WaitForExit()
        {
            Assert.True(process.WaitForExit((int)Patience.TotalMilliseconds), "the host did not end");
        }

        /// <summary>Waits until the text has been printed count times.</summary>
        public void WaitFor(string text, int count)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (Occurrences(Output, text) < count)
            {
                Assert.False(process.HasExited, "the host ended before printing '" + text + "':\n" + Output);
                Assert.True(watch.Elapsed < Patience, "the host did not print '" + text + "':\n" + Output);
                Thread.Sleep(200);
            }
        }

        /// <summary>Presses the quick-save key (the count-th save of the run) and reads the save back: the game's lines, trimmed.</summary>
        public List<string> QuickSave(int count)
        {
            Send("key F5\n");
            WaitFor("Trying to save: QuickSave", count);
            string file = Path.Combine(home, "Documents", "DorvoNor", "Worlds of Magic", "Saves", "Autosave", "QuickSave.WoMSaveFile");
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    if (File.Exists(file) && File.GetLastWriteTimeUtc(file) > lastSave)
                    {
                        using (ZipArchive zip = ZipFile.OpenRead(file))
                        using (StreamReader reader = new StreamReader(zip.GetEntry("SaveGame").Open()))
                        {
                            List<string> lines = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).ToList();
                            lastSave = File.GetLastWriteTimeUtc(file);
                            return lines;
                        }
                    }
                }
                catch (IOException) { }
                catch (InvalidDataException) { }
                Assert.True(watch.Elapsed < Patience, "no quick save was written");
                Thread.Sleep(200);
            }
        }

        static int Occurrences(string text, string part)
        {
            int n = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal)) n++;
            return n;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    Send("quit\n");
                    if (!process.WaitForExit(20000)) process.Kill(true);
                }
            }
            catch (Exception) { }
            process.Dispose();
            try { Directory.Delete(home, true); } catch (Exception) { }
        }
    }
}
