using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The new-game setup of the menu, run as a user would: the single-player panel, the lords'
    /// colours, the planes' lists, the lord creator, and a hot seat between two humans.
    /// </summary>
    [Collection("HostNewGame")]
    public class NewGameTests
    {
        /// <summary>The colours the slots' pickers offer, as a save writes a lord's colour ("Color=r g b a").</summary>
        const string Color2 = "0.11764706\t0.23529412\t0.78431374\t1";
        const string Color5 = "0.5882353\t0.15686275\t0.6666667\t1";


        [Fact]
        public void SinglePlayerStartsAGameOfOneHumanLordInTheColoursAndPlanePicked()
        {
            using (HostRun host = new HostRun())
            {
                // Done does nothing until a second lord is there; two lords on one colour stop it too.
                host.Send("click MainGUISinglePlayerButton\nclick SinglePlayerDone\n" +
                    "select PlaneAIRMapType mapType_2C\nselect PlaneAIRLandCov landCoverage_70\n" +
                    "click SinglePlayerLordsTab\nclick LordsSlot2\n" +
                    "click LordsSlot1Swatch\nclick LordsSlot1Color2\nclick LordsSlot2Swatch\nclick LordsSlot2Color2\nclick SinglePlayerDone\nframes 5\n" +
                    "click LordsSlot2Swatch\nclick LordsSlot2Color5\nclick SinglePlayerDone\nframes 300\n");
                List<string> save = host.QuickSave(1);

                // A game of the single-player panel.
                Assert.Equal("Type=SINGLE", GameType(host));
                List<List<string>> lords = HostJobsTests.Lords(save);
                Assert.Equal(2, lords.Count);
                List<string> player = lords.Single(l => l.Contains("Player=True"));
                List<string> ai = lords.Single(l => l.Contains("Player=False"));
                // Slot 2's pick gives it its colour and leaves slot 1's.
                Assert.Equal(Color2, HostJobsTests.Value(player, "Color"));
                Assert.Equal(Color5, HostJobsTests.Value(ai, "Color"));
                // The plane is made as its lists say.
                Assert.Contains("GenerationType=CONTINENTS2", save);
                Assert.Contains("LandCoverage=70", save);

                // The world's menu: Escape opens it, CloseMenuButton closes it; the map's menu button opens it again,
                // WorldGUIMenuButton goes back to the main menu, whose load lists the quick save.
                host.Send("key Escape\nclick CloseMenuButton\nclick CloseMenuButton\nclick OpenMenuButton\nclick WorldGUIMenuButton\nframes 100\nclick LoadGameMMButton\nlabels\n");
                host.WaitFor("savesGridItemTemplate(Clone)/nameLabel: QuickSave", 1);
                Assert.Equal(1, HostRun.Occurrences(host.Errors, "no active object 'CloseMenuButton'"));
            }
        }

        [Fact]
        public void CustomLordsPlayAHotSeatBetweenTwoHumans()
        {
            using (HostRun host = new HostRun())
            {
                // Slot 1: a custom lord named Vexa, the portrait two on and one back; slot 2: a human, a custom lord left without a name.
                host.Send("click MainGUIHotSeatButton\nclick HotSeatLordsTab\nclick LordsSlot2\nselect LordsSlot2Control mmHs_Human\n" +
                    "select LordsSlot1Template mmHs_CustomLord\nclick nextPortrait\nclick nextPortrait\nclick previousPortrait\ntype LordCreatorName Vexa\n" +
                    "click LordCreatorCircleFIRE\nclick LordCreatorCircleLIFE\nclick LordEditStartSpellsTab\nclick StartSpellsFIRETab\nclick spellsGrid/spellButtonTemplate(Clone)\n" +
                    "click StartSpellsLIFETab\nclick spellsGrid/spellButtonTemplate(Clone)\nclick LordEditBack\nclick proceedButton\nframes 3\n" +
                    "select LordsSlot2Template mmHs_CustomLord\ntype LordCreatorName\n" +
                    "click LordCreatorCircleFIRE\nclick LordCreatorCircleLIFE\nclick LordEditStartSpellsTab\nclick StartSpellsRandomizeButton\nclick LordEditBack\nclick proceedButton\nframes 3\n" +
                    "click HotSeatDone\nframes 300\n");
                int saves = 1;
                List<string> start = host.QuickSave(saves);
                string small = host.QuickSaveText("SmallSave");
                List<List<string>> lords = HostJobsTests.Lords(start);
                Assert.Equal(2, lords.Count);
                Assert.All(lords, l => Assert.Contains("Player=True", l));
                List<string> vexa = lords.Single(l => l.Contains("Name=Vexa"));
                List<string> other = lords.Single(l => !l.Contains("Name=Vexa"));
                string vexaTurn = "CurrentFaction=" + HostJobsTests.Value(vexa, "FactionID");
                // A few frames after the turn passes, the next lord's notice still shows.
                List<string> second = EndTurn(host, "frames 30\nlabels\n", save => !save.Contains(vexaTurn), ref saves);
                List<string> next = EndTurn(host, "frames 300\n", save => save.Contains("Turn=2"), ref saves);

                // The lord without a name gets one of the names the creator draws.
                Assert.Contains(HostJobsTests.Value(other, "Name"), new[] { "Oxiut", "Igdore", "Camlius", "Melai", "Danfeno", "Chitltian", "Zorgadal", "Ysma", "Tlimoran" });
                Assert.Equal("Type=HOT_SEAT", GameType(host));
                // Vexa's portrait is the second after the first (ids from 0), then one back: id 1.
                Assert.DoesNotContain("Exception", host.Errors);
                Assert.Equal("1", HostJobsTests.Value(vexa, "IconID"));
                // Both lords of FIRE and LIFE start with a spell of each: Vexa's picked by hand (FIRE's first), the other's at random.
                Assert.Contains("StartSpells=\t6\t5\n", small);
                Assert.Contains("StartSpells=\t5\t6\n", small);
                // Vexa (slot 1) plays first; ending the turn gives it to the second human, whose
                // notice names them; ending that gives turn 2 to Vexa.
                Assert.Contains("Turn=1", start);
                Assert.Contains(vexaTurn, start);
                Assert.Contains("Turn=1", second);
                Assert.Contains("CurrentFaction=" + HostJobsTests.Value(other, "FactionID"), second);
                Assert.Contains("WGUI/mainPanel/worldMainHUDText/UILabel: " + HostJobsTests.Value(other, "Name"), host.Output.Split('\n'));
                Assert.Contains("Turn=2", next);
                Assert.Contains(vexaTurn, next);
            }
        }

        [Fact]
        public void ACustomLordInAnAISlotPlaysItsTurnOnAnIslandsPlane()
        {
            using (HostRun host = new HostRun())
            {
                // Slot 2 (an AI) takes a custom lord named Brukk; the plane is made of islands (where
                // the nodes' pass often finds no tile kept for it and looks up the nodes' land).
                host.Send("click MainGUISinglePlayerButton\nselect PlaneAIRMapType mapType_Islands\nclick SinglePlayerLordsTab\nclick LordsSlot2\n" +
                    "select LordsSlot2Template mmHs_CustomLord\ntype LordCreatorName Brukk\nclick LordEditBack\nclick proceedButton\nframes 3\n" +
                    "click SinglePlayerDone\nframes 300\n");
                int saves = 1;
                List<string> before = host.QuickSave(saves);
                List<string> after = EndTurn(host, "frames 300\n", save => save.Contains("Turn=2"), ref saves);

                Assert.Contains("GenerationType=ISLANDS", before);
                List<string> ai = HostJobsTests.Lords(after).Single(l => l.Contains("Player=False"));
                Assert.Equal("Brukk", HostJobsTests.Value(ai, "Name"));
                // The custom lord's AI played its turn: its cities build the armies it wants.
                Assert.DoesNotContain(before, l => l.StartsWith("AIArmyType="));
                Assert.Contains(after, l => l.StartsWith("AIArmyType="));
                // The world's menu quits the game.
                host.Send("click OpenMenuButton\nclick WorldGUIExitButton\n");
                host.WaitForExit();
            }
        }

        /// <summary>The game's type, as the last quick save's small part (the saves' list reads it) says.</summary>
        static string GameType(HostRun host)
        {
            return host.QuickSaveText("SmallSave").Split('\n')[0];
        }

        /// <summary>
        /// Ends a human's turn as a user does: T, and while the game selects an army of theirs that
        /// can still move instead, Space skips it. Each T is followed by the steps given and read
        /// back from a quick save, until the save shows the turn ended (so no key reaches the next
        /// human's turn, whatever number of armies the lords start with).
        /// </summary>
        static List<string> EndTurn(HostRun host, string then, Func<List<string>, bool> ended, ref int saves)
        {
            for (int i = 0; i < 8; i++)
            {
                host.Send("key T\n" + then);
                List<string> save = host.QuickSave(++saves);
                if (ended(save)) return save;
                host.Send("key Space\n");
            }
            Assert.Fail("the turn did not end");
            return null;
        }
    }
}
