/*
 * Checks the d20 rules engine through its static entry points: dice rolls, saving-throw bonuses
 * and spell resolution with resistance, immunity and saves. It also covers damage against
 * immunities, vulnerabilities and resistances, and the level, range and critical calculations on
 * D20Stats. Make builds units and dice, and WithBonuses overwrites ability bonuses so each
 * expected number can be summed by hand. The constructor sets the feat bonus constants that the
 * save sums use and clears the in-battle state before each test. The damage expectations treat a
 * Make.Dice die of a given size as dealing that size, as the recurring 10s and 6s show.
 */
using System.Collections.Generic;
using Tests.Support;
using Xunit;

namespace Tests.Combat
{
    [Collection("Game")]
    public class D20RulesTests
    {
        public D20RulesTests()
        {
            // Great Fortitude adds 2, Lightning Reflexes 2 and Indomitable Will 3 in the expected
            // save sums below.
            Constants.SpecialAbilitiesVariablesStatic = new SpecialAbilitiesVariables { greatFortitudeBonus = 2, lightningReflexBonus = 2, indomitableWillBonus = 3 };
            BattleGlobal.isBattleNow = false;
            BattleGlobal.abilityCaster = null;
        }

        /// <summary>
        /// Sets the ability bonuses directly, not the scores, so the expected results add these
        /// numbers as they stand.
        /// </summary>
        static D20Stats WithBonuses(D20Stats s, int con, int dex, int wis, int cha, int str = 0)
        {
            s.abilityScores.constitution.bonus = con;
            s.abilityScores.dexterity.bonus = dex;
            s.abilityScores.wisdom.bonus = wis;
            s.abilityScores.charisma.bonus = cha;
            s.abilityScores.strength.bonus = str;
            return s;
        }

        /// <summary>
        /// A Will-save spell at caster level 1 whose save negates by default; negates: false makes
        /// a save halve it instead, and resistance: false turns spell resistance off.
        /// </summary>
        static SpellResolutionInformation Spell(int dc, bool negates = true, bool resistance = true, params descriptorType[] descriptors)
        {
            return new SpellResolutionInformation { SpellDC = dc, Negates = negates, ResistanceAllowed = resistance, SavingThrowAllowed = true, ApplicableSavingThrow = SavingThrowEnum.Will, CasterLevel = 1, descriptors = descriptors };
        }

        [Fact]
        public void RollsStayOnTheDieAndAForcedHitIsANatural20()
        {
            // Rolls are held to 0 to 20: 20 plus 40 gives 20, and 20 minus 40 gives 0.
            Assert.Equal(20, D20Utils.MakeRoll(20, 40));
            Assert.Equal(0, D20Utils.MakeRoll(20, -40));
            // With the forcing flag set, the attack roll is a natural 20.
            Assert.Equal(20, D20Utils.MakeAttackRoll(Make.Unit().stats, false, true));
        }

        [Fact]
        public void SaveBonusAddsAbilityClassFeatsAndDivineGrace()
        {
            // Great Fortitude is given twice, and the Fortitude expectation counts its 2 twice.
            D20Stats s = WithBonuses(Make.Unit(SpecialAbility.GreatFortitude, SpecialAbility.GreatFortitude, SpecialAbility.IronWill,
                SpecialAbility.IndomitableWill, SpecialAbility.DivineGrace).stats, con: 2, dex: 1, wis: 3, cha: 4);
            s.savingThrows = new SavingThrowsClass { fortitude = 2, reflex = 0, will = 1 };

            // Fortitude: base 2, Constitution 2, Great Fortitude 2 twice, and Charisma 4 from
            // Divine Grace, 12 in all.
            Assert.Equal(2 + 2 + 2 * 2 + 4, D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, s));
            // Reflex: Dexterity 1, base 0 and Charisma 4; the Lightning Reflexes 2 is absent
            // because the unit lacks that feat.
            Assert.Equal(1 + 0 + 4, D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, s));
            // Will: Wisdom 3, base 1, Indomitable Will 3, a further 2 alongside Iron Will, and
            // Charisma 4, 13 in all.
            Assert.Equal(3 + 1 + 3 + 2 + 4, D20Utils.GetSaveBonus(SavingThrowEnum.Will, s));
        }

        [Fact]
        public void SpellSaveNegatesOrHalvesAndAFailedSaveLetsItLand()
        {
            // Wisdom bonuses of +30 and -30 make the Will save certain to pass against DC 25 and
            // certain to fail against DC 5.
            D20Stats strong = WithBonuses(Make.Unit().stats, 0, 0, 30, 0);
            D20Stats weak = WithBonuses(Make.Unit().stats, 0, 0, -30, 0);

            // A made save against a negating spell stops it, while against a non-negating one the
            // save counts yet the spell still succeeds.
            SpellResolutionResults negated = D20SpellEngine.ResolveSpell(strong, Spell(25));
            Assert.True(negated.Saved);
            Assert.False(negated.Successful);
            SpellResolutionResults halved = D20SpellEngine.ResolveSpell(strong, Spell(25, negates: false));
            Assert.True(halved.Saved);
            Assert.True(halved.Successful);
            SpellResolutionResults failed = D20SpellEngine.ResolveSpell(weak, Spell(5));
            Assert.False(failed.Saved);
            Assert.True(failed.Successful);
        }

        [Fact]
        public void SpellResistanceResistsOnlyWhenAllowedAndThenNoSaveIsMade()
        {
            D20Stats s = Make.Stats();
            // Spell resistance 100 beats the level-1 caster, so the first cast is resisted and is
            // not successful.
            s.spellResistance = 100;
            D20Stats target = WithBonuses(Make.Unit(s).stats, 0, 0, 30, 0);

            SpellResolutionResults resisted = D20SpellEngine.ResolveSpell(target, Spell(5));
            Assert.True(resisted.Resisted);
            Assert.False(resisted.Successful);
            // With resistance not allowed, the +30 Will bonus saves and the negating spell fails.
            SpellResolutionResults unresistable = D20SpellEngine.ResolveSpell(target, Spell(5, resistance: false));
            Assert.False(unresistable.Resisted);
            Assert.True(unresistable.Saved);
            Assert.False(unresistable.Successful);
        }

        [Fact]
        public void AnItemsSpellResistanceComesOffWithTheItem()
        {
            D20Stats s = Make.Stats();
            s.itemsContainer = new ItemsContainer { slots = new List<ItemSlot>() };
            ItemMisc ring = new ItemMisc { spellResistanceBonus = 5 };
            ring.specialAbilities.Add(ItemSpecialAbility.SpellResistance);

            // Equipping, removing and equipping again leaves 5, not 10, so a removal takes the
            // whole bonus off and a re-equip adds nothing to a leftover; the final removal leaves
            // 0.
            ring.Equip(s, false);
            Assert.Equal(5, s.spellResistance);
            ring.Remove(s, false);
            ring.Equip(s, false);
            Assert.Equal(5, s.spellResistance);
            ring.Remove(s, false);
            Assert.Equal(0, s.spellResistance);
        }

        [Fact]
        public void AnItemsImmunityAbilityComesOffWithTheItemAfterRefreshes()
        {
            D20Stats s = Make.Unit().stats;
            s.itemsContainer = new ItemsContainer { slots = new List<ItemSlot>() };
            ItemMisc ring = new ItemMisc();
            ring.specialAbilities.Add(ItemSpecialAbility.FireImmunity);

            // Equipped with the refresh flag set, the immunity survives a SetLevel(3)
            // recalculation at tier 1, and removal with the flag set clears it.
            ring.Equip(s, true);
            s.SetLevel(3);
            Assert.Equal(1, s.AbTier(SpecialAbility.FireImmunity));
            ring.Remove(s, true);
            Assert.False(s.HasAbility(SpecialAbility.FireImmunity));
        }

        [Fact]
        public void MindSpellsFailOnTheMindlessAndCharmsOnTheCharmImmune()
        {
            // An undead unit reports a mind-affecting spell as Immune, while a charm-immune unit
            // reports a mind-control spell as Resisted.
            SpellResolutionResults onUndead = D20SpellEngine.ResolveSpell(Make.Unit(SpecialAbility.Undead).stats, Spell(5, descriptors: descriptorType.MindAffecting));
            Assert.True(onUndead.Immune);
            Assert.False(onUndead.Successful);
            SpellResolutionResults charm = D20SpellEngine.ResolveSpell(Make.Unit(SpecialAbility.CharmImmunity).stats, Spell(5, descriptors: descriptorType.MindControl));
            Assert.True(charm.Resisted);
            Assert.False(charm.Successful);
        }

        [Fact]
        public void DiceDamageHonoursImmunityVulnerabilityAndForceCage()
        {
            D20Stats immune = Make.Unit().stats;
            immune.damageImunities.Add(DamageType.Fire);
            AttackResults none = D20CombatEngine.Attack(Make.Dice(10, DamageType.Fire), immune);
            Assert.Equal(0, none.totalDamage);
            // Immunity zeroes the damage and is marked on the first damage entry of the first
            // result.
            Assert.True(none.results[0].damages[0].immune);

            D20Stats vulnerable = Make.Unit().stats;
            // A 0.5 vulnerability adds half: 10 becomes 15.
            vulnerable.damageVulnerabilities.Add(new DamageVulnerability { type = DamageType.Cold, amount = 0.5f });
            Assert.Equal(15, D20CombatEngine.Attack(Make.Dice(10, DamageType.Cold), vulnerable).totalDamage);

            D20Stats resistant = Make.Unit().stats;
            // Resistance 4 takes 10 fire damage down to 6.
            resistant.damageResistances.Add(new DamageResistance { type = DamageType.Fire, amount = 4, currentAmount = 4 });
            Assert.Equal(6, D20CombatEngine.Attack(Make.Dice(10, DamageType.Fire), resistant).totalDamage);

            D20Stats caged = Make.Unit().stats;
            // The ForceCage local flag stops all damage, with no immunity involved.
            caged.localFlags[UnitLocalFlag.ForceCage] = 1;
            Assert.Equal(0, D20CombatEngine.Attack(Make.Dice(10, DamageType.Cold), caged).totalDamage);
        }

        [Fact]
        public void SpellDamageIsHalvedOnASaveReducedByResistanceAndHealsUndead()
        {
            D20Stats living = Make.Unit().stats;
            // Saved: 10 halved to 5. Unsaved with fire resistance 3: 10 − 3 = 7.
            Assert.Equal(5, D20SpellEngine.CalculateSpellDamage(living, Make.Dice(10, DamageType.Fire), new SpellResolutionResults { Saved = true }).totalDamage);

            living.damageResistances.Add(new DamageResistance { type = DamageType.Fire, amount = 3, currentAmount = 3 });
            Assert.Equal(7, D20SpellEngine.CalculateSpellDamage(living, Make.Dice(10, DamageType.Fire), new SpellResolutionResults()).totalDamage);

            D20Stats undead = Make.Unit(SpecialAbility.Undead).stats;
            // Negative energy heals an undead target, which shows as −10 damage.
            Assert.Equal(-10, D20SpellEngine.CalculateSpellDamage(undead, Make.Dice(10, DamageType.NegativeEnergy), new SpellResolutionResults()).totalDamage);

            // A made save halves energy once, and a halved heal still heals.
            Assert.Equal(5, D20SpellEngine.CalculateSpellDamage(Make.Unit().stats, Make.Dice(10, DamageType.NegativeEnergy), new SpellResolutionResults { Saved = true }).totalDamage);
            Assert.Equal(-5, D20SpellEngine.CalculateSpellDamage(Make.Unit().stats, Make.Dice(10, DamageType.PositiveEnergy), new SpellResolutionResults { Saved = true }).totalDamage);
        }

        [Fact]
        public void SpellDamagePerFigureHalvesASavedEnergyDieOnceAndHealsWhatEnergyHeals()
        {
            // The per-figure calculation matches the whole-attack one: 5 on a saved negative die,
            // −10 for negative energy on undead and for positive energy on the living.
            Assert.Equal(5, D20SpellEngine.CalculateSpellDamagePerFigure(Make.Unit().stats, Make.Dice(10, DamageType.NegativeEnergy), new SpellResolutionResults { Saved = true }).totalDamage);
            Assert.Equal(-10, D20SpellEngine.CalculateSpellDamagePerFigure(Make.Unit(SpecialAbility.Undead).stats, Make.Dice(10, DamageType.NegativeEnergy), new SpellResolutionResults()).totalDamage);
            Assert.Equal(-10, D20SpellEngine.CalculateSpellDamagePerFigure(Make.Unit().stats, Make.Dice(10, DamageType.PositiveEnergy), new SpellResolutionResults()).totalDamage);
        }

        [Fact]
        public void SpellDamageWithoutCastingResultsHealsWhatEnergyHeals()
        {
            // With no casting results passed in, no save applies, and healing energy still comes
            // out as −10.
            Assert.Equal(-10, D20SpellEngine.CalculateSpellDamage(Make.Unit(SpecialAbility.Undead).stats, Make.Dice(10, DamageType.NegativeEnergy)).totalDamage);
            Assert.Equal(-10, D20SpellEngine.CalculateSpellDamage(Make.Unit().stats, Make.Dice(10, DamageType.PositiveEnergy)).totalDamage);
        }

        [Fact]
        public void EveryFigureAttacksAndOneResistancePoolSoaksTheWholeAttack()
        {
            D20Stats attacker = Make.Unit().stats;
            // A single d6 slashing melee attack with a mundane weapon, critical only on 20.
            attacker.attacks.Add(new Attack { attackType = AttackType.MeleeNormal, criticalRange = 20, criticalMultiplier = 2,
                diceList = new List<DamageDie> { new DamageDie { count = 1, dieType = 6, damageType = DamageType.Slashing, weaponType = WeaponType.Mundane } } });
            D20Stats defender = Make.Unit().stats;
            // Mundane weapon resistance 5, held as one pool.
            defender.weaponResistances.Add(new WeaponResistance { type = WeaponType.Mundane, amount = 5, currentAmount = 5 });

            // The figure count of 2 passed here yields two attack results; each d6 deals 6 and the
            // resistance of 5 comes off once for the whole attack, 6 + 6 − 5 = 7.
            AttackResults r = D20CombatEngine.Attack(attacker, defender, AttackType.MeleeNormal, false, false, 1, false, false, true, 2, -1, false, true);
            Assert.Equal(2, r.results.Count);
            Assert.Equal(6 + 6 - 5, r.totalDamage);
            // The count passed in leaves the attacker's own squadCount unchanged.
            Assert.Equal(1, attacker.squadCount);

            D20Stats flyer = Make.Unit(SpecialAbility.Flying).stats;
            // A melee attack cannot reach a flyer: the result reports cantHitFlying and no damage.
            AttackResults miss = D20CombatEngine.Attack(attacker, flyer, AttackType.MeleeNormal, false, false, 1, false, false, true, -1, -1, false, true);
            Assert.True(miss.cantHitFlying);
            Assert.Equal(0, miss.totalDamage);
        }

        [Fact]
        public void MagicalDamageFlagHitsADefenderImmuneToMundaneWeapons()
        {
            D20Stats attacker = Make.Unit().stats;
            // ProMagicalDamage lets a mundane die pass the defender's mundane weapon immunity, so
            // the full 6 lands.
            attacker.localFlags[UnitLocalFlag.ProMagicalDamage] = 1;
            D20Stats defender = Make.Unit().stats;
            defender.weaponImunities.Add(WeaponType.Mundane);

            SingleDamageResult hit = D20CombatEngine.RollDamage(attacker, null, defender, Make.Dice(6, DamageType.Slashing, WeaponType.Mundane)[0]);
            Assert.False(hit.immune);
            Assert.Equal(6, hit.damageRoll);
        }

        [Fact]
        public void StrengthFollowsTheGripAndFeatsAddDamage()
        {
            // Strength bonus 3 with Mauler and Sharpshooter.
            D20Stats s = WithBonuses(Make.Unit(SpecialAbility.Mauler, SpecialAbility.Sharpshooter).stats, 0, 0, 0, 0, str: 3);

            // The expected bonus changes with the grip, 7 two-handed and 5 off-hand, while the
            // ranged attack's 2 includes no Strength at all.
            Assert.Equal(4 + 3, D20CombatEngine.GetDamageBonus(s, new Attack { attackType = AttackType.MeleeNormal, wielding = WeaponWieldingMode.TwoHand }));
            Assert.Equal(2 + 3, D20CombatEngine.GetDamageBonus(s, new Attack { attackType = AttackType.MeleeNormal, wielding = WeaponWieldingMode.OffHand }));
            Assert.Equal(2, D20CombatEngine.GetDamageBonus(s, new Attack { attackType = AttackType.RangedNormal }));
        }

        [Fact]
        public void CriticalRangeWidensWithImprovedCriticalsAndSniperForShots()
        {
            D20Stats s = Make.Unit(SpecialAbility.ImprovedCriticals, SpecialAbility.Sniper).stats;

            // A 19–20 threat range widens to 17 with Improved Criticals in melee, and to 13 for a
            // ranged attack once Sniper also applies.
            Assert.Equal(17, new Attack { criticalRange = 19, attackType = AttackType.MeleeNormal }.GetCriticalRange(s));
            Assert.Equal(13, new Attack { criticalRange = 19, attackType = AttackType.RangedNormal }.GetCriticalRange(s));
        }

        [Fact]
        public void RangePenaltyIsTwoPerWholeIncrementAndFarShotStretchesIt()
        {
            Attack bow = new Attack { attackType = AttackType.RangedNormal, rangeIncrement = 10 };

            // With a 10 increment, a range of 10 costs nothing and 25 costs 4, two steps of 2; Far
            // Shot brings the latter to 2.
            Assert.Equal(0, Make.Unit().stats.GetRangePenalty(bow, 10));
            Assert.Equal(4, Make.Unit().stats.GetRangePenalty(bow, 25));
            Assert.Equal(2, Make.Unit(SpecialAbility.FarShot).stats.GetRangePenalty(bow, 25));
        }

        [Fact]
        public void LevelsRaiseHitPointsSavesAndBaseAttackByTheClassProgressions()
        {
            D20Stats s = Make.Unit().stats;
            // Hit die 8, fast Fortitude, slow Reflex and Will, average base attack.
            s.characterClasses = new List<CharacterClass> { new CharacterClass { hitDie = 8, fortitudeProgression = SavingThrowProgressions.Fast,
                reflexProgression = SavingThrowProgressions.Slow, willProgression = SavingThrowProgressions.Slow, baseAttackProgression = BaseAttackProgressions.Average } };

            // At level 4 the expected 20 hit points per figure read as 8 for the first level plus
            // 4 for each of three more; fast Fortitude gives 4, slow Reflex 1 and average base
            // attack 3.
            s.SetLevel(4);

            Assert.Equal(8 + 3 * 4, s.MaxHitPointsPerFigure);
            Assert.Equal(4, s.savingThrows.fortitude);
            Assert.Equal(1, s.savingThrows.reflex);
            Assert.Equal(3, s.baseAttackBonus);
        }

        [Fact]
        public void AverageBaseAttackSkipsEveryFourthLevel()
        {
            D20Stats s = Make.Unit().stats;
            s.characterClasses = new List<CharacterClass> { new CharacterClass { hitDie = 8, baseAttackProgression = BaseAttackProgressions.Average } };

            // Average base attack at level 5 is still 3, the same as at level 4.
            s.SetLevel(5);

            Assert.Equal(3, s.baseAttackBonus);
        }
    }
}
