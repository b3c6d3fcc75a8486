/*
 * Unit tests run spell and event effects against freshly built game objects. Each effect's
 * coroutine is run to completion at once, and the test then checks the city, plane, lord or battle
 * unit fields that the effect changed. Most tests pair an Apply with a Remove and expect the field
 * to return to its exact earlier value, even when Apply runs twice or the controlled plane changes
 * in between. City() supplies the target city, and Run() drains any IEnumerator without waiting
 * for frames.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Events
{
    [Collection("Game")]
    public class EffectTests
    {
        /// <summary>
        /// Builds the smallest city the effects need: ten local flags, so indices 0 to 9 are valid,
        /// and one active spell whose effects list starts empty. The resisted-cast test inspects
        /// that last spell's list.
        /// </summary>
        static WFCity City()
        {
            WFCity city = new GameObject("city").AddComponent<WFCity>();
            city.localFlags = new int[10];
            city.activeSpells.Add(new StrategicSpell { effects = new List<SpellEffect>() });
            return city;
        }

        /// <summary>
        /// Calls MoveNext until it returns false and discards every yielded value, so anything that
        /// would wait for a frame or timer moves on at once.
        /// </summary>
        static void Run(System.Collections.IEnumerator routine)
        {
            while (routine.MoveNext()) { }
        }

        [Fact]
        public void CityFlagEffectAddsOnceAndRemoveGivesTheFlagBackExactly()
        {
            WFCity city = City();
            city.localFlags[2] = 1;
            CityLocalFlagChangeValueEffect effect = new CityLocalFlagChangeValueEffect { flagID = 2, flagValue = 3, resetWhenEnds = true };

            // Applied twice, the flag still goes only from 1 to 4, so the second Apply is expected
            // to add nothing; Remove then restores exactly 1.
            Run(effect.Apply(city, null));
            Run(effect.Apply(city, null));
            Assert.Equal(4, city.localFlags[2]);
            effect.Remove(city);
            Assert.Equal(1, city.localFlags[2]);

            // Without resetWhenEnds the change is kept: 1 plus 3 gives 4 after Apply, and it stays
            // 4 after Remove.
            CityLocalFlagChangeValueEffect lasting = new CityLocalFlagChangeValueEffect { flagID = 2, flagValue = 3 };
            Run(lasting.Apply(city, null));
            lasting.Remove(city);
            Assert.Equal(4, city.localFlags[2]);
        }

        /// <summary>Savage weather at a sure chance destroys every finished building, the first one too.</summary>
        [Fact]
        public void SavageWeatherAtASureChanceDestroysEveryFinishedBuilding()
        {
            WFCity city = City();
            city.CapturedBy = Make.Faction();
            city.CapturedBy.isControledByPlayer = false;
            for (int i = 0; i < 2; i++)
            {
                WFCityBuilding building = new GameObject("building").AddComponent<WFCityBuilding>();
                building.underConstruction = false;
                building.abilities = new List<WFCityBuildingAbility>();
                city.buildings.Add(building);
            }

            // A chance of 100 makes the roll succeed every time, so both finished buildings are
            // expected to be gone, including the one at index 0.
            Run(new SavageWeatherEffect { chance = 100 }.OnTurnStart(city));

            Assert.Empty(city.buildings);
        }

        [Fact]
        public void CityMaxPopulationEffectAddsItsPowerAndRemoveTakesItBack()
        {
            WFCity city = City();
            // A power of 5 with Increase on MaxPopulation lands in maxPopulationBonus: it goes
            // from 0 to 5 on Apply and back to 0 on Remove.
            CEGeneric effect = new CEGeneric { power = 5, targetAttribute = cityAttribute.MaxPopulation, increase = IncreaseDecrease.Increase };

            Run(effect.Apply(city, null));
            Assert.Equal(5, city.maxPopulationBonus);
            effect.Remove(city);
            Assert.Equal(0, city.maxPopulationBonus);
        }

        [Fact]
        public void PlaneFlagEffectRemoveGivesTheControlledPlanesFlagBackExactly()
        {
            WorldPlaneData plane = new WorldPlaneData { id = 7 };
            plane.planeFlags[0] = 1;
            // The static planes list is shared, so it is cleared and refilled: plane 6 at index 0
            // and plane 7 at index 1, with plane 7 controlled when the effect applies.
            WorldUniverse.planes.Clear();
            WorldUniverse.planes.Add(new WorldPlaneData { id = 6 });
            WorldUniverse.planes.Add(plane);
            WorldMapControl.controledPlane = plane;
            WorldSorcererLord lord = Make.Lord();
            lord.spellsAffectingLord.Add(new StrategicSpell { effects = new List<SpellEffect>() });
            PlaneLocalFlagChangeValueEffect effect = new PlaneLocalFlagChangeValueEffect { flagID = 0, flagValue = 3, resetWhenEnds = true };

            Run(effect.Apply(lord));
            Assert.Equal(4, plane.planeFlags[0]);
            // Control moves to plane 6 before Remove, and Remove runs twice. The test expects only
            // the plane that was changed to be restored, from 4 back to 1, and plane 6's flag to
            // stay at 0.
            WorldMapControl.controledPlane = WorldUniverse.planes[0];
            effect.Remove(lord);
            effect.Remove(lord);

            Assert.Equal(1, plane.planeFlags[0]);
            Assert.Equal(0, WorldUniverse.planes[0].planeFlags[0]);
        }

        [Fact]
        public void ALordFlagEventLoadedFromASaveIsRevertedWhenItEnds()
        {
            WorldSorcererLord lord = Make.Lord();
            // The flag effect is checked on WorldTurnManager.currentFaction, so the lord is set
            // there; Apply and Remove themselves are given null.
            WorldTurnManager.currentFaction = lord;
            lord.flags[3] = 1;
            LocalFlagChangeValue effect = new LocalFlagChangeValue { flagID = 3, flagValue = 2, revertable = true };

            // An empty saved-value array is loaded before Apply, as for an event restored from a
            // save. revertable is still expected to hold, so Remove takes the flag from 3 back to
            // 1.
            effect.Load(new string[0], null);
            Run(effect.Apply(null));
            Assert.Equal(3, lord.flags[3]);
            effect.Remove(null);

            Assert.Equal(1, lord.flags[3]);
        }

        [Fact]
        public void DispelEnchantmentGrantsTheGoldThatItsDescriptionShows()
        {
            WorldSorcererLord lord = Make.Lord();
            WorldRandomEventManager manager = new GameObject("WOther").AddComponent<WorldRandomEventManager>();
            manager.currentLord = lord;
            // The lord is wired in through the global event manager's currentLord before Apply.
            WorldGlobal.eventManager = manager;
            float gold = lord.Gold;
            // A fixed seed makes the drawn amount repeat from run to run.
            Random.InitState(5);
            DispelEnchantment effect = new DispelEnchantment { power = new ValueRandomness { Item = new eventRandomValue { min = 10, max = 1000 } } };

            // Applied, then described, as the event panel does.
            Run(effect.Apply(City()));
            MultiKeyLabelManager labels = new MultiKeyLabelManager();
            effect.EventInfo(labels);

            // EventInfo must produce exactly one description with exactly one argument, the amount
            // as text. That amount plus the starting gold must equal the lord's gold, so the shown
            // and the granted amounts are the same draw. The range 10 to 999 admits min but not
            // max.
            int shown = int.Parse((string)Assert.Single(Assert.Single(labels.descriptions).args));
            Assert.InRange(shown, 10, 999);
            Assert.Equal(gold + shown, lord.Gold);
        }

        [Fact]
        public void DoubleCriticalChanceRemoveGivesTheCriticalRangeBackExactly()
        {
            BattleUnit unit = new GameObject("unit").AddComponent<BattleUnit>();
            unit.worldUnit = Make.Unit();
            unit.currentTacticalSpells.Add(new TacticalSpell { effects = new List<SpellEffect>() });
            // Both cases fit doubling 21 minus the range: 19 gives 2, doubled to 4, so 21 minus 4
            // is 17; 20 gives 1, doubled to 2, so 19.
            Attack sword = new Attack { criticalRange = 19 };
            unit.Stats.attacks.Add(sword);
            BattleTile tile = new GameObject("tile").AddComponent<BattleTile>();
            // The effects are given the tile, which holds the unit; the unit carries one tactical
            // spell with an empty effects list.
            tile.unit = unit;

            DoubleCriticalChanceEffect cast = new DoubleCriticalChanceEffect();
            Run(cast.Apply(tile));
            Assert.Equal(17, sword.criticalRange);
            cast.Remove(tile);
            Assert.Equal(19, sword.criticalRange);

            sword.criticalRange = 20;
            DoubleCriticalChanceEffect auto = new DoubleCriticalChanceEffect();
            // AutoApply is a second way in, and Remove is expected to undo it just as it undoes
            // Apply.
            auto.AutoApply(tile);
            Assert.Equal(19, sword.criticalRange);
            auto.Remove(tile);
            Assert.Equal(20, sword.criticalRange);
        }

        [Fact]
        public void KillPopulationEffectTakesItsPercentOfThePeople()
        {
            WFCity city = City();
            city.currentPopulation = 10000f;
            city.lastGrowthLevel = city.GrowthLevel;
            KillPopulationEffect effect = new KillPopulationEffect { power = 20 };

            // A power of 20 acts as a percentage: 20% of 10000 is 2000, which leaves 8000.
            Run(effect.Apply(city, new SpellResolutionResults { Successful = true }));
            Assert.Equal(8000f, city.CurrentPopulation);
        }

        /// <summary>A resisted cast takes no people and leaves no enchantment on the city; one that lands takes between min and max.</summary>
        [Fact]
        public void KillPopulationMinMaxEffectTakesNoPeopleWhenTheCityResists()
        {
            WFCity city = City();
            city.currentPopulation = 10000f;
            city.lastGrowthLevel = city.GrowthLevel;

            // A failed, resisted cast must take nobody and add no effect to the city's last active
            // spell, which is the one City() created.
            Run(new KillPopulationMinMaxEffect { min = 100, max = 200 }.Apply(city, new SpellResolutionResults { Successful = false, Resisted = true }));
            Assert.Equal(10000f, city.CurrentPopulation);
            Assert.Empty(city.activeSpells.Last().effects);

            // A default results object, neither successful nor resisted, is expected to land:
            // taking 100 to 200 from 10000 leaves 9800 to 9900.
            Run(new KillPopulationMinMaxEffect { min = 100, max = 200 }.Apply(city, new SpellResolutionResults()));
            Assert.InRange(city.CurrentPopulation, 9800f, 9900f);
        }

        [Fact]
        public void EventDurationIsDrawnBetweenMinAndMaxOrFixedOrEndsByChance()
        {
            // Seeded so that the hundred draws repeat. With min 2 and max 5, exactly 2, 3 and 4
            // are expected, each at least once, so max is never drawn.
            Random.InitState(11);
            BaseRandomEvent ev = new BaseRandomEvent { eventDuration = new DurationRandomness { ItemElementName = ItemChoiceType.randomNumberOfTurns, Item = new eventRandomValue { min = 2, max = 5 } } };
            HashSet<int> drawn = new HashSet<int>();
            for (int i = 0; i < 100; i++)
            {
                ev.GetEventDuration();
                drawn.Add(ev.finalDuration);
            }
            Assert.Equal(new[] { 2, 3, 4 }, drawn.OrderBy(d => d));
            Assert.Equal(EventDurationRandomnessEnum.Value, ev.durationType);

            // xTurns takes the item itself as a fixed count of turns.
            ev.eventDuration = new DurationRandomness { ItemElementName = ItemChoiceType.xTurns, Item = 6 };
            ev.GetEventDuration();
            Assert.Equal(6, ev.finalDuration);

            // chanceToEnd gives no fixed length: the type becomes Infinite, and the item, 30,
            // becomes interruptChance.
            ev.eventDuration = new DurationRandomness { ItemElementName = ItemChoiceType.chanceToEnd, Item = 30 };
            ev.GetEventDuration();
            Assert.Equal(EventDurationRandomnessEnum.Infinite, ev.durationType);
            Assert.Equal(30, ev.interruptChance);
        }
    }
}
