/*
 * Writes game state with the save code's savers and reads it back through the save engine,
 * checking that the chosen fields keep their values. Load turns saved lines into the engine's
 * static contents and moves the read pointer back to the start. City builds a city on a tile with
 * room for local flags and one empty active spell. Tests set static world state (planes, shown
 * plane, factions, managers) before saving, clear the saved objects, load, and compare.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Saves
{
    [Collection("Game")]
    public class SaverTests
    {
        /// <summary>Reads the saved lines back as the save engine reads a save file.</summary>
        static void Load(List<string> contents)
        {
            // The lines are joined with '\n' and read as UTF-8, as if from a file.
            MemoryStream file = new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", contents)));
            SaveLoadManager.loadBigContents = new SaveLoadEngine().Load(new StreamReader(file));
            // Loaders read from this pointer on, so it must start at 0 unless a test moves it.
            SaveLoadManager.linePointer = 0;
        }

        static WFCity City(WorldFaction owner, WorldTileData tile)
        {
            WFCity city = new GameObject("city").AddComponent<WFCity>();
            // Ten slots, so flag ids 0 to 9 can be indexed.
            city.localFlags = new int[10];
            // City effects loaded later join this first active spell; the flag test checks that
            // its effect list holds one entry.
            city.activeSpells.Add(new StrategicSpell { effects = new List<SpellEffect>() });
            city.CapturedBy = owner;
            city.tile = tile;
            tile.worldFeature = city;
            return city;
        }

        [Fact]
        public void PlaneSaverWritesWhetherTheCityIsTheSummoningCircleApartFromTheCapital()
        {
            // One row of two tiles; the savers walk them in x order.
            WorldPlaneData plane = new WorldPlaneData { id = 0, width = 2, height = 1, tiles = new WorldTileData[2, 1] };
            for (int x = 0; x < 2; x++) plane.tiles[x, 0] = new WorldTileData(x, 0, false) { plane = plane };
            WorldSorcererLord lord = Make.Lord(4);
            WFCity capital = City(lord, plane.tiles[0, 0]);
            WFCity circle = City(lord, plane.tiles[1, 0]);
            lord.capital = capital;
            lord.summmoningCircle = circle;
            WorldUniverse.planes.Clear();
            WorldUniverse.planes.Add(plane);
            WorldMapControl.controledPlane = plane;

            List<string> contents = new List<string>();
            new PlaneSaver(null).SavePlanes(contents);

            List<string> flags = contents.Select(l => l.Trim()).Where(l => l.StartsWith("Capital=") || l.StartsWith("SummoningTo=")).ToList();
            // The expected order follows the tiles: the capital's city at x 0 writes Capital=True
            // and SummoningTo=False, then the circle's at x 1 writes Capital=False and
            // SummoningTo=True.
            Assert.Equal(new[] { "Capital=True", "SummoningTo=False", "Capital=False", "SummoningTo=True" }, flags);
        }

        [Fact]
        public void AUnitThatEscapedABattleIsStillEscapedAfterSaveAndLoad()
        {
            // The load runs on the save manager's coroutines; its folders go to a HOME of the test's own.
            string home = System.Environment.GetEnvironmentVariable("HOME");
            DirectoryInfo ownHome = Directory.CreateTempSubdirectory();
            System.Environment.SetEnvironmentVariable("HOME", ownHome.FullName);
            // The manager is made only if none exists yet. HOME is restored and the temporary
            // folder deleted right after, so they matter only while it is being made.
            if (Singleton<SaveLoadManager>.Me == null) new GameObject("saves").AddComponent<SaveLoadManager>();
            System.Environment.SetEnvironmentVariable("HOME", home);
            ownHome.Delete(true);
            if (Singleton<WorldArmyManager>.Me == null) new GameObject("armies").AddComponent<WorldArmyManager>();
            DLCManager.Init(new List<DLCType>());
            // One squad entry per army type, each allowing MELEE units only. This matches the
            // MELEE type given to the unit's template below.
            if (AIConstants.Other == null)
                AIConstants.Other = new AIOtherConstants { armySquadInfos = System.Enum.GetValues<AIArmyType>().Select(t => new AIArmySquadInfo { armyType = t, availableUnitTypes = new[] { AIUnitType.MELEE } }).ToList() };
            WorldPlaneData plane = new WorldPlaneData { id = 0, width = 1, height = 1, tiles = new WorldTileData[1, 1] };
            // A tile copy holds its army without a map around it.
            plane.tiles[0, 0] = new WorldTileData(new WorldTileData(0, 0, false) { plane = plane });
            WorldSorcererLord lord = Make.Lord(4);
            WorldTurnManager.factions = new List<WorldFaction> { lord };
            WorldUnitData unit = Make.Unit(Make.Stats(), lord);
            unit.template.AITypes = new List<AIUnitType> { AIUnitType.MELEE };
            // The army manager's template table maps the unit's id to the template the unit
            // already holds.
            Singleton<WorldArmyManager>.Me.unitsTemplate = new Dictionary<int, WorldUnitTemplate> { { unit.id, unit.template } };
            unit.army.units.Add(unit);
            plane.tiles[0, 0].army = unit.army;
            unit.escaped = true;
            WorldUniverse.planes.Clear();
            WorldUniverse.planes.Add(plane);
            WorldMapControl.controledPlane = plane;

            List<string> contents = new List<string>();
            new PlaneSaver(null).SavePlanes(contents);
            // The army is taken off the tile before loading, so any army found there afterwards
            // was put back by the load.
            plane.tiles[0, 0].army = null;
            Load(contents);
            // Plane loading starts at the saved "PlaneDetails= {" line rather than at the top of
            // the contents.
            SaveLoadManager.linePointer = contents.IndexOf("PlaneDetails= {");
            WorldGlobal.isLoadGame = true;
            try
            {
                // Unity runs a started coroutine at once up to its first yield. The assertion
                // below relies on the army being restored within that part.
                Singleton<SaveLoadManager>.Me.StartCoroutine(Singleton<SaveLoadManager>.Me.planeSaver.LoadPlanes());
            }
            finally
            {
                // The load flag is reset even if starting the load throws, so later tests in the
                // collection don't run as a load.
                WorldGlobal.isLoadGame = false;
            }

            // Exactly one unit must come back, with its escaped mark still set.
            Assert.True(Assert.Single(plane.tiles[0, 0].army.units).escaped);
        }

        [Fact]
        public void GlobalEventsKeepTheirDurationThroughSaveAndLoad()
        {
            WorldRandomEventManager events = new GameObject("events").AddComponent<WorldRandomEventManager>();
            WorldGlobal.eventManager = events;
            WorldTurnManager.factions = new List<WorldFaction>();
            BaseRandomEvent preset = new BaseRandomEvent { targetsAllPlayers = true,
                eventAction = new[] { new eventAction { actionEffects = new eventActionActionEffects { Items = new BaseEventEffect[0] } } } };
            // The preset sits at index 1 behind a blank event, so the load has to match it and not
            // just take the first possible event.
            events.possibleEvents = new List<BaseRandomEvent> { new BaseRandomEvent(), preset };
            BaseRandomEvent timed = preset.Clone(), open = preset.Clone();
            // Both active events are clones that point back at the same preset, and the load must
            // restore that exact instance.
            timed.originalEvent = open.originalEvent = preset;
            timed.durationType = EventDurationRandomnessEnum.Value;
            timed.finalDuration = 4;
            open.durationType = EventDurationRandomnessEnum.Infinite;
            open.interruptChance = 30;
            events.activeGlobalEvents = new List<BaseRandomEvent> { timed, open };

            List<string> contents = new List<string>();
            new ActiveEventsSaver(null).SaveActiveEvents(contents);
            // The active list is emptied before loading, so the two events counted below come from
            // the load, in their saved order.
            events.activeGlobalEvents = new List<BaseRandomEvent>();
            Load(contents);
            new ActiveEventsSaver(null).LoadActiveEvents();

            Assert.Equal(2, events.activeGlobalEvents.Count);
            Assert.All(events.activeGlobalEvents, e => Assert.Same(preset, e.originalEvent));
            Assert.Equal(EventDurationRandomnessEnum.Value, events.activeGlobalEvents[0].durationType);
            Assert.Equal(4, events.activeGlobalEvents[0].finalDuration);
            Assert.Equal(EventDurationRandomnessEnum.Infinite, events.activeGlobalEvents[1].durationType);
            Assert.Equal(30, events.activeGlobalEvents[1].interruptChance);
        }

        [Fact]
        public void CityFlagEffectLoadedFromItsSaveHoldsTheFlagAndRemovesIt()
        {
            CityLocalFlagChangeValueEffect saved = new CityLocalFlagChangeValueEffect { flagID = 2, flagValue = 3, resetWhenEnds = true };
            WFCity city = City(Make.Faction(), new WorldTileData(0, 0, false));

            CityLocalFlagChangeValueEffect loaded = new CityLocalFlagChangeValueEffect();
            // The effect is loaded from the space-split text of an effect holding flag 2, value 3
            // and reset on end. Loading alone writes 3 into flag 2.
            loaded.Load(city, saved.Save().Split(' ').ToList());
            Assert.Equal(3, city.localFlags[2]);
            Assert.Single(city.activeSpells[0].effects);

            // Because resetWhenEnds was saved as true, Remove returns flag 2 to 0.
            loaded.Remove(city);
            Assert.Equal(0, city.localFlags[2]);
        }

        [Fact]
        public void CitySetFlagEffectLoadedFromItsSaveClearsTheFlagWhenItEnds()
        {
            CityLocalFlagSetValueEffect saved = new CityLocalFlagSetValueEffect { flagID = 2, flagValue = 3, resetWhenEnds = true };
            WFCity city = City(Make.Faction(), new WorldTileData(0, 0, false));

            CityLocalFlagSetValueEffect loaded = new CityLocalFlagSetValueEffect();
            loaded.Load(city, saved.Save().Split(' ').ToList());
            Assert.Equal(3, city.localFlags[2]);

            loaded.Remove(city);
            Assert.Equal(0, city.localFlags[2]);
        }

        [Fact]
        public void MaxLevelEffectLoadedFromItsSaveGivesTheSavedLevelBackOnRemove()
        {
            WorldUnitData unit = Make.Unit();
            // The unit is at level 6, so a level of 2 after Remove can only have come from the
            // save.
            unit.stats.level = 6;
            unit.defaultStrategicSpells.Add(new StrategicSpell { effects = new List<SpellEffect>() });

            MaxLevelEffect loaded = new MaxLevelEffect();
            loaded.Load(unit, new MaxLevelEffect { originalLevel = 2 }.Save().Split(' ').ToList());
            // The saved text of this effect is just the level, so a reload saves "2" again.
            Assert.Equal("2", loaded.Save());

            loaded.Remove(unit);
            Assert.Equal(2, unit.stats.level);
        }
    }
}
