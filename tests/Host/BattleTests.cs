using System;
using System.Linq;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The battles' jobs through the host: the arena's tactical battle, from the picks to its end.
    /// </summary>
    [Collection("HostBattle")]
    public class BattleTests
    {
        /// <summary>The player's two units and the enemy's two, then Done (the first unit of each side's list, twice).</summary>
        const string PickArmies = "click ArenaArmiesTab\nclick leftGrid/arenaUnitTemplate(Clone)\nclick leftGrid/arenaUnitTemplate(Clone)\n"
            + "click rightGrid/arenaUnitTemplate(Clone)\nclick rightGrid/arenaUnitTemplate(Clone)\nclick ArenaDoneButton\nframes 100\n";

        [Fact]
        public void ArenaBattlePlaysToItsEnd()
        {
            using (HostRun host = new HostRun())
            {
                // Done with no unit picked starts nothing.
                host.Send("click MainGUIArenaButton\nclick ArenaDoneButton\nframes 30\nlabels\n");
                host.WaitFor("MainGUI/versionLabel: ", 2);
                Assert.DoesNotContain("BGUI/", host.Output);

                // The battle: the units are placed, the player's first unit (at 7,2) walks three
                // tiles up; the enemy comes to meet it in two turns, and the player's unit hits
                // the one in front of it.
                host.Send(PickArmies + "labels\n");
                host.WaitFor("BGUI/deployPanel/textLabel: ", 1);
                host.Send("click EndDeployButton\nframes 100\ntile 7 2\nframes 5\ntile 7 5\nframes 200\nkey T\nframes 400\nkey T\nframes 400\n"
                    + "tile 7 5\nframes 5\ntile 7 6\nframes 10\nlabels\n");
                host.WaitFor("BGUI/mainPanel/manaLabel: ", 2);
                string battle = host.Output;
                Assert.Contains(battle.Split('\n'), l => l.StartsWith("BGUI/HUD root/parentObject(Clone)/numbers/damageElementPrefab(Clone)/label: ")
                    && int.Parse(l.Split(": ")[1]) > 0);
                Assert.Contains("log_damage", battle);

                // Turns go until one side is gone; the menu's arena comes back.
                host.Send(string.Concat(Enumerable.Repeat("key T\nframes 400\n", 12)) + "labels\n");
                host.WaitFor("MainGUI/versionLabel: ", 3);
                string end = host.Output.Substring(battle.Length);
                Assert.DoesNotContain("BGUI/", end);
                Assert.Contains("MainGUI/arenaPanel/armiesSelection/leftRaceLabel: ", end);
            }
        }
    }
}
