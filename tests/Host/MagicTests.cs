using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The jobs of magic, run through the host as a user plays them: research from the research
    /// spellbook (F8), the power split of the magic panel (F6), and a known spell cast from the
    /// casting spellbook on a city, listed with its upkeep and dispelled.
    /// </summary>
    [Collection("HostMagic")]
    public class MagicTests
    {
        /// <summary>What the host printed after the mark (a length of its output).</summary>
        static string Since(HostRun host, int mark)
        {
            return host.Output.Substring(mark);
        }

        /// <summary>The last value that a label (by the end of its path) shows in the text.</summary>
        static string Label(string text, string path)
        {
            string line = text.Split('\n').LastOrDefault(l => l.Contains("/" + path + ": "));
            Assert.True(line != null, "no label " + path + " in:\n" + text);
            return line.Substring(line.IndexOf("/" + path + ": ", StringComparison.Ordinal) + path.Length + 3);
        }

        [Fact]
        public void ResearchPicksASpellOfTheListTheSplitFeedsItAndTheTurnsLearnIt()
        {
            using (HostRun host = new HostRun())
            {
                // F8 lists the spells the lord can research; the labels are read once a save follows them.
                host.Send(HostJobsTests.NewGame + "key F8\nlabels\n");
                host.QuickSave(1);
                Match slot = Regex.Match(host.Output, @"researchPanel/\w+/(ResearchItem\d)/name: spellStoneWard");
                Assert.True(slot.Success, "the research spellbook lists no spellStoneWard:\n" + host.Output);

                int mark = host.Output.Length;
                host.Send("click " + slot.Groups[1].Value + "\nclick MagicResearchCloseButton\nkey F6\nlabels\n");
                host.QuickSave(2);
                string panel = Since(host, mark);
                Assert.Equal("spellStoneWard", Label(panel, "magicPanel/spellResearchName"));
                Assert.NotEqual("-", Label(panel, "magicPanel/spellResearchTurnCounter"));

                // The research slider moved up gives research more of the lord's power.
                int research = int.Parse(Label(panel, "magicPanel/researchBallLabel"));
                mark = host.Output.Length;
                host.Send("slide researchBall 1\nlabels\n");
                host.QuickSave(3);
                Assert.True(int.Parse(Label(Since(host, mark), "magicPanel/researchBallLabel")) > research, Since(host, mark));

                // The turn's research completes the spell: the casting spellbook holds it.
                mark = host.Output.Length;
                host.Send("key Escape\n" + HostJobsTests.EndTurn + "key F6\nclick MagicCastingButton\nlabels\n");
                host.QuickSave(4);
                string after = Since(host, mark);
                Assert.Matches(@"castingPanel/\w+/CastItem\d/name: spellStoneWard", after);
            }
        }

        /// <summary>A hot-seat game of two players (the second takes slot 2).</summary>
        const string TwoPlayers = "click MainGUIHotSeatButton\nclick HotSeatLordsTab\nclick LordsSlot2\nselect LordsSlot2Control mmHs_Human\nclick HotSeatDone\nframes 300\n";

        /// <summary>
        /// Casts the spell, found by its name in the casting spellbook (the save, the k-th, waits for
        /// its list), and takes it to its target: the lord's own spells take effect at once.
        /// </summary>
        static void Cast(HostRun host, string spell, int save)
        {
            int mark = host.Output.Length;
            host.Send("key F6\nclick MagicCastingButton\nlabels\n");
            host.QuickSave(save);
            Match slot = Regex.Match(Since(host, mark), @"castingPanel/\w+/(CastItem\d)/name: " + spell);
            Assert.True(slot.Success, "the casting spellbook holds no " + spell + ":\n" + Since(host, mark));
            host.Send("click " + slot.Groups[1].Value + "\nclick MagicCastingCastButton\n"
                + "key F6\nclick MagicCastingButton\nclick storedTab\nclick CastItem1\nclick SpellReminderCast\nframes 5\n");
        }

        /// <summary>The faction whose active enchantments hold the spell in the save.</summary>
        static string EnchantmentOwner(List<string> save, int spell)
        {
            int at = save.IndexOf(save.First(l => l.StartsWith("Spell= " + spell + " ")));
            return save.Take(at).Last(l => l.StartsWith("FactionID="));
        }

        [Fact]
        public void SpellBindingTakesARivalsEnchantmentAndCancellingLeavesIt()
        {
            using (HostRun host = new HostRun())
            {
                // The first player researches the binding spell; the second casts a lasting enchantment of his own.
                host.Send(TwoPlayers + "key F8\nlabels\n");
                host.QuickSave(1);
                Match slot = Regex.Match(host.Output, @"researchPanel/\w+/(ResearchItem\d)/name: spellSpellSnare");
                Assert.True(slot.Success, host.Output);
                host.Send("click " + slot.Groups[1].Value + "\nclick MagicResearchCloseButton\n" + HostJobsTests.EndTurn);
                Cast(host, "spellClearThought", 2);
                host.Send(HostJobsTests.EndTurn);
                string rival = EnchantmentOwner(host.QuickSave(3), 4);
                Assert.NotEqual("FactionID=0", rival);

                // The binding window lists the rival's enchantment; cancelling leaves it his.
                Cast(host, "spellSpellSnare", 4);
                int mark = host.Output.Length;
                host.Send("labels\nclick spellBindingTemplate(Clone)\nclick SpellBindingCancel\nframes 5\n");
                Assert.Equal(rival, EnchantmentOwner(host.QuickSave(5), 4));
                Assert.Equal("spellClearThought", Label(Since(host, mark), "spellBindingTemplate(Clone)/nameLabel"));

                // The next turn's binding takes it; confirmed with no row chosen, the window closes
                // as a cancel does and the stored spell binds it after.
                host.Send(HostJobsTests.EndTurn + HostJobsTests.EndTurn);
                Cast(host, "spellSpellSnare", 6);
                host.Send("click dispelButton\nframes 5\n");
                Assert.Equal(rival, EnchantmentOwner(host.QuickSave(7), 4));
                host.Send("key F6\nclick MagicCastingButton\nclick storedTab\nclick CastItem1\nclick SpellReminderCast\nframes 5\n"
                    + "click spellBindingTemplate(Clone)\nclick dispelButton\nframes 5\n");
                Assert.Equal("FactionID=0", EnchantmentOwner(host.QuickSave(8), 4));
            }
        }

        [Fact]
        public void CastingAKnownSpellOnACitySpendsManaAndEnchantsItUntilDispelled()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame);
                Func<List<string>, string, double> lord = HostJobsTests.PlayerNumber;
                double before = lord(host.QuickSave(1), "Mana");

                // The spellbook's first spell (a city's enchantment, known from the start) is cast at once and stored.
                host.Send("key F6\nclick MagicCastingButton\nclick CastItem1\nclick MagicCastingCastButton\n");
                Assert.Equal(before - 4, lord(host.QuickSave(2), "Mana"));

                // The stored spell's reminder asks for a city; the next city of the lord takes it.
                int mark = host.Output.Length;
                host.Send("key F6\nclick MagicCastingButton\nclick storedTab\nclick CastItem1\nclick SpellReminderCast\nkey N\nframes 5\n"
                    + "key F6\nclick MagicEnchantmentsTab\nlabels\n");
                host.QuickSave(3);
                string listed = Since(host, mark);
                Assert.Equal("spellHearthWard", Label(listed, "playerDragPanel/grid/00/spellName"));
                Assert.Equal("1", Label(listed, "playerDragPanel/grid/00/upkeepCost"));

                // A click on the spell offers to dispel it; yes takes it off the list.
                mark = host.Output.Length;
                host.Send("click 00/spell\nclick DispelOwnGEYes\nlabels\n");
                List<string> save = host.QuickSave(4);
                Assert.DoesNotContain("playerDragPanel/grid/00/spellName", Since(host, mark));

                // The alchemy tab opens turning mana into gold: the slider at half sets the amounts, the transmute pays them.
                mark = host.Output.Length;
                host.Send("click MagicAlchemyButton\nslide alchemySlider 0.5\nlabels\nclick MagicAlchemyTransmuteButton\n");
                List<string> transmuted = host.QuickSave(5);
                int spent = int.Parse(Label(Since(host, mark), "alchemyLeftAmountLabel")), got = int.Parse(Label(Since(host, mark), "alchemyRightAmountLabel"));
                Assert.True(spent > 0 && got > 0, Since(host, mark));
                Assert.Equal(lord(save, "Mana") - spent, lord(transmuted, "Mana"));
                Assert.Equal(lord(save, "Gold") + got, lord(transmuted, "Gold"), 2);

                // The switch turns gold into mana; a transmute with the slider at 0 changes nothing.
                host.Send("click MagicAlchemySwitchButton\nslide alchemySlider 0.5\nclick MagicAlchemyTransmuteButton\nclick MagicAlchemyTransmuteButton\n");
                save = host.QuickSave(6);
                Assert.True(lord(save, "Gold") < lord(transmuted, "Gold") && lord(save, "Mana") > lord(transmuted, "Mana"));
            }
        }
    }
}
