using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The jobs of heroes, inns and items, and of diplomacy between lords, run through the host.
    /// Where a job needs a state that takes many turns to come (lords that have met, an inn beside
    /// the player's army), the quick save is changed to it and loaded back (F9), as a saved game is.
    /// </summary>
    [Collection("HostHeroes")]
    public class HeroesTests
    {
        /// <summary>
        /// The forge: its window shows the item's subtype and cost; crafting spends the lord's
        /// spellcraft of the turn and queues the item, which is stored once its cost is paid (turns
        /// later). Equipping: the item dragged from the forge's grid onto the hero's chest slot is
        /// worn, and dragged back it is not.
        /// </summary>
        [Fact]
        public void ForgeCraftsAnItemAndAHeroWearsIt()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame + "click forgeButton\nlabels\nclick ItemsCreateButton\n");
                host.WaitFor("Cost: 20", 1);
                Assert.Contains("itemSubtype_PADDEDARM", host.Output);
                List<string> crafting = host.QuickSave(1);
                List<string> player = HostJobsTests.Lords(crafting).Single(l => l.Contains("Player=True"));
                // The turn's spellcraft (5) went into the item: none is left, the item waits in the queue.
                Assert.StartsWith("RemainingSpellcraft=0", player.Single(l => l.StartsWith("RemainingSpellcraft=")));
                Assert.Contains("CraftingQueue= {", crafting);

                host.Send("click forgeButton\n" + HostJobsTests.EndTurn + HostJobsTests.EndTurn + HostJobsTests.EndTurn);
                List<string> crafted = host.QuickSave(2);
                List<string> lord = HostJobsTests.Lords(crafted).Single(l => l.Contains("Player=True"));
                int vault = lord.IndexOf("ItemsVault= {");
                Assert.True(vault >= 0, "the crafted item is not stored");
                List<string> item = lord.Skip(vault).ToList();
                string id = HostJobsTests.Value(item, "ID");
                Assert.Equal("ARMOR", HostJobsTests.Value(item, "Type"));

                // The forge's hero mode shows the hero's slots; the item goes onto the chest, and back.
                host.Send("click forgeButton\nclick heroButton\ndrag 000 SlotCHEST\n");
                List<string> worn = host.QuickSave(3);
                Assert.Contains("Items=\t" + id + " CHEST", worn);
                host.Send("drag SlotCHEST itemsCatcher\n");
                List<string> off = host.QuickSave(4);
                Assert.DoesNotContain(off, l => l.StartsWith("Items=") && l.Contains(id + " CHEST"));
            }
        }

        /// <summary>
        /// Diplomacy with the lord met: a gift of gold is accepted and the gold moves; an empty
        /// offer is rejected; the relations show the state (peace). A click on an action that isn't
        /// there changes nothing.
        /// </summary>
        [Fact]
        public void DiplomacyOffersGoToTheOtherLord()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame);
                host.QuickSave(1);
                LoadChanged(host, save => save.Replace("EverMet=False", "EverMet=True"));
                List<string> before = host.QuickSave(2);

                // The other lord takes a gift as it likes the giver (a chance): it is offered again until taken.
                host.Send("click diplomacyButton\n");
                for (int i = 1; i <= 10 && !host.Output.Contains("offers/infoLabel: ACCEPTED"); i++)
                {
                    host.Send("click GiveGold\nclick 0GiveGold0\ntype Input0 50\nclick DiplomacyProceedButton\nlabels\n");
                    host.WaitFor("offers/infoLabel: ", i);
                }
                Assert.Contains("offers/infoLabel: ACCEPTED", host.Output);
                List<string> after = host.QuickSave(3);
                Func<List<string>, string, float> gold = (save, player) => float.Parse(HostJobsTests.Value(HostJobsTests.Lords(save).Single(l => l.Contains("Player=" + player)), "Gold"), System.Globalization.CultureInfo.InvariantCulture);
                Assert.Equal(gold(before, "True") - 50, gold(after, "True"));
                Assert.Equal(gold(before, "False") + 50, gold(after, "False"));

                int answers = Count(host.Output, "offers/infoLabel: ");
                host.Send("click DiplomacyProceedButton\nlabels\n");
                host.WaitFor("offers/infoLabel: ", answers + 1);
                Assert.EndsWith("offers/infoLabel: REJECTED", host.Output.Split('\n').Last(l => l.Contains("offers/infoLabel: ")));

                host.Send("click GiveLands\nclick DiplomacyRelationsTab\nlabels\n");
                host.WaitFor("/Relation: PEACE", 1);
                Assert.Contains("host: no active object 'GiveLands'", host.Errors);
            }
        }

        static int Count(string text, string part)
        {
            int n = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal)) n++;
            return n;
        }

        /// <summary>Rewrites the quick save with the change, and loads it (F9).</summary>
        internal static void LoadChanged(HostRun host, Func<string, string> change)
        {
            string file = Path.Combine(host.WorkingFolder, "Documents", "DorvoNor", "Worlds of Magic", "Saves", "Autosave", "QuickSave.WoMSaveFile");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Update))
            {
                ZipArchiveEntry entry = zip.GetEntry("SaveGame");
                string text;
                using (StreamReader reader = new StreamReader(entry.Open())) text = reader.ReadToEnd();
                entry.Delete();
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("SaveGame").Open(), new UTF8Encoding(false))) writer.Write(change(text));
            }
            host.Send("key F9\nframes 600\n");
            host.WaitFor("Load Completed", 1);
            host.Send("frames 10\n");
        }
    }
}
