/*
 * Builds minimal game data for tests. Stats gives baseline D20 stats: all six ability scores at
 * 10, one class with hit die 8, squad count and default level 1, empty lists, and the given
 * special abilities. Unit puts those stats in a walker template, builds the unit from it and
 * places it in a new army. That army's faction is the one passed in, or else a new
 * player-controlled Faction. Lord and Dice are independent helpers, and a lord can be passed to
 * Unit as its faction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tests.Support
{
    /// <summary>
    /// The smallest game objects that the rules under test read: a unit built from a template as
    /// the game builds it, in an army of a player faction, and sorcerer lords.
    /// </summary>
    public static class Make
    {
        /// <summary>
        /// Every collection is created empty rather than left null, so code that enumerates them
        /// sees no entries. The abilities array is copied into a new list.
        /// </summary>
        public static D20Stats Stats(params SpecialAbility[] abilities)
        {
            AbilityScores.Score ten = new AbilityScores.Score { score = 10 };
            return new D20Stats
            {
                abilityScores = new AbilityScores { strength = ten, dexterity = ten, constitution = ten, intellegence = ten, wisdom = ten, charisma = ten },
                characterClasses = new List<CharacterClass> { new CharacterClass { hitDie = 8 } },
                attacks = new List<Attack>(),
                damageResistances = new List<DamageResistance>(),
                weaponResistances = new List<WeaponResistance>(),
                damageVulnerabilities = new List<DamageVulnerability>(),
                weaponVulnerabilities = new List<WeaponVulnerability>(),
                ignoredDamageResistances = new List<IgnoreDamageResistance>(),
                ignoredWeaponResistances = new List<IgnoreWeaponResistance>(),
                damageImunities = new List<DamageType>(),
                weaponImunities = new List<WeaponType>(),
                specialAbilites = abilities.ToList(),
                itemsSpecialAbilities = new List<ItemSpecialAbility>(),
                tacticalAbilities = new List<int>(),
                strategicAbilities = new List<int>(),
                squadCount = 1,
                defaultLevel = 1,
            };
        }

        /// <summary>A level-1 walker with cost 2 and walkable on every tile type.</summary>
        public static WorldUnitData Unit(params SpecialAbility[] abilities)
        {
            return Unit(Stats(abilities));
        }

        /// <summary>
        /// Each call makes its own army, and with no faction given its own new faction, so units
        /// built in separate calls never share either.
        /// </summary>
        public static WorldUnitData Unit(D20Stats stats, WorldFaction faction = null)
        {
            // There is one entry per tile type, so tests can index costs and walkability by type.
            int n = Constants.tilesTypesCount;
            WorldUnitTemplate template = new WorldUnitTemplate
            {
                battleStats = stats,
                movement = new UnitMovementInfo
                {
                    type = UnitMovementType.WALKER,
                    tileBonuses = Enumerable.Repeat(2, n).ToArray(),
                    isTileWalkable = Enumerable.Repeat(true, n).ToArray(),
                },
            };
            WorldUnitData unit = new WorldUnitData(template, -1, AIArmyType.FIELD);
            unit.army = new WorldArmyData { faction = faction ?? Faction() };
            return unit;
        }

        public static WorldFaction Faction()
        {
            return new WorldFaction(Color.green, FactionRace.HIGH_MEN) { isControledByPlayer = true };
        }

        public static WorldSorcererLord Lord(int factionID = 1)
        {
            // The template has ten tier entries, all zero, and no disciplines.
            SorcererLordTemplate template = new SorcererLordTemplate { tiers = new int[10], disciplines = new List<DisciplineEnum>() };
            return new WorldSorcererLord(Color.red, FactionRace.HIGH_MEN, template, true, true) { factionID = factionID };
        }

        /// <summary>Dice of one sides each, so that the roll is the count.</summary>
        public static List<DamageDie> Dice(int count, DamageType type, WeaponType weapon = WeaponType.Magical)
        {
            // The damage type must be given; the weapon type defaults to Magical.
            return new List<DamageDie> { new DamageDie { count = count, dieType = 1, damageType = type, weaponType = weapon } };
        }
    }
}
