/*
 * Checks the magic arithmetic of one sorcerer lord: research cost, overloads, enchantment upkeep,
 * the cast under way, arcane parasites, and loaded saves and templates. The constructor builds a
 * fresh lord for each test and makes it the current faction, so no test sees another's lord.
 * Spells come from the Spell helper, and enchantments come from the Enchantment helper, which also
 * applies the effect's research bonus by hand. Tests that replace static tables (SpellManager,
 * AIConstants) put them back in a finally block, because the "Game" collection shares that state
 * between tests.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Magic
{
    /// <summary>
    /// The arithmetic of magic that the jobs rest on: what a spell costs to research, what the
    /// enchantments and the cast under way take from the lord's mana each turn, and the spellbook's
    /// spells as the game reads them.
    /// </summary>
    [Collection("Game")]
    public class ResearchUpkeepTests
    {
        readonly WorldSorcererLord lord;

        public ResearchUpkeepTests()
        {
            lord = Make.Lord();
            // Fourteen masteries, all false: a test that needs a mastered circle sets that entry
            // itself.
            lord.masteries = new bool[14];
            WorldTurnManager.currentFaction = lord;
            // Cleared so that no player faction left by an earlier test in the collection takes
            // part in these lords' turns.
            WorldGlobal.currentPlayerFaction = null;
        }

        /// <summary>
        /// Id 900 is also the spellID that SavedParasite writes and the key the parasite test gives
        /// its spell.
        /// </summary>
        static StrategicSpell Spell(int upkeep = 0, int research = 20, int cast = 10)
        {
            return new StrategicSpell
            {
                id = 900, spellName = "spellTest", spellCircles = new[] { SpellCircle.LIFE }, descriptors = new descriptorType[0],
                manaResearchCost = research, manaCastCost = cast, manaUpkeepCost = upkeep, infinite = true, target = worldTargetEnum.Caster,
                effects = new List<SpellEffect>(),
            };
        }

        /// <summary>
        /// The expected costs are the base plus increaseManaCost per infusion, 20 + 2 × 5 = 30, and
        /// a mastered circle takes them down to 85% rounded down: 20 → 17, 30 → 25.5 → 25.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 20)]
        [InlineData(true, 0, 17)]
        [InlineData(false, 2, 30)]
        [InlineData(true, 2, 25)]
        public void ResearchCostDropsAFifteenthForAMasteredCircleAndGrowsWithTheInfusion(bool mastered, int infusion, int cost)
        {
            StrategicSpell spell = Spell();
            spell.increaseManaCost = 5;
            spell.overloadCount = infusion;
            lord.masteries[(int)SpellCircle.LIFE] = mastered;

            Assert.Equal(cost, spell.ManaResearchCost);
        }

        [Fact]
        public void EachInfusionAddsEveryBoostDieToTheSpellDamage()
        {
            // The spell's own damage starts as one fire die.
            StrategicSpell spell = Spell();
            DamageEffect damage = new DamageEffect { damageDies = Make.Dice(1, DamageType.Fire).ToArray() };
            spell.effects.Add(damage);
            DamageDie[] boost = Make.Dice(1, DamageType.Fire).Concat(Make.Dice(1, DamageType.Cold)).ToArray();
            spell.overloadEffect = new[] { new GeneralSpellOverloadEffect { Item = new OverloadDamageBoost { damageDies = boost } } };
            // With two infusions the fire-and-cold boost is added twice after the base die, which
            // gives the five types asserted below.
            spell.overloadCount = 2;
            // Cleared so that the handling sees no caster left over from an earlier battle test.
            BattleGlobal.abilityCaster = null;

            spell.HandleOverload();

            Assert.Equal(new[] { DamageType.Fire, DamageType.Fire, DamageType.Cold, DamageType.Fire, DamageType.Cold }, damage.damageDies.Select(d => d.damageType));
        }

        /// <summary>The lord's enchantment of itself: its effect raises the lord's research while it lasts.</summary>
        GlobalPlayerEnchantmentContainer Enchantment(int upkeep)
        {
            StrategicSpell spell = Spell(upkeep);
            // Power 50 corresponds to the 0.5 added to the multiplier on the next line. That
            // addition stands in for the effect having been applied, so removing the enchantment
            // has something to take back.
            LordResearchMultiplierEffect effect = new LordResearchMultiplierEffect { power = 50, added = true };
            lord.researchMultiplierFromSpells += 0.5f;
            StrategicSpell onLord = spell.Clone();
            onLord.effects.Add(effect);
            // The container sends the clone that carries the effect to the lord, while the bare
            // spell stays as the container's own.
            GlobalPlayerEnchantmentContainer container = new GlobalPlayerEnchantmentContainer(new List<WorldSorcererLord> { lord }, spell) { owner = lord };
            container.managedSpells[lord] = onLord;
            lord.globalPlayerEnchantments.Add(container);
            return container;
        }

        [Fact]
        public void EnchantmentUpkeepIsPaidFromManaAboveItsCost()
        {
            GlobalPlayerEnchantmentContainer container = Enchantment(3);
            lord.manaCrystals = 10;

            // With no cast under way, the total upkeep is just this enchantment's 3.
            Assert.Equal(3, lord.TotalEnchantmentsUpkeep);
            container.Upkeep();

            // 10 − 3 = 7, and the enchantment and its bonus both stay.
            Assert.Equal(7, lord.manaCrystals);
            Assert.Contains(container, lord.globalPlayerEnchantments);
            Assert.Equal(0.5f, lord.researchMultiplierFromSpells);
        }

        [Fact]
        public void EnchantmentThatManaCannotPayForEndsAndTakesItsEffectAway()
        {
            GlobalPlayerEnchantmentContainer container = Enchantment(3);
            // Exactly the upkeep: mana equal to the cost does not pay it, because payment needs
            // mana above the cost.
            lord.manaCrystals = 3;

            container.Upkeep();

            // Nothing is taken when the enchantment ends instead of being paid.
            Assert.Equal(3, lord.manaCrystals);
            Assert.True(container.killMe);
            Assert.DoesNotContain(container, lord.globalPlayerEnchantments);
            // The bonus the helper added is gone, so the removal undid the effect.
            Assert.Equal(0f, lord.researchMultiplierFromSpells);
            Assert.Equal(0, lord.TotalEnchantmentsUpkeep);
        }

        /// <summary>
        /// The cast's remaining cost is capped at the spellcraft. Case 1: 12 − 2 = 10, capped to 5,
        /// plus the enchantment's 3 gives 8. Case 2: 6 − 2 = 4, under the cap, and 4 + 3 = 7.
        /// </summary>
        [Theory]
        [InlineData(12, 2, 5, 8)]
        [InlineData(6, 2, 5, 7)]
        public void MagicUpkeepCountsTheCastUnderWayUpToTheSpellcraft(int cost, int paid, int spellcraft, int upkeep)
        {
            Enchantment(3);
            lord.spellcraft = spellcraft;
            lord.currentlyCastSpell = Spell(cast: cost);
            lord.currentlyCastSpell.currentCastCost = paid;

            Assert.Equal(upkeep, lord.TotalMagicUpkeep);
        }

        /// <summary>
        /// A battle spell's duration overload is added once: handling the overload again, or on the
        /// copy that a combat enchantment keeps, leaves the duration as the first handling made it.
        /// </summary>
        [Fact]
        public void AnOverloadedDurationIsAddedOnceHoweverOftenTheOverloadIsHandled()
        {
            BattleGlobal.abilityCaster = null;
            TacticalSpell spell = new TacticalSpell
            {
                spellCircles = new[] { SpellCircle.LIFE }, descriptors = new descriptorType[0], effects = new List<SpellEffect>(), duration = 3, overloadCount = 1,
                overloadEffect = new[] { new GeneralSpellOverloadEffect { Item = new OverloadDurationBoost { power = 2 } } },
            };

            // Handled twice, yet the duration is still 3 + 2 = 5 below.
            spell.HandleOverload();
            spell.HandleOverload();
            // The clone starts from the already boosted duration, and handling it again must not
            // add another 2.
            TacticalSpell kept = spell.EmptyClone();
            kept.HandleOverload();

            Assert.Equal(5, spell.duration);
            Assert.Equal(5, kept.duration);
        }

        [Fact]
        public void SpellbookSpellsHaveTheEffectsTheirDataNames()
        {
            // Init fills the static spell dictionaries that the test reads from.
            new GameObject("xml").AddComponent<XMLParser>().Init();

            StrategicSpell city = SpellManager.strategicSpellDictionary.Values.Single(s => s.spellName == "spellHearthWard");
            CityLocalFlagChangeValueEffect ward = Assert.IsType<CityLocalFlagChangeValueEffect>(Assert.Single(city.effects));
            Assert.Equal((int)CityLocalFlagsEnum.NATURAL_HEALING_MODIFIER, ward.flagID);
            Assert.True(city.infinite);
            Assert.Equal(worldTargetEnum.City, city.target);
            Assert.IsType<DamageEffect>(Assert.Single(SpellManager.tacticalSpellDictionary.Values.Single(s => s.spellName == "spellEmberDart").effects));
            // Every spell can be researched (its id is below 1000) and acts.
            Assert.All(SpellManager.strategicSpellDictionary.Values, s => { Assert.True(s.id < 1000); Assert.NotEmpty(s.effects); });
        }

        /// <summary>A lord whose power goes to research and spellcraft as given, from a node's fixed power.</summary>
        static void Power(WorldSorcererLord lord, int research, int spellcraft)
        {
            // The overridden node fixes the lord's power at research + spellcraft, so the split
            // given here accounts for all of it.
            WFNode node = new GameObject("node").AddComponent<WFNode>();
            node.isOverridden = true;
            node.overriddenValue = research + spellcraft;
            lord.nodes.Add(node);
            lord.realPowerOnResearch = research;
            lord.realPowerOnSpellcraft = spellcraft;
        }

        /// <summary>Two lords whose parasites drain each other take a tenth of what the other makes of its own.</summary>
        [Fact]
        public void TwoLordsDrainingEachOtherTakeATenthOfWhatTheOtherMakesOfItsOwn()
        {
            WorldSorcererLord other = Make.Lord(2);
            // The lord makes 50 research and 20 spellcraft of its own, the other lord 100 and 40.
            Power(lord, 50, 20);
            Power(other, 100, 40);
            lord.arcaneParasiteTargets.Add(other);
            other.arcaneParasiteTargets.Add(lord);

            // Each total is its own amount plus a tenth of the other's own amount, not of the
            // other's drained total: 50 + 10 = 60, 100 + 5 = 105, 20 + 4 = 24, 40 + 2 = 42.
            Assert.Equal(60, lord.TotalResearch);
            Assert.Equal(105, other.TotalResearch);
            Assert.Equal(24, lord.TotalSpellcraft);
            Assert.Equal(42, other.TotalSpellcraft);
        }

        /// <summary>The save of one lord's parasite on the target, as the game writes it.</summary>
        static SavedLordEnchantmentContainer SavedParasite(WorldSorcererLord owner, WorldSorcererLord target)
        {
            SingleManagedLordEnchantment on = new SingleManagedLordEnchantment { lord = target };
            // The saved effect holds the owner's faction ID as text, under local ID 1, which
            // matches the ArcaneParasiteEffect's localID in the test.
            on.savedSpells.Add(new EfectLocalID_SavedEffectPair { localID = 1, savedEffect = new List<string> { owner.factionID.ToString() } });
            SavedLordEnchantmentContainer saved = new SavedLordEnchantmentContainer { spellID = 900 };
            saved.managedSpells.Add(on);
            return saved;
        }

        /// <summary>Two lords loaded draining each other keep a parasite each: ending one lord's leaves the other's.</summary>
        [Fact]
        public void TwoLoadedParasitesOfOneSpellKeepEachItsOwnLord()
        {
            WorldSorcererLord other = Make.Lord(2);
            // Both lords are active and listed in WorldTurnManager.factions, so loading can reach
            // them from the saved faction IDs.
            lord.active = other.active = true;
            WorldTurnManager.factions = new List<WorldFaction> { lord, other };
            StrategicSpell parasite = Spell();
            parasite.effects.Add(new ArcaneParasiteEffect { localID = 1 });
            Dictionary<int, StrategicSpell> spells = SpellManager.strategicSpellDictionary;
            // Only the test parasite is available under id 900 while the saves load, and the real
            // dictionary comes back in the finally block.
            SpellManager.strategicSpellDictionary = new Dictionary<int, StrategicSpell> { { 900, parasite } };
            try
            {
                lord.LoadLordEnchantments(new List<SavedLordEnchantmentContainer> { SavedParasite(lord, other) });
                other.LoadLordEnchantments(new List<SavedLordEnchantmentContainer> { SavedParasite(other, lord) });

                // This ends only the lord's own parasite. The other lord's parasite, loaded from
                // the same spell, must still point at the lord.
                lord.globalPlayerEnchantments[0].Remove();

                Assert.Empty(lord.arcaneParasiteTargets);
                Assert.Equal(new[] { lord }, other.arcaneParasiteTargets);
            }
            finally
            {
                SpellManager.strategicSpellDictionary = spells;
            }
        }

        /// <summary>The circle tiers that an AI lord gets above its template's are its own: the template keeps its tiers for the next lord.</summary>
        [Fact]
        public void AnAILordsExtraTiersLeaveItsTemplateAsItWas()
        {
            Dictionary<int, AICheatConsts> cheats = AIConstants.cheatConsts;
            int level = AIConstants.currentAILevel;
            // At AI level 0, each lord gets two tiers on top of its template's.
            AIConstants.cheatConsts = new Dictionary<int, AICheatConsts> { { 0, new AICheatConsts { tiersAdd = 2 } } };
            AIConstants.currentAILevel = 0;
            try
            {
                // Twelve tiers, all zero, so any tier a lord has comes from the cheat.
                SorcererLordTemplate template = new SorcererLordTemplate { tiers = new int[12], disciplines = new List<DisciplineEnum>() };
                WorldSorcererLord first = new WorldSorcererLord(Color.red, FactionRace.HIGH_MEN, template, false, true);
                WorldSorcererLord second = new WorldSorcererLord(Color.blue, FactionRace.HIGH_MEN, template, false, true);

                // The template is still all zeros, so the second lord also gets 2 and not 4.
                Assert.Equal(new int[12], template.tiers);
                Assert.Equal(2, first.tiers.Sum());
                Assert.Equal(2, second.tiers.Sum());
            }
            finally
            {
                // Both statics are put back even when an assertion fails, so later tests keep the
                // real AI constants.
                AIConstants.cheatConsts = cheats;
                AIConstants.currentAILevel = level;
            }
        }
    }
}
