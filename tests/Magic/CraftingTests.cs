using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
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

        [Fact]
        public void TheQueueGetsOnlyTheManaThatTheCastLeft()
        {
            WorldSorcererLord lord = Make.Lord();
            lord.isControledByPlayer = false;
            lord.masteries = new bool[14];
            WorldTurnManager.currentFaction = lord;
            lord.spellcraft = 6;
            lord.manaCrystals = 8;
            lord.currentlyCastSpell = new StrategicSpell { spellCircles = new[] { SpellCircle.LIFE }, descriptors = new descriptorType[0], manaCastCost = 20 };
            Item item = new ItemMisc { cost = 10 };
            lord.itemsCraftingQueue.Add(item);

            lord.PaySorcererUpkeep();

            Assert.Equal(6, lord.currentlyCastSpell.currentCastCost);
            Assert.Equal(2, item.currentExpenditure);
            Assert.Equal(0, lord.manaCrystals);
        }

        /// <summary>
        /// The forge offers the special materials beside the lord's cities that have a smithy (each
        /// race's, as the data has it) finished, and none beside a city without one.
        /// </summary>
        [Fact]
        public void ALordUsesTheSpecialMaterialsBesideACityWithASmithy()
        {
            XMLParser xml = new GameObject("xml").AddComponent<XMLParser>();
            xml.Init();
            Dictionary<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>> buildings = xml.GetBuildingsTemplates();
            foreach (FactionRace race in buildings.Keys)
            {
                WorldSorcererLord lord = Make.Lord();
                lord.AIStats = new AIFactionStats();
                WFCity city = new GameObject("city").AddComponent<WFCity>();
                city._AdjacentTileListUsable = new[] { new WorldTileData(0, 0, false) { resource = WorldTileResources.MITHRIL }, new WorldTileData(1, 0, false) { resource = WorldTileResources.GOLD } };
                lord.cities.Add(city);
                Assert.Empty(lord.SharedUsableResources);

                WFCityBuilding smithy = new GameObject("smithy").AddComponent<WFCityBuilding>();
                smithy.abilities = buildings[race][WFCityBuildingType.SMITHY].abilities;
                city.buildings.Add(smithy);
                Assert.Empty(lord.SharedUsableResources);
                smithy.underConstruction = false;
                Assert.Equal(new[] { WorldTileResources.MITHRIL }, lord.SharedUsableResources);
            }
        }
    }
}
