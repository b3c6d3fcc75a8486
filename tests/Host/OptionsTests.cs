using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Two starts of the host with the same HOME. The first changes the options from the menu
    /// (a checkbox, a volume, a world key), then plays a new game whose first hint the player
    /// closes for good, and quick-saves and loads; the second opens the options and starts a new
    /// game again.
    /// </summary>
    public sealed class OptionsRuns : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
        public readonly string First;
        public readonly string FirstErrors;
        public readonly string Second;
        public readonly string SecondErrors;
        public readonly string[] OptionsFile;

        public OptionsRuns()
        {
            using (HostRun host = new HostRun(Home))
            {
                host.Send("click MainGUIOptionsButton\nslide OptionsGUIAudioMusicSlider 0.4\nclick OptionsGameplayTab\nclick OptionsGUIShowTooltipsButton\n"
                    + "click OptionsInputTab\nclick WorldInputTemplate(Clone)\nkey K\nclick OptionsGUIBackButton\n"
                    + HostJobsTests.NewGame + "labels\nclick neverAgainButton\nclick closeHintButton\nframes 2\nlabels\nkey F5\nkey F9\nframes 600\n");
                host.WaitFor("Load Completed", 1);
                host.Send("quit\n");
                host.WaitForExit();
                First = host.Output;
                FirstErrors = host.Errors;
            }
            OptionsFile = File.ReadAllLines(Path.Combine(Home, "Documents", "DorvoNor", "Worlds of Magic", "Settings.WoMOptionsFile"));
            using (HostRun host = new HostRun(Home))
            {
                host.Send("click MainGUIOptionsButton\nlabels\nclick OptionsInputTab\nlabels\nclick OptionsGUIBackButton\n"
                    + HostJobsTests.NewGame + "labels\nclick /WGrid\nkey K\nclick /WGrid\nquit\n");
                host.WaitForExit();
                Second = host.Output;
                SecondErrors = host.Errors;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Home, true); } catch (Exception) { }
        }
    }

    [Collection("HostOptions")]
    public class OptionsTests : IClassFixture<OptionsRuns>
    {
        readonly OptionsRuns runs;

        public OptionsTests(OptionsRuns runs)
        {
            this.runs = runs;
        }

        [Fact]
        public void OptionsAreSavedAndTheNextStartShowsAndUsesThem()
        {
            // The back button saved them: the checkbox, the volume, the world key.
            Assert.Contains("ShowTooltips=False", runs.OptionsFile);
            Assert.Contains("MusicVolume=0.4", runs.OptionsFile);
            Assert.Contains("\tCHANGE_GRID\tK", runs.OptionsFile);

            // The next start shows them in the options' screen ...
            string[] lines = runs.Second.Split('\n');
            Assert.Contains("MainGUI/optionsGUIPanel/audioGraphicsPanel/OptionsGUIAudioMusicSlider/valueLavel: 40 %", lines);
            int row = Array.IndexOf(lines, "MainGUI/optionsGUIPanel/inputPanel/dragPanel/WorldInputManager/grid/WorldInputTemplate(Clone)/actionLabel: CHANGE_GRID");
            Assert.True(row >= 0, runs.Second);
            Assert.Equal("MainGUI/optionsGUIPanel/inputPanel/dragPanel/WorldInputManager/grid/WorldInputTemplate(Clone)/keyLabel: K", lines[row + 1]);
            // ... and the new key switches the map's grid off.
            Assert.Equal(1, runs.SecondErrors.Split('\n').Count(l => l == "host: no active object '/WGrid'"));
        }

        [Fact]
        public void HintsShowInTurnAndOneClosedForGoodStaysClosed()
        {
            const string hint = "WGUI/Camera/TutorialPanel/TopRight/tutorialWindowPrefab(Clone)/tutorialName: ";
            // The first hint, then (closed with "never again") the next one.
            int start = runs.First.IndexOf(hint + "Tutorial_Start\n", StringComparison.Ordinal);
            int next = runs.First.IndexOf(hint + "Tutorial_Camera_Movement\n", StringComparison.Ordinal);
            Assert.True(start >= 0 && next > start, runs.First);
            Assert.Equal(start, runs.First.LastIndexOf(hint + "Tutorial_Start\n", StringComparison.Ordinal));
            // Loading a game closes the hints of the map it leaves: none is shown while no map is.
            Assert.Contains("Load Completed", runs.First);
            Assert.DoesNotContain("TutorialManager", runs.FirstErrors);
            // The next start skips the hint closed for good.
            Assert.DoesNotContain(hint + "Tutorial_Start\n", runs.Second);
            Assert.Contains(hint + "Tutorial_Camera_Movement\n", runs.Second);
        }
    }
}
