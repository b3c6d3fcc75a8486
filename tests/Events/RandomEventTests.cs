/*
 * Tests run random events end to end. The game's shipped event list is deserialized from XML, a
 * world event panel and a message panel are built by hand, and events are then drawn, applied,
 * shown, clicked through, counted down, removed or restored from a save. Several tests start Apply
 * as a coroutine on the manager and pump three engine frames so the panel and effects settle
 * before the asserts. Each test sets static globals such as WorldTurnManager.currentFaction,
 * WorldGlobal.eventManager and WorldGUI.me, and xUnit runs the "Game" collection's tests one at a
 * time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Events
{
    [Collection("Game")]
    public class RandomEventTests
    {
        /// <summary>The events the game ships (XML/Events.xml), read as XMLParser reads them.</summary>
        static List<BaseRandomEvent> Data()
        {
            // Reads Resources/XML/Events.xml under the host run folder through XmlSerializer. Each
            // call deserializes new objects, so a test may change the events it gets without
            // touching another call's list.
            using (FileStream file = File.OpenRead(Path.Combine(Tests.Host.HostRun.Folder, "Resources", "XML", "Events.xml")))
                return ((EventList)new XmlSerializer(typeof(EventList)).Deserialize(file)).@event.ToList();
        }

        /// <summary>
        /// Creates a named label object parented to the given object, so it sits in that object's
        /// hierarchy.
        /// </summary>
        static UILabel Label(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<UILabel>();
        }

        /// <summary>The world's event panel as the host builds it: the manager's and the world GUI's.</summary>
        static EventPanel Panel()
        {
            GameObject go = new GameObject("eventPanel");
            // The panel object starts inactive, so the test can check that showing an event
            // activates it and that clicking its button deactivates it again.
            go.SetActive(false);
            UIPanel ui = go.AddComponent<UIPanel>();
            EventPanel panel = go.AddComponent<EventPanel>();
            panel.title = Label(go, "title");
            panel.description = Label(go, "description");
            panel.contentLabel = Label(go, "contentLabel");
            panel.icon = new GameObject("icon").AddComponent<UISprite>();
            panel.eventScrolbar = new GameObject("eventScrolbar").AddComponent<UIScrollBar>();
            panel.localizeButton = new GameObject("localizeButton");
            // Three buttons, EventButton0 to EventButton2, each with choice set to its index and a
            // child label; the drawn event is expected to activate only the first.
            panel.buttons = Enumerable.Range(0, 3).Select(i =>
            {
                GameObject button = new GameObject("EventButton" + i);
                button.transform.parent = go.transform;
                button.AddComponent<EventButton>().choice = i;
                Label(button, "Label");
                return button;
            }).ToArray();
            GameObject gui = new GameObject("WGUI");
            gui.SetActive(false);
            // WorldGUI.me and WorldGlobal.gui both point to this one WorldGUI, whose eventPanel is
            // the UIPanel on the event panel object.
            WorldGUI.me = gui.AddComponent<WorldGUI>();
            WorldGUI.me.eventPanel = ui;
            WorldGlobal.gui = WorldGUI.me;
            return panel;
        }

        [Fact]
        public void AnEventDrawnForThePlayerShowsItsPanelMovesTheGoldAndLastsItsTurns()
        {
            List<BaseRandomEvent> data = Data();
            WorldSorcererLord lord = Make.Lord();
            lord.isControledByPlayer = true;
            lord.cities.Add(new GameObject("city").AddComponent<WFCity>());
            // The lord and the manager share one event list, so the event drawn and the one later
            // applied are the same objects.
            lord.possibleEvents = data;
            WorldTurnManager.currentFaction = lord;
            EventPanel panel = Panel();
            WorldRandomEventManager manager = new GameObject("WOther").AddComponent<WorldRandomEventManager>();
            manager.eventPanel = panel;
            manager.possibleEvents = data;
            manager.currentLord = lord;
            WorldGlobal.eventManager = manager;
            // A zero bonus leaves only the base draw chance.
            WorldGlobal.eventChanceBonus = 0f;

            // The code's own chance: about one turn in twenty draws an event, good or bad alike.
            Random.InitState(24);
            int drawn = 0, good = 0;
            BaseRandomEvent ev = null;
            // Two thousand turns at about one in twenty expect around 100 draws. 60 to 140 leaves
            // room around that, and between a quarter and three quarters of the draws must be
            // positive. ev keeps the last event drawn.
            for (int turn = 0; turn < 2000; turn++)
            {
                // nextEvent is cleared every turn, so a null afterwards means this turn drew
                // nothing.
                lord.nextEvent = null;
                manager.GetNextEvent(lord);
                if (lord.nextEvent == null) continue;
                drawn++;
                ev = lord.nextEvent;
                if (lord.nextEvent.positive) good++;
            }
            Assert.InRange(drawn, 60, 140);
            Assert.InRange(good, drawn / 4, drawn * 3 / 4);

            // The last event this seed draws is expected to last two turns; it is then applied as
            // a coroutine on the manager.
            Assert.Equal(2, ev.finalDuration);
            float gold = lord.Gold;
            manager.StartCoroutine(ev.Apply());
            // Three engine frames let the coroutine run its steps before the panel is checked.
            for (int frame = 0; frame < 3; frame++) EngineLoop.RunFrame();

            // The panel shows the event, its effect already applied: the gold moved by its value.
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("event" + ev.name, panel.title.key);
            Assert.True(panel.buttons[0].activeSelf);
            Assert.False(panel.buttons[1].activeSelf);
            // The event's first action's first effect is expected to be AddGold, and its power
            // item is the amount added.
            int value = (int)((AddGold)ev.eventAction[0].actionEffects.Items[0]).power.Item;
            Assert.Equal(gold + value, lord.Gold);
            // Apply is expected to register exactly one active event on the lord.
            BaseRandomEvent active = Assert.Single(lord.activeEvents);

            // Its button closes the panel; the event stays for its turns.
            panel.buttons[0].SendMessage("OnClick");
            Assert.False(panel.gameObject.activeSelf);
            // Three turn starts count the duration from 2 down to 0 rather than below it, and the
            // event is still listed after each one.
            for (int turn = 0; turn < 3; turn++)
            {
                active.OnTurnStart();
                Assert.Single(lord.activeEvents);
            }
            Assert.Equal(0, active.finalDuration);
        }

        [Fact]
        public void AnEventForTheCitiesOfARaceTargetsThoseCitiesOnly()
        {
            WorldSorcererLord lord = Make.Lord();
            WFCity dwarven = new GameObject("city").AddComponent<WFCity>();
            dwarven.race = FactionRace.DWARVES;
            WFCity orcish = new GameObject("city").AddComponent<WFCity>();
            orcish.race = FactionRace.ORCS;
            lord.cities.Add(dwarven);
            lord.cities.Add(orcish);
            WorldTurnManager.currentFaction = lord;
            // The first shipped event is reused with its targeting overridden, so only the race
            // filter decides: of a dwarven and an orcish city, only the dwarven one comes back.
            BaseRandomEvent ev = Data()[0];
            ev.targets = EventTargetsEnum.AllCities;
            ev.affectOnlyCitiesOfRace = true;
            ev.affectedRace = new[] { FactionRace.DWARVES };

            Assert.Equal(new[] { dwarven }, ev.GetPotentialCities());
        }

        [Fact]
        public void AFoodEventOnSeveralCitiesGivesEachTheSameBonusAndTakesItAllBack()
        {
            WorldSorcererLord lord = Make.Lord();
            lord.isControledByPlayer = false;
            WFCity first = new GameObject("city").AddComponent<WFCity>();
            WFCity second = new GameObject("city").AddComponent<WFCity>();
            lord.cities.Add(first);
            lord.cities.Add(second);
            WorldTurnManager.currentFaction = lord;
            Panel();
            WorldRandomEventManager manager = new GameObject("WOther").AddComponent<WorldRandomEventManager>();
            manager.currentLord = lord;
            WorldGlobal.eventManager = manager;
            // The multiplier is drawn between 10 and 90. The test expects one draw shared by both
            // cities, not one per city, and a nonzero result.
            AddFoodProductionMultiplier food = new AddFoodProductionMultiplier { power = new ValueRandomness { Item = new eventRandomValue { min = 10, max = 90 } } };
            BaseRandomEvent ev = new BaseRandomEvent
            {
                name = "harvest",
                targets = EventTargetsEnum.AllCities,
                eventAction = new[] { new eventAction { actionEffects = new eventActionActionEffects { Items = new BaseEventEffect[] { food } } } },
            };

            Random.InitState(3);
            manager.StartCoroutine(ev.Apply());
            for (int frame = 0; frame < 3; frame++) EngineLoop.RunFrame();
            Assert.NotEqual(0f, first.foodMultiplierEvents);
            Assert.Equal(first.foodMultiplierEvents, second.foodMultiplierEvents);

            // Remove(false) on the single active event must take the whole bonus back from every
            // affected city.
            Assert.Single(lord.activeEvents).Remove(false);
            Assert.Equal(0f, first.foodMultiplierEvents);
            Assert.Equal(0f, second.foodMultiplierEvents);
        }

        [Fact]
        public void AnEventLoadedFromItsSaveEndsTheActionThatWasChosen()
        {
            WorldSorcererLord lord = Make.Lord();
            WFCity city = new GameObject("city").AddComponent<WFCity>();
            WorldTurnManager.currentFaction = lord;
            WorldRandomEventManager manager = new GameObject("WOther").AddComponent<WorldRandomEventManager>();
            WorldGlobal.eventManager = manager;
            // Two identical actions, so choice 1, the second, is a valid index.
            eventAction Action() => new eventAction { actionEffects = new eventActionActionEffects { Items = new BaseEventEffect[] { new AddFoodProductionMultiplier() } } };
            manager.possibleEvents = new List<BaseRandomEvent> { new BaseRandomEvent { name = "harvest", eventFamily = "food", eventAction = new[] { Action(), Action() } } };

            // The saved event records choice 1, durationType 1, two turns, one saved effect value
            // "30" and one affected city. Restoring it is expected to apply the chosen action's
            // food effect from that value: 30 becomes 0.3 on the city.
            lord.LoadActiveEvents(new List<SavedEvent> { new SavedEvent { choice = 1, durationType = 1, durationValue = 2, savedEffects = { new[] { "30" } }, affectedCities = { city } } });
            // Compared to four decimal places, since the float need not be exactly 0.3.
            Assert.Equal(0.3f, city.foodMultiplierEvents, 4);

            Assert.Single(lord.activeEvents).Remove(false);
            Assert.Equal(0f, city.foodMultiplierEvents, 4);
        }

        /// <summary>The world's messages as the host builds them: an event's end leaves one.</summary>
        static void Messages()
        {
            GameObject go = new GameObject("infoMessagesPanel");
            go.SetActive(false);
            // The manager gets its two grids and a message template, and the template gets its
            // four sprites, all before it is registered.
            InfoMessagesManager messages = go.AddComponent<InfoMessagesManager>();
            messages.grid = new GameObject("grid").AddComponent<UIGrid>();
            messages.waitGrid = new GameObject("waitGrid").AddComponent<UIGrid>();
            messages.messageTemplate = new GameObject("messageTemplate");
            InfoMessage message = messages.messageTemplate.AddComponent<InfoMessage>();
            message.defaultSprite = new GameObject("defaultSprite").AddComponent<UISprite>();
            message.defaultFrame = new GameObject("defaultFrame").AddComponent<UISprite>();
            message.secondarySprite = new GameObject("secondarySprite").AddComponent<UISprite>();
            message.secondaryFrame = new GameObject("secondaryFrame").AddComponent<UISprite>();
            // Registered statically, where the end of an event posts its message.
            WorldGUI.infoMessagesManager = messages;
        }

        [Fact]
        public void AGlobalEventOfAFamilyThatEndsMakesItsFamilyPossibleOnceAgain()
        {
            List<BaseRandomEvent> data = Data();
            // Every shipped event is made a global event of the one family "gold", so drawing any
            // one of them is expected to disable the rest.
            foreach (BaseRandomEvent each in data)
            {
                each.targetsAllPlayers = true;
                each.eventFamily = "gold";
            }
            WorldTurnManager.currentFaction = Make.Lord();
            Messages();
            WorldRandomEventManager manager = new GameObject("WOther").AddComponent<WorldRandomEventManager>();
            manager.possibleGlobalEvents.AddRange(data);
            WorldGlobal.eventManager = manager;

            for (int time = 0; time < 2; time++)
            {
                // A draw is expected to empty possibleGlobalEvents. Remove is expected to return
                // both shipped events and leave none disabled, and the loop checks that this also
                // holds for a second draw.
                BaseRandomEvent ev = manager.GetGlobalEvent(true);
                Assert.Empty(manager.possibleGlobalEvents);
                ev.Remove();
                Assert.Equal(2, manager.possibleGlobalEvents.Count);
                Assert.Empty(manager.disabledGlobalEvents);
            }
        }

        /// <summary>Whether an event whose one condition is "the method's value equals 1" may come.</summary>
        static bool Holds(eventConditionEnum method, string param)
        {
            // firstArgument, @operator and secondArgument line up by index: together they make one
            // comparison, the method's value EQUAL to the constant 1.
            Condition condition = new Condition
            {
                firstArgument = new[] { new eventConditionMethod { method = method, @params = new[] { param } } },
                @operator = new[] { eventOperatorEnum.EQUAL },
                secondArgument = new[] { new eventConditionMethod { method = eventConditionEnum.constant, @params = new[] { "1" } } },
            };
            // CheckConditions is static and is given an event that holds only this one condition.
            return WorldRandomEventManager.CheckConditions(new BaseRandomEvent { conditions = new[] { new EventCondition { eventCondition = new[] { condition } } } });
        }

        [Fact]
        public void AnEventOnTheNameOfTheSpellResearchedOrCastHoldsForThatSpellOnly()
        {
            WorldSorcererLord lord = Make.Lord();
            // Different spell names for research and for casting, so each condition is checked
            // against its own spell and against the other one.
            lord.currentlyResearchedSpell = new GeneralSpell { spellName = "spellHearthWard" };
            lord.currentlyCastSpell = new StrategicSpell { spellName = "spellEmberDart" };
            WorldTurnManager.currentFaction = lord;

            Assert.True(Holds(eventConditionEnum.CurrentPlayerIsResearchingSpellName, "spellHearthWard"));
            Assert.False(Holds(eventConditionEnum.CurrentPlayerIsResearchingSpellName, "spellEmberDart"));
            Assert.True(Holds(eventConditionEnum.CurrentPlayerIsCastingSpellName, "spellEmberDart"));
            Assert.False(Holds(eventConditionEnum.CurrentPlayerIsCastingSpellName, "spellHearthWard"));
        }
    }
}
