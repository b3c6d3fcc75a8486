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
    /// The host in its own process: commands go to its standard input; what it prints is kept.
    /// HOME is a new temporary folder, removed at the end, or the folder given (kept, for a later start).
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
        readonly StringBuilder errors = new StringBuilder();
        readonly string home;
        readonly bool ownHome;
        DateTime lastSave = DateTime.MinValue;
        int early;

        public HostRun() : this(null)
        {
        }

        public HostRun(string folder)
        {
            ownHome = folder == null;
            home = folder ?? Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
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
            // The random events come by chance at a turn's start and hold it until answered: off
            // unless the test asks for them.
            start.Environment["HOST_EVENTS"] = "off";
            // The same random numbers at each start: a test meets the same map (the game seeds them anew
            // from the clock once the map is made, so the world's dice, events and AI moves vary).
            start.Environment["HOST_SEED"] = "1";
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.Append(e.Data).Append('\n'); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>The host's working folder (its HOME too): where the game writes its logs and screenshots.</summary>
        public string WorkingFolder
        {
            get { return home; }
        }

        /// <summary>The quick save's file (F5 writes it, F9 loads it).</summary>
        public string QuickSaveFile
        {
            get { return Path.Combine(home, "Documents", "DorvoNor", "Worlds of Magic", "Saves", "Autosave", "QuickSave.WoMSaveFile"); }
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>What the host says of the commands (on its standard error).</summary>
        public string Errors
        {
            get { lock (errors) return errors.ToString(); }
        }

        public void Send(string commands)
        {
            process.StandardInput.Write(commands);
            process.StandardInput.Flush();
        }

        public void WaitForExit()
        {
            Assert.True(process.WaitForExit((int)Patience.TotalMilliseconds), "the host did not end");
            // The timed wait does not wait for the last of the output read aside: this one does.
            process.WaitForExit();
        }

        /// <summary>
        /// Waits until the text has been printed count times, then until the output stands still for
        /// a second: the rest of what the same command prints (the other labels) comes in with it.
        /// </summary>
        public void WaitFor(string text, int count)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (Occurrences(Output, text) < count)
            {
                if (process.HasExited)
                {
                    process.WaitForExit();
                    Assert.True(Occurrences(Output, text) >= count, "the host ended before printing '" + text + "':\n" + Output + Errors);
                    return;
                }
                Assert.True(watch.Elapsed < Patience, "the host did not print '" + text + "':\n" + Output);
                Thread.Sleep(200);
            }
            for (int length = -1; length != Output.Length; Thread.Sleep(1000)) length = Output.Length;
        }

        /// <summary>Presses the quick-save key (the count-th save of the run) and reads the save back: the game's lines, trimmed.</summary>
        public List<string> QuickSave(int count)
        {
            Send("key F5\n");
            WaitFor("Trying to save: QuickSave", count + early);
            string file = QuickSaveFile;
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    if (File.Exists(file) && File.GetLastWriteTimeUtc(file) > lastSave)
                    {
                        // The game writes the file twice: the second time with its Lock entry; only that one is whole.
                        using (ZipArchive zip = ZipFile.OpenRead(file))
                        {
                            if (zip.GetEntry("Lock") == null) throw new IOException("the save is not written to its end yet");
                            if (zip.GetEntry("SaveGame") == null)
                            {
                                // Pressed before the world was up, the game saved its small part only: again, a little later.
                                lastSave = File.GetLastWriteTimeUtc(file);
                                early++;
                                Send("frames 20\nkey F5\n");
                                WaitFor("Trying to save: QuickSave", count + early);
                                continue;
                            }
                            using (StreamReader reader = new StreamReader(zip.GetEntry("SaveGame").Open()))
                            {
                                List<string> lines = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).ToList();
                                lastSave = File.GetLastWriteTimeUtc(file);
                                return lines;
                            }
                        }
                    }
                }
                catch (IOException) { }
                catch (InvalidDataException) { }
                Assert.True(watch.Elapsed < Patience, "no quick save was written");
                Thread.Sleep(200);
            }
        }

        /// <summary>The text of the last quick save (or of its other part, e.g. SmallSave), as written.</summary>
        public string QuickSaveText(string part = "SaveGame")
        {
            return Unlocked(() =>
            {
                using (ZipArchive zip = ZipFile.OpenRead(QuickSaveFile))
                using (StreamReader reader = new StreamReader(zip.GetEntry(part).Open()))
                    return reader.ReadToEnd().Replace("\r\n", "\n");
            });
        }

        /// <summary>Writes the text into the quick save (or into its other part).</summary>
        public void WriteQuickSave(string text, string part = "SaveGame")
        {
            Unlocked(() =>
            {
                using (ZipArchive zip = ZipFile.Open(QuickSaveFile, ZipArchiveMode.Update))
                {
                    zip.GetEntry(part).Delete();
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part).Open(), new UTF8Encoding(false))) writer.Write(text);
                }
                return true;
            });
        }

        /// <summary>Runs the access to the save file once the game has let go of it (it holds it a while after writing).</summary>
        static T Unlocked<T>(Func<T> access)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    return access();
                }
                catch (IOException) when (i < 150)
                {
                    Thread.Sleep(200);
                }
            }
        }

        internal static int Occurrences(string text, string part)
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
            if (ownHome) try { Directory.Delete(home, true); } catch (Exception) { }
        }
    }
}
