/*
 * Loads three striking spell effects and one flag-giving effect from their saved text and checks
 * that each acts on the plane named in the save, not on the plane being shown. World builds the
 * shared static state: the plane list, the shown plane, the faction list, and a rival city on the
 * second plane. Enchant links each effect to a lord-owned spell before Load runs. Each test then
 * feeds Load the space-split Save output of a fresh effect that holds only selectedPlaneID.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Saves
{
    /// <summary>
    /// A lord's lasting spell that strikes the plane shown when it was cast, loaded from its save
    /// on a world of two planes (the second one struck), as the lord enchantments' loader loads it.
    /// </summary>
    [Collection("Game")]
    public class PlaneEffectSaveTests
    {
        /// <summary>
        /// Steps a coroutine to its end on the calling thread. Yielded values are ignored, so a
        /// yielded wait or inner enumerator is not itself run.
        /// </summary>
        static void Run(System.Collections.IEnumerator routine)
        {
            while (routine.MoveNext()) { }
        }

        /// <summary>Two planes, the prime one shown; a rival's city with one finished building on the second.</summary>
        static WorldSorcererLord World(out WorldPlaneData struck, out WFCity city)
        {
            // The prime plane is the one shown, so an effect that fell back to the shown plane
            // would miss the city, and the tests would see that.
            WorldPlaneData prime = new WorldPlaneData { id = 0, type = PlaneType.PRIME };
            struck = new WorldPlaneData { id = 1, type = PlaneType.SHADOW };
            // The plane list is static and shared by the collection's tests, so it is cleared and
            // rebuilt on every call.
            WorldUniverse.planes.Clear();
            WorldUniverse.planes.Add(prime);
            WorldUniverse.planes.Add(struck);
            WorldMapControl.controledPlane = prime;

            WorldSorcererLord lord = Make.Lord(1);
            WorldSorcererLord rival = Make.Lord(2);
            // Both factions are active and the rival is not the player's, so the rival is a real
            // target.
            lord.active = rival.active = true;
            rival.isControledByPlayer = false;
            WorldTurnManager.factions = new List<WorldFaction> { lord, rival };

            city = new GameObject("city").AddComponent<WFCity>();
            // The city belongs to the rival and sits on the struck plane, so any damage or flag
            // the tests see came through that plane.
            city.CapturedBy = rival;
            city.tile = new WorldTileData(0, 0, false) { plane = struck };
            // The tile and the city point at each other, so code can reach the city from the tile.
            city.tile.worldFeature = city;
            WFCityBuilding building = new GameObject("building").AddComponent<WFCityBuilding>();
            // One finished building with an empty ability list; the destroying effects are
            // expected to take it.
            building.underConstruction = false;
            building.abilities = new List<WFCityBuildingAbility>();
            city.buildings.Add(building);
            rival.cities.Add(city);
            return lord;
        }

        /// <summary>Gives the lord the spell that the loader gives it, the effect's parent.</summary>
        static void Enchant(WorldSorcererLord lord, SpellEffect loaded)
        {
            // The container's owner is the lord, which ties the spell, and so the effect, to the
            // casting faction.
            StrategicSpell spell = new StrategicSpell { effects = new List<SpellEffect>(), container = new GlobalPlayerEnchantmentContainer { owner = lord } };
            lord.spellsAffectingLord.Add(spell);
            loaded.strategicSpellParent = spell;
        }

        [Fact]
        public void CorruptAtmosphereLoadedFromItsSaveNamesThePlaneItWasCastOn()
        {
            WorldSorcererLord lord = World(out WorldPlaneData struck, out WFCity city);
            CorruptAtmosphereEffect loaded = new CorruptAtmosphereEffect { damageDies = Make.Dice(1, DamageType.Fire).ToArray() };
            Enchant(lord, loaded);

            // The saved text comes from an effect that holds only the plane id (1 here), which is
            // all the loaded effect gets about its plane.
            loaded.Load(lord, new CorruptAtmosphereEffect { selectedPlaneID = struck.id }.Save().Split(' ').ToList());

            Assert.True(loaded.AppliedEffectInfo());
            // args[1] must be the localized name of the struck SHADOW plane, not of the shown
            // PRIME one.
            Assert.Equal(Localization.Localize(PlaneType.SHADOW.ToString()), loaded.effectDescription.args[1]);
        }

        [Fact]
        public void EarthquakeLoadedFromItsSaveStrikesThePlaneItWasCastOn()
        {
            WorldSorcererLord lord = World(out WorldPlaneData struck, out WFCity city);
            // With a destruction chance of 100 the one building is expected to fall whatever the
            // roll, and the empty dice deal no damage.
            EarthquakeEffect loaded = new EarthquakeEffect { destructionChance = 100, damageDice = new DamageDie[0] };
            Enchant(lord, loaded);

            loaded.Load(lord, new EarthquakeEffect { selectedPlaneID = struck.id }.Save().Split(' ').ToList());
            Run(loaded.Apply(lord));

            Assert.Empty(city.buildings);
        }

        [Fact]
        public void MeteorStormLoadedFromItsSaveStrikesItsPlaneAndDropsFromTheQueueWhatNeededTheBuilding()
        {
            WorldSorcererLord lord = World(out WorldPlaneData struck, out WFCity city);
            // The building is an ALTAR so that a queued entry can depend on it.
            city.buildings[0].type = WFCityBuildingType.ALTAR;
            city.buildQueue.Add(new WFCityBuildQueueEntry { housing = true });
            city.buildQueue.Add(new WFCityBuildQueueEntry { building = new WFCityBuildingTemplate { requiredBuildings = new List<WFCityBuildingType> { WFCityBuildingType.ALTAR } } });
            MeteorStormEffect loaded = new MeteorStormEffect { destructionChance = 100, damageDies = new DamageDie[0] };
            Enchant(lord, loaded);

            loaded.Load(lord, new MeteorStormEffect { selectedPlaneID = struck.id }.Save().Split(' ').ToList());
            Run(loaded.Apply(lord));

            Assert.Empty(city.buildings);
            // One of the two queued entries required the destroyed ALTAR, so exactly one entry is
            // expected to remain.
            Assert.Single(city.buildQueue);
        }

        [Fact]
        public void DomainOfStormsLoadedFromItsSaveGivesBackTheFlagOfThePlaneItWasCastOn()
        {
            WorldSorcererLord lord = World(out WorldPlaneData struck, out WFCity city);
            DomainofStormsEffect loaded = new DomainofStormsEffect();
            Enchant(lord, loaded);

            loaded.Load(lord, new DomainofStormsEffect { selectedPlaneID = struck.id }.Save().Split(' ').ToList());
            // Loading alone sets the struck plane's flag and the flag of the faction holding a
            // city there, which is the rival, while the caster's own flag stays 0.
            Assert.Equal(1, struck.planeFlags[(int)PlaneFlags.Flags.DomainofStorms]);
            Assert.Equal(1, city.CapturedBy.factionFlags[(int)FactionFlags.Flags.DomainofStorms]);
            Assert.Equal(0, lord.factionFlags[(int)FactionFlags.Flags.DomainofStorms]);
            loaded.Remove(lord);

            Assert.Equal(0, struck.planeFlags[(int)PlaneFlags.Flags.DomainofStorms]);
            // After Remove, both the struck plane and the shown plane (index 0) must hold 0, along
            // with the rival's faction flag.
            Assert.Equal(0, WorldUniverse.planes[0].planeFlags[(int)PlaneFlags.Flags.DomainofStorms]);
            Assert.Equal(0, city.CapturedBy.factionFlags[(int)FactionFlags.Flags.DomainofStorms]);
        }
    }
}
