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

        [Fact]
        public void CastingAKnownSpellOnACitySpendsManaAndEnchantsItUntilDispelled()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame);
                Func<List<string>, int> mana = save => int.Parse(HostJobsTests.Value(HostJobsTests.Lords(save).Single(l => l.Contains("Player=True")), "Mana"));
                int before = mana(host.QuickSave(1));

                // The spellbook's first spell (a city's enchantment, known from the start) is cast at once and stored.
                host.Send("key F6\nclick MagicCastingButton\nclick CastItem1\nclick MagicCastingCastButton\n");
                Assert.Equal(before - 4, mana(host.QuickSave(2)));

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
                host.QuickSave(4);
                Assert.DoesNotContain("playerDragPanel/grid/00/spellName", Since(host, mark));
            }
        }
    }
}
