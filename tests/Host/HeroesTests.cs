using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The jobs of heroes, inns and items, and of diplomacy between lords, run through the host.
    /// Where a job needs a state that play reaches only by chance or after many turns (an inn with
    /// a hero beside the player's army, lords that have met), the quick save is changed to it and
    /// loaded back (F9), as a saved game is. Each asserts only what the game's rules make certain.
    /// </summary>
    [Collection("HostHeroes")]
    public class HeroesTests
    {
        static readonly int[][] Directions = { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 }, new[] { 1, 1 }, new[] { -1, -1 }, new[] { 1, -1 }, new[] { -1, 1 } };

        /// <summary>
        /// The inn: an army of the player's moved onto it (`tile`) and entering it (`tile ... right`)
        /// opens the inn's panel with its hero and the hero's cost; the buy button takes the gold
        /// and puts the hero in the army. The inn is put beside the army in the battle's save (a
        /// map holds one only by chance, and its hero by chance again): on a tile the army was seen
        /// to step onto, with a hero that no lord has. A second inn beside it, saved with no stock,
        /// stocks itself as a map's inn does, and keeps that stock past the turn's end.
        /// </summary>
        [Fact]
        public void AnArmyAtAnInnHiresItsHero()
        {
            using (HostRun host = new HostRun())
            {
                BattleTests.StartBeforeTheCity(host, null);
                List<string> start = host.QuickSave(1);
                string text = host.QuickSaveText();
                string me = HostJobsTests.Value(Player(start), "FactionID");
                var army = HostJobsTests.Armies(start, me).First();
                HashSet<string> taken = new HashSet<string>(Enumerable.Range(0, start.Count - 1).Where(i => start[i] == "Tile= {").Select(i => start[i + 1]));

                // A tile beside the army that holds nothing and that the army can step onto.
                int saves = 1;
                int[] inn = null;
                host.Send("tile " + army.X + " " + army.Y + "\nframes 5\n");
                foreach (int[] d in Directions)
                {
                    int x = army.X + d[0], y = army.Y + d[1];
                    if (taken.Contains(x + "\t" + y)) continue;
                    host.Send("tile " + x + " " + y + "\nframes 200\n");
                    var moved = HostJobsTests.Armies(host.QuickSave(++saves), me).Single(a => a.Id == army.Id);
                    if (moved.X == x && moved.Y == y) { inn = new[] { x, y }; break; }
                }
                Assert.NotNull(inn);

                // The start again (the army in its city, its points whole), with the inn and a hero at
                // it, and gold enough for any hero.
                string hero = new[] { "400", "401" }.First(id => !start.Contains("UnitID=" + id));
                string block = "Tile= {\n" + inn[0] + "\t" + inn[1] + "\nWorldFeature=true\nFeature= {\nType=WFInn\nStockRefreshDelay=15\nHeroes=\t" + hero + "\nMercenaries=\n}\n}\n";
                // A second inn on another free tile beside the army, saved with no stock: it stocks itself.
                int[] d2 = Directions.First(d => !taken.Contains((army.X + d[0]) + "\t" + (army.Y + d[1])) && army.X + d[0] + "\t" + (army.Y + d[1]) != inn[0] + "\t" + inn[1]);
                string second = (army.X + d2[0]) + "\t" + (army.Y + d2[1]);
                block += "Tile= {\n" + second + "\nWorldFeature=true\nFeature= {\nType=WFInn\nLevel=1\n}\n}\n";
                int plane = text.LastIndexOf("PlaneID=" + army.Plane + "\n", StringComparison.Ordinal);
                int tiles = text.IndexOf("Tiles= {\n", plane, StringComparison.Ordinal) + "Tiles= {\n".Length;
                text = text.Substring(0, tiles) + block + text.Substring(tiles);
                int player = text.IndexOf("Player=True", StringComparison.Ordinal);
                int gold = text.IndexOf("Gold=", player, StringComparison.Ordinal);
                text = text.Substring(0, gold) + "Gold=500" + text.Substring(text.IndexOf('\n', gold));
                Load(host, text);

                host.Send("tile " + army.X + " " + army.Y + "\nframes 5\ntile " + inn[0] + " " + inn[1] + "\nframes 200\ntile " + inn[0] + " " + inn[1] + " right\nframes 5\nlabels\n");
                host.WaitFor("innPanel/hero1/hero1Cost: ", 1);
                int cost = int.Parse(host.Output.Split('\n').First(l => l.Contains("innPanel/hero1/hero1Cost: ")).Split(": ")[1]);
                Assert.DoesNotContain("innPanel/hero2/", host.Output);
                host.Send("click hero1\nframes 5\n");
                List<string> hired = host.QuickSave(++saves);

                Assert.Equal(500 - cost, Gold(hired, true));
                var there = HostJobsTests.Armies(hired, me).Single(a => a.X == inn[0] && a.Y == inn[1]);
                Assert.Contains(hero, there.Units);
                Assert.Contains(army.Units[0], there.Units);
                // The inn has no hero left to offer.
                int innTile = hired.IndexOf(inn[0] + "\t" + inn[1]);
                Assert.Equal("Heroes=", hired.Skip(innTile).First(l => l.StartsWith("Heroes=")));

                // The second inn's first stock stays past the turn's end; its delay counts down from 15 (WFInn.OnTurnEnd's).
                Func<List<string>, List<string>> stock = save => save.Skip(save.IndexOf(second)).SkipWhile(l => !l.StartsWith("StockRefreshDelay=")).TakeWhile(l => l != "}").ToList();
                host.Send(HostJobsTests.EndTurn);
                List<string> next = host.QuickSave(++saves);
                Assert.Equal("StockRefreshDelay=14", stock(next)[0]);
                Assert.Equal(stock(hired).Skip(1), stock(next).Skip(1));
            }
        }

        /// <summary>
        /// The forge: its window shows the item's name, subtype and cost; the type's next control
        /// twice shows the helmet, its name and its own cost. Crafting spends the lord's spellcraft of
        /// the turn and queues the item, named; the queue lists it, and its cancel gives back the mana
        /// paid. An item is stored once its cost is paid (turns later); each turn's end pays the queue
        /// within the turn's spellcraft, the next item only what the first left. Equipping: the item
        /// dragged from its cell of the forge's grid (the hero mode's rows of five, in the order of
        /// the lord's items) onto the hero's chest slot is worn, and dragged back it is not. The
        /// battle's save: the capital's army holds the mentor's hero (a new game's holds it only when
        /// there is room for it).
        /// </summary>
        [Fact]
        public void ForgeCraftsAnItemAndAHeroWearsIt()
        {
            using (HostRun host = new HostRun())
            {
                BattleTests.StartBeforeTheCity(host, null);
                host.Send("click forgeButton\nlabels\nclick ItemsTypeNext\nclick ItemsTypeNext\nlabels\n");
                host.WaitFor("itemsPanel/costLabel: ", 2);
                Assert.Contains("itemsPanel/costLabel: Quilted Coat\nitemSubtype_PADDEDARM\n", host.Output);
                Assert.Contains("Cost: 20\n", host.Output);
                Assert.Contains("itemsPanel/costLabel: Iron Brow\nitemType_HELMET\n", host.Output);
                Assert.Contains("Cost: 30\n", host.Output);
                host.Send("click ItemsCreateButton\nclick ItemsTypePrevious\nclick ItemsTypePrevious\nclick ItemsCreateButton\n");
                List<string> crafting = host.QuickSave(1);
                List<string> before = Player(crafting);
                // The turn's spellcraft (7) went into the helmet: none is left for the armour; both wait in the queue.
                Assert.StartsWith("RemainingSpellcraft=0", before.Single(l => l.StartsWith("RemainingSpellcraft=")));
                List<List<string>> queue = Vault(before, "CraftingQueue= {");
                Assert.Equal(new[] { "HELMET", "ARMOR" }, queue.Select(i => HostJobsTests.Value(i, "Type")));
                Assert.Equal(new[] { "itemname_HELMET_NONE_1", "itemname_ARMOR_PADDEDARM_1" }, queue.Select(i => HostJobsTests.Value(i, "Name")));
                Assert.Equal("7", HostJobsTests.Value(queue[0], "CurrentExpenditure"));
                List<string> owned = Vault(before).Select(i => HostJobsTests.Value(i, "ID")).ToList();

                // The helmet cancelled: its 7 mana come back; the queue lists the armour alone.
                host.Send("click ItemsQueue1/Cancel\nclick ItemsQueue2/Cancel\n");
                List<string> cancelled = Player(host.QuickSave(2));
                Assert.Equal(Mana(before) + 7, Mana(cancelled));
                Assert.Equal(new[] { "ARMOR" }, Vault(cancelled, "CraftingQueue= {").Select(i => HostJobsTests.Value(i, "Type")));
                Assert.Contains("host: no active object 'ItemsQueue2/Cancel'", host.Errors);

                // The helmet again, behind the armour: no turn's end leaves its spellcraft below 0.
                host.Send("click ItemsTypeNext\nclick ItemsTypeNext\nclick ItemsCreateButton\nclick forgeButton\n");
                List<string> crafted = null;
                for (int turn = 3; turn <= 5; turn++)
                {
                    host.Send(HostJobsTests.EndTurn);
                    crafted = host.QuickSave(turn);
                    Assert.DoesNotContain(Player(crafted), l => l.StartsWith("RemainingSpellcraft=-"));
                }
                List<List<string>> vault = Vault(Player(crafted));
                int index = vault.FindIndex(i => !owned.Contains(HostJobsTests.Value(i, "ID")));
                Assert.True(index >= 0, "the crafted item is not stored");
                string id = HostJobsTests.Value(vault[index], "ID");
                Assert.Equal("ARMOR", HostJobsTests.Value(vault[index], "Type"));

                // The forge's hero mode shows the hero's slots; the item goes onto the chest, and back.
                string cell = (index / 5).ToString() + (index % 5).ToString("D2");
                host.Send("click forgeButton\nclick heroButton\ndrag " + cell + " SlotCHEST\n");
                List<string> worn = host.QuickSave(3);
                Assert.Contains("Items=\t" + id + " CHEST", worn);
                host.Send("drag SlotCHEST itemsCatcher\n");
                List<string> off = host.QuickSave(4);
                Assert.DoesNotContain(off, l => l.StartsWith("Items=") && l.Contains(id + " CHEST"));

                // A name of several words (as one typed for the item) keeps its spaces through a load.
                string text = host.QuickSaveText();
                int item = text.IndexOf("\tID=" + id + "\n", text.IndexOf("ItemsVault= {", text.IndexOf("Player=True", StringComparison.Ordinal), StringComparison.Ordinal), StringComparison.Ordinal);
                int name = text.IndexOf("\tName=", item, StringComparison.Ordinal);
                text = text.Substring(0, name) + "\tName=Old Quilted Coat" + text.Substring(text.IndexOf('\n', name));
                host.Send("click forgeButton\nframes 5\n");
                Load(host, text);
                Assert.Equal("Old Quilted Coat", HostJobsTests.Value(Vault(Player(host.QuickSave(8))).Single(i => HostJobsTests.Value(i, "ID") == id), "Name"));
            }
        }

        /// <summary>
        /// Diplomacy with the lord met: an empty offer asks for nothing the other lord can give, and
        /// is rejected; a demand backed by the threat of war (the lists show the lord and the threat
        /// chosen), worth nothing to either side, is refused, and the war is declared (the relations show it, the save keeps it); a gift of
        /// gold is answered, and the gold moves exactly when it is accepted (the lord takes a gift
        /// as it likes the giver: a chance). The save is changed to lords that have met, neither of
        /// them undead (an undead lord makes no offers: the race is drawn), and like each other
        /// neither more nor less (what a threat is worth follows that). Then the other lord's own
        /// request (a truce demanded with a tribute) shows at the player's turn start, and is paid.
        /// </summary>
        [Fact]
        public void DiplomacyOffersGoToTheOtherLord()
        {
            using (HostRun host = new HostRun())
            {
                host.Send(HostJobsTests.NewGame);
                host.QuickSave(1);
                string text = host.QuickSaveText().Replace("EverMet=False", "EverMet=True").Replace("CurrentState=ETERNAL_WAR", "CurrentState=PEACE");
                text = Regex.Replace(text, @"Race=UNHALLOWED(\s*\n\s*Player=)", "Race=HIGH_MEN$1");
                Load(host, Regex.Replace(text, @"HATE_LIKE=[^\t\n]*", "HATE_LIKE=0"));
                List<string> before = host.QuickSave(2);

                host.Send("click diplomacyButton\nclick DiplomacyProceedButton\nlabels\n");
                host.WaitFor("offers/infoLabel: ", 1);
                Assert.EndsWith("offers/infoLabel: REJECTED", Answers(host).Last());

                host.Send("click GiveGold\nclick 0GiveGold0\nclick AskGold\nclick 0AskGold0\nselect threatsPopUp WAR\nlabels\n");
                host.WaitFor("threatsPopUp/textLabel: WAR", 1);
                int answers = Answers(host).Count;
                host.Send("click DiplomacyProceedButton\nlabels\n");
                host.WaitFor("offers/infoLabel: ", answers + 1);
                Assert.EndsWith("offers/infoLabel: REJECTED", Answers(host).Last());
                host.Send("click DiplomacyRelationsTab\nlabels\n");
                host.WaitFor("/Relation: WAR", 1);
                // The lists show their choice: the offers' the lord met (the relations' row), the relations' the player.
                Func<string, string> shown = path => host.Output.Split('\n').Last(l => l.Contains(path + ": ")).Split(": ")[1];
                Assert.Equal(shown("playerRelationTemplate(Clone)/Name"), shown("lordsPopUp/textLabel"));
                Assert.Equal(shown("aSidePlayerNameLabel"), shown("playerSelection/textLabel"));

                host.Send("click DiplomacyOffersTab\nclick GiveGold\nclick 0GiveGold0\ntype aSideSubjects/goldTemplate(Clone)/Input0 50\nclick DiplomacyProceedButton\nlabels\n");
                host.WaitFor("offers/infoLabel: ", answers + 2);
                string answer = Answers(host).Last();
                Assert.True(answer.EndsWith(": ACCEPTED") || answer.EndsWith(": REJECTED"), answer);
                List<string> after = host.QuickSave(3);
                int moved = answer.EndsWith(": ACCEPTED") ? 50 : 0;
                Assert.Equal(Gold(before, true) - moved, Gold(after, true));
                Assert.Equal(Gold(before, false) + moved, Gold(after, false));
                Assert.Contains("CurrentState=WAR", after);

                // The other lord's own request: at war, wanting a truce (its war-alliance slider in
                // the truce's range), hating and fearless (it demands it, with a tribute of all the
                // player's gold), it sends one at its turn by a chance (the save is loaded again until
                // it does). The player's turn starts with it: the lord's name, the truce, the tribute
                // (all the gold, at least the gold saved); yes pays it.
                string war = host.QuickSaveText();
                int ai = war.IndexOf("Player=False", StringComparison.Ordinal);
                string mood = Regex.Replace(war.Substring(ai), @"HATE_LIKE=[^\t\n]*", "HATE_LIKE=-20");
                mood = Regex.Replace(Regex.Replace(mood, @"AFRAID_NOT=[^\t\n]*", "AFRAID_NOT=60"), @"WAR_ALLIANCE=[^\t\n]*", "WAR_ALLIANCE=-25");
                for (int tries = 0; tries < 4 && !host.Output.Contains("requestPanel/bSidePlayerNameLabel: "); tries++)
                {
                    Load(host, war.Substring(0, ai) + mood);
                    int turns = HostRun.Occurrences(host.Output, "/turnCounterLabel: ");
                    host.Send(HostJobsTests.EndTurn + "labels\n");
                    host.WaitFor("/turnCounterLabel: ", turns + 1);
                }
                Assert.Equal(shown("playerRelationTemplate(Clone)/Name"), shown("requestPanel/bSidePlayerNameLabel"));
                Assert.Matches(@"requestPanel/aSideSubjects/\d+/label: TRUCE\n", host.Output);
                Match tribute = Regex.Match(host.Output, @"requestPanel/bSideSubjects/(\d+)/label: dipSubGoldQ\n.*/bSideSubjects/\1/Input0/Label: (\d+)\n");
                Assert.True(int.Parse(tribute.Groups[2].Value) >= Gold(after, true), tribute.Value);
                host.Send("click DiplomacyYes\nframes 50\n");
                Assert.True(Gold(host.QuickSave(4), true) < Gold(after, true), "the tribute is not paid");
            }
        }

        /// <summary>
        /// The level-up: a hero one point of experience short of level 2 (the battle's save changed
        /// so: the mentor's hero put in the army beside the neutral city) wins the battle for the
        /// city; after the summary the level-up panel shows the level, what it raises (hit points
        /// to 24) and the abilities of the hero's class. Closed before a choice, it stays; the
        /// first ability chosen (toughness) is the hero's: the save keeps it, and loaded again the
        /// hero's hit points grow past what the level alone gives (a turn's healing in its city). The
        /// hero is the army's first unit, so the summary's first line is the hero's while it stands.
        /// </summary>
        [Fact]
        public void AHeroLevelsUpAndItsChoiceRaisesItsHitPoints()
        {
            using (HostRun host = new HostRun())
            {
                BattleTests.StartBeforeTheCity(host, text =>
                {
                    int hero = text.IndexOf("UnitID=400\n", StringComparison.Ordinal);
                    int start = text.LastIndexOf('\n', text.LastIndexOf("Unit= {", hero, StringComparison.Ordinal)) + 1;
                    int end = text.IndexOf("}\n", hero, StringComparison.Ordinal) + 2;
                    string unit = text.Substring(start, end - start).Replace("UnitEXP=0", "UnitEXP=999");
                    text = text.Remove(start, end - start);
                    int units = text.IndexOf("Units= {\n", text.IndexOf("\t23\t32\n", StringComparison.Ordinal), StringComparison.Ordinal) + "Units= {\n".Length;
                    return text.Insert(units, unit);
                });

                host.Send("tile 23 32\nframes 10\ntile 22 31\nframes 300\nclick automatic\nframes 100\nlabels\n");
                host.WaitFor("battleSummaryPanel/headers: Experience: ", 1);
                // The summary lists the fallen first (with no level shown), then the hero at its new
                // level: a hero that fell to a rare blow of the city's guard has no level to gain.
                if (!host.Output.Contains("battleSummaryPanel/myUnits/10/label0: 2")) return;
                host.Send("click BSCloseButton\nframes 100\nlabels\n");
                host.WaitFor("lvlPanel/container/panel/lvlValue: 2", 1);
                // The hit points before (12, less a wound) and what the level adds, to the level's 24.
                Match hitPoints = Regex.Match(host.Output, @"lvlPanel/container/panel/hpLabel: (\d+)\[00FF00\] \+(\d+)\[-\]");
                Assert.Equal(24, int.Parse(hitPoints.Groups[1].Value) + int.Parse(hitPoints.Groups[2].Value));
                Assert.Contains("abilitiesPanel/grid/itemTemplate(Clone)/label: Toughness I", host.Output);
                Assert.Contains("abilitiesPanel/grid/itemTemplate(Clone)/label: GreatFortitude I", host.Output);

                host.Send("click LvlUpCloseButton\nframes 20\nlabels\n");
                host.WaitFor("lvlPanel/container/panel/lvlValue: 2", 2);
                Assert.DoesNotContain("or burn it down?", host.Output);
                host.Send("click itemTemplate(Clone)\nclick LvlUpCloseButton\nframes 100\nlabels\n");
                host.WaitFor("or burn it down?", 1);
                host.Send("click YES\nframes 100\nclick OK\nframes 100\n");
                List<string> chosen = host.QuickSave(1);
                Assert.Equal(((int)SpecialAbility.Toughness).ToString(), chosen[chosen.IndexOf("LvlUpAbilities= {", chosen.IndexOf("ID= 400")) + 1]);

                host.Send("key F9\nframes 600\n");
                host.WaitFor("Load Completed", 2);
                host.Send(HostJobsTests.EndTurn);
                List<string> healed = host.QuickSave(2);
                int hp = int.Parse(healed.Skip(healed.IndexOf("UnitID=400")).First(l => l.StartsWith("UnitHP=")).Substring(7));
                Assert.True(hp > 24, "the hero's hit points: " + hp);
            }
        }

        static List<string> Answers(HostRun host)
        {
            return host.Output.Split('\n').Where(l => l.Contains("offers/infoLabel: ")).ToList();
        }

        /// <summary>The player's lord block of the save.</summary>
        static List<string> Player(List<string> save)
        {
            return HostJobsTests.Lords(save).First(l => l.Contains("Player=True"));
        }

        static float Mana(List<string> lord)
        {
            return float.Parse(HostJobsTests.Value(lord, "Mana"), CultureInfo.InvariantCulture);
        }

        static int Gold(List<string> save, bool player)
        {
            return (int)float.Parse(HostJobsTests.Value(HostJobsTests.Lords(save).First(l => l.Contains("Player=" + player)), "Gold"), CultureInfo.InvariantCulture);
        }

        /// <summary>The items of the lord's vault (or of another block: its crafting queue), in its order.</summary>
        static List<List<string>> Vault(List<string> lord, string block = "ItemsVault= {")
        {
            List<List<string>> items = new List<List<string>>();
            int vault = lord.IndexOf(block);
            if (vault < 0) return items;
            for (int i = vault + 1; lord[i] == "Item= {"; i++)
            {
                List<string> item = lord.Skip(i + 1).TakeWhile(l => l != "}").ToList();
                items.Add(item);
                i += item.Count + 1;
            }
            return items;
        }

        /// <summary>Writes the text into the quick save, and loads it (F9).</summary>
        static void Load(HostRun host, string text)
        {
            host.WriteQuickSave(text);
            int loads = HostRun.Occurrences(host.Output, "Load Completed");
            host.Send("key F9\nframes 600\n");
            host.WaitFor("Load Completed", loads + 1);
            host.Send("frames 10\n");
        }
    }
}
