using System.Collections.Generic;
using Tests.Support;
using Xunit;

namespace Tests.Magic
{
    /// <summary>
    /// The forge's queue at the turn's end: it is paid from the lord's mana within the turn's
    /// spellcraft, the items one after another.
    /// </summary>
    [Collection("Game")]
    public class CraftingTests
    {
        [Fact]
        public void TheNextItemGetsOnlyWhatTheFinishedOneLeftOfTheSpellcraft()
        {
            // An AI lord: with little mana it starts no cast, and a finished item tells no player.
            WorldSorcererLord lord = Make.Lord();
            lord.isControledByPlayer = false;
            lord.spellcraft = 6;
            lord.manaCrystals = 20;
            Item first = new ItemMisc { cost = 4 }, second = new ItemMisc { cost = 10 };
            lord.itemsCraftingQueue.AddRange(new List<Item> { first, second });

            lord.PaySorcererUpkeep();

            Assert.Contains(first, lord.items);
            Assert.Equal(new[] { second }, lord.itemsCraftingQueue);
            Assert.Equal(2, second.currentExpenditure);
            Assert.Equal(0, lord.remainingSpellcraftItems);
            Assert.Equal(14, lord.manaCrystals);
        }
    }
}
