/*
 * Holds the rules statistics of one unit or hero: ability scores, attacks, armor class,
 * resistances, special-ability counters, hit points spread across a squad of figures, experience
 * and mana. Initialize prepares the block for play: it counts the listed abilities, loads active
 * abilities and auras, and re-equips hero items. It then calls SetLevel, which rebuilds hit
 * points, saving throws and base attack bonus and ends in RefreshStats, which recomputes attack
 * bonuses and armor class. specialAbilitiesArray is the shared counter store: AddAbility writes
 * it, and HasAbility and AbTier read it through the locks and the Silence flag. The damage
 * estimates and the TheNehanFormula scores query D20CombatEngine, and RefreshFigureCount keeps
 * squadCount in line with hitPoints after damage.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using System.Linq;
using Object = UnityEngine.Object;

/// <summary>
/// Clone copies this class field by field. Fields marked XmlIgnore are left out of XML
/// serialization and are filled at run time by Initialize, SetLevel and the other methods below.
/// </summary>
public class D20Stats : ICloneable
{
    [XmlIgnore]
    public BattleUnit battleUnit;

    [XmlIgnore]
    public WorldUnitData worldUnit;

    public float naturalHealingModifier = 1f;

    /// <summary>
    /// currentAmmo is refilled from maxAmmo at the end of Initialize. HasAttacks reads currentAmmo
    /// during a battle and maxAmmo outside one.
    /// </summary>
    public int maxAmmo;

    public int currentAmmo;

    /// <summary>
    /// A fraction added to the per-figure hit points by MaxHitPointsPerFigure, so 0.25 means 25
    /// percent more.
    /// </summary>
    public float hpPercentageBonus;

    /// <summary>
    /// Added once per matching die in the per-damage-type minimum and maximum damage estimates.
    /// </summary>
    public int extraDamageBonus;

    public int movementPointModifier;

    public string name;

    /// <summary>
    /// Integer flags indexed by StatsLocalFlags. The code treats a value above zero as set for
    /// Silence, Bloodlust, Curse, Marked and BToKUsed, and a non-zero value as set for Mindless.
    /// </summary>
    public int[] localFlags = new int[Utils.statsLocalFlagsLength];

    /// <summary>
    /// The baseline for hero mana in SetLevel and for the level caps in ReceiveExperience.
    /// </summary>
    public int defaultLevel;

    /// <summary>
    /// For heroes, SetLevel recomputes this from defaultMana per level gained, the Focuser tier and
    /// bonusMana.
    /// </summary>
    public int mana;

    public int defaultMana;

    public int bonusMana;

    public int fameReq;

    /// <summary>
    /// A flat bonus added to the computed attack bonus of normal melee, thrown, normal ranged and
    /// magical ranged attacks in RefreshStats.
    /// </summary>
    public int hitBonus;

    public float movementPointsMultiplier = 1f;
    public List<int> movementPointsFlatValue = new List<int>();

    public AbilityScores abilityScores;

    public List<Attack> attacks;
    /// <summary>
    /// Initialize copies attacks here before it strips the weapon-style attacks to re-equip hero
    /// items. The copy is restored if the attack list ends up empty.
    /// </summary>
    [XmlIgnore]
    public List<Attack> attacksBackup;

    public ItemsContainer itemsContainer;

    public ArmorClassInfo armorClassInfo;

    public List<CharacterClass> characterClasses;

    public List<DamageVulnerability> damageVulnerabilities;

    public List<WeaponVulnerability> weaponVulnerabilities;

    /// <summary>
    /// The backing store for SpecialFlags. When the array is assigned through the property, index 0
    /// maps to Undead and index 1 to SummonedCreature.
    /// </summary>
    [XmlIgnore]
    private bool[] specialFlags = new bool[2];

    /// <summary>
    /// A counter per ability, indexed by the SpecialAbility value. AddAbility and RemoveAbility
    /// step it by one. A count above zero means the ability is present, and for tiered abilities
    /// the count is the tier.
    /// </summary>
    public int[] specialAbilitiesArray = new int[Utils.specialAbilitiesLength];

    /// <summary>
    /// When an entry is true, HasAbility and AbTier report that ability as absent whatever its
    /// count. The only exception is the integer AbTier called with getAlways.
    /// </summary>
    public bool[] specialAbilitiesLocks = new bool[Utils.specialAbilitiesLength];

    [XmlIgnore]
    public List<Aura> auras = new List<Aura>();

    [XmlIgnore]
    public List<AuraPlusCaster> aurasAffectingMe = new List<AuraPlusCaster>();

    [XmlIgnore]
    public List<DamageDie> enchantedWeaponBonuses = new List<DamageDie>();


    public List<DamageResistance> damageResistances;

    public List<WeaponResistance> weaponResistances;

    public List<DamageType> damageImunities;

    public List<WeaponType> weaponImunities;

    public List<SpecialAbility> specialAbilites;

    public List<ItemSpecialAbility> itemsSpecialAbilities;

    [XmlIgnore]
    public Dictionary<SpecialAbility, int> tieredAbilities = new Dictionary<SpecialAbility, int>();

    public List<int> strategicAbilities;

    [XmlIgnore]
    public List<TacticalSpell> loadedTacticalSpells = new List<TacticalSpell>();

    /// <summary>
    /// Ids that LoadActiveAbilities looks up in SpellManager.tacticalAbilities.
    /// </summary>
    public List<int> tacticalAbilities;

    [XmlIgnore]
    public int[] statsModificationsIndicator = new int[13];

    [XmlIgnore]
    public List<int> lvlUpAbilities = new List<int>();

    [XmlIgnore]
    public List<int> lvlUpSpells = new List<int>();

    public int spellResistance;

    /// <summary>
    /// The current number of living figures. RefreshFigureCount keeps it consistent with hitPoints.
    /// </summary>
    public int squadCount;

    public List<IgnoreDamageResistance> ignoredDamageResistances;

    public List<IgnoreWeaponResistance> ignoredWeaponResistances;

    public UnitSize size;

    public UnitType type;

    public int movementSpeed;
            
    [XmlIgnore]
    public List<DamageDie> poisonDice = new List<DamageDie>();

    [XmlIgnore]
    public List<BleedingDie> bleedingDice = new List<BleedingDie>();

    [XmlIgnore]
    public int remainingMana = 10;

    public DamageDie? sneakAttackDie;

    [XmlIgnore]
    public List<TacticalAbility> activeTacticalAbilities;

    [XmlIgnore]
    public List<StrategicAbility> activeStrategicAbilities;

    [XmlIgnore]
    public bool disintegrated;

    [XmlIgnore]
    public int startingSquadCount;

    [XmlIgnore]
    public int baseAttackBonus;

    [XmlIgnore]
    public int baseDamageBonus;

    [XmlIgnore]
    public SavingThrowsClass savingThrows;

    [XmlIgnore]
    public int baseMovementSpeed;

    [XmlIgnore]
    public int hitPoints;

    [XmlIgnore]
    public bool IsHero
    {
        get
        {
            if(type == UnitType.HERO || type == UnitType.CHAMPION)
            {
                return true;
            }
            return false;
        }
    }

    [XmlIgnore]
    public int maxSquadCount;

    [XmlIgnore]
    public int MaxHitPoints
    {
        // The squad maximum: for example, 5 figures at 12 hit points each give 60.
        get
        {
            return maxSquadCount * MaxHitPointsPerFigure;
        }
    }

    [XmlIgnore]
    public float HitPointsPercentage
    {
        // Float division, so 30 of 60 hit points gives 0.5.
        get
        {
            return (float)this.hitPoints / (float)this.MaxHitPoints;
        }
    }

    [XmlIgnore]
    private int maxHitPointsPerFigure;

    [XmlIgnore]
    public int MaxHitPointsPerFigure
    {
        // Scales the raw value and truncates it: a raw 10 with hpPercentageBonus 0.25 gives
        // (int)12.5, which is 12.
        get
        {
            return (int)(maxHitPointsPerFigure * (1f + hpPercentageBonus));
        }
        set
        {
            maxHitPointsPerFigure = value;
            // After the raw value changes, current hit points are lowered to the new squad maximum
            // if they now exceed it.
            if (MaxHitPoints < this.hitPoints)
            {
                this.hitPoints = MaxHitPoints;
            }
        }
    }

    [XmlIgnore]
    public int experience;

    [XmlIgnore]
    public int totalExperience;

    [XmlIgnore]
    public int level;

    [XmlIgnore]
    public float ExperiencePercentage
    {
        // Progress toward the next level, which costs level*1000 points. For example, 1500
        // experience at level 3 gives 1500/3000 = 0.5.
        get
        {
            return (float)experience / (float)(this.level*1000);
        }
    }

    [XmlIgnore]
    public FactionRace race;

    [XmlIgnore]
    public bool levelUp;

    [XmlIgnore]
    public int curseCounter;

    public bool CanHitFlyingUnits
    {
        // Reads worldUnit.HasFlying, so worldUnit must already be set; Initialize sets it. The
        // ranged and thrown checks go through HasAttacks, so ammo, mana and status flags affect
        // them too.
        get
        {
            return worldUnit.HasFlying || HasAbility(SpecialAbility.ReachWeapons) || HasAbility(SpecialAbility.LongReach) || HasAttacks(AttackType.RangedMagical) || HasAttacks(AttackType.RangedNormal) || HasAttacks(AttackType.MeleeThrown);
        }
    }

    public bool CanHitFlyingUnitsInMelee
    {
        // Same as CanHitFlyingUnits but without ranged or thrown attacks, so only the unit's own
        // flight or reach counts.
        get
        {
            return worldUnit.HasFlying || HasAbility(SpecialAbility.ReachWeapons) ||
                HasAbility(SpecialAbility.LongReach);
            }
    }

    [XmlIgnore]
    public bool HasMelee
    {
        // Gaze and thrown attacks count as melee here.
        get
        {
            return HasAttacks(AttackType.MeleeGaze) || HasAttacks(AttackType.MeleeNormal) || HasAttacks(AttackType.MeleeThrown);
        }
    }

    [XmlIgnore]
    public int meleeAttackPoints;

    [XmlIgnore]
    public bool HasRanged
    {
        get
        {
            bool result;
            // True when the unit has a breath attack. Failing that, true when a magical ranged
            // attack is usable with at least 3 remaining mana and no Marked flag. Otherwise it
            // falls back to a normal ranged attack, which needs ammo and no Bloodlust.
            if (!HasAttacks(AttackType.RangedBreath))
            {
                if (!HasAttacks(AttackType.RangedMagical) || this.remainingMana < 3 || this.localFlags[(int)StatsLocalFlags.Marked] > 0)
                {
                    result = HasAttacks(AttackType.RangedNormal) && this.currentAmmo > 0 && !(this.localFlags[(int)StatsLocalFlags.Bloodlust] > 0);
                    return result;
                }
            }
            result = true;
            return result;
        }
    }

    public bool HasAttacks(AttackType type)
    {
        // A magical ranged attack needs no Bloodlust, Curse or Marked flag and at least 3
        // remaining mana. A normal ranged attack needs no Bloodlust or Marked flag and some ammo.
        // Other attack types only need a matching entry in the list.
        if (type == AttackType.RangedMagical && (this.localFlags[(int)StatsLocalFlags.Bloodlust] > 0 || this.localFlags[(int)StatsLocalFlags.Curse] > 0 || this.localFlags[(int)StatsLocalFlags.Marked] > 0))
        {
            return false;
        }
        if (type == AttackType.RangedMagical && remainingMana < 3)
        {
            return false;
        }
        if (type == AttackType.RangedNormal && (this.localFlags[(int)StatsLocalFlags.Bloodlust] > 0 || this.localFlags[(int)StatsLocalFlags.Marked] > 0))
        {
            return false;
        }
        if (type == AttackType.RangedNormal)
        {
            // During a battle the current ammo counts. Outside a battle only maxAmmo is checked,
            // so a unit that has spent its ammo still shows a ranged attack on the world map.
            if (BattleGlobal.isBattleNow)
            {
                if (currentAmmo < 1)
                {
                    return false;
                }
            }
            else
            {
                if (this.maxAmmo < 1)
                {
                    return false;
                }
            }
        }

        // True when at least one attack of the type exists, so an empty attack list gives false.
        return attacks.Where(a => a.attackType == type).Count() == 0 ? false : true;
    }

    public bool HasPoisonAttacks
    {
        get
        {
            // True when any attack has its poison flag set. RefreshSpecialAbilities turns this
            // into the Venomous ability.
            return attacks.Count(a => a.poison) == 0 ? false : true;
        }
    }

    public bool CanSeeInvisible
    {
        get
        {
            // Only IllusionImmunity grants this. Because it is a perk, it still counts under
            // Silence, but a lock on it removes it.
            if (HasAbility(SpecialAbility.IllusionImmunity))
            {
                return true;
            }

            return false;
        }
    }

    public float TheNehanFormula
    {
        // An expected-damage score summed over every attack: each attack's average damage is
        // multiplied by a hit factor. For example, a 2d6+1 attack averages (2 + 6*2)/2 + 1 = 8, a
        // damage bonus of 2 from D20CombatEngine raises that to 10, and an attackBonus of 5 gives
        // a factor of (20 - (15 - 5))/20 = 0.5, adding 5 to the score.
        get
        {
            float value = 0;
            foreach (var attack in this.attacks)
            {
                float val2;
                // The hit factor simplifies to (5 + attackBonus)/20. It is not bounded, so a bonus
                // above 15 gives more than 1 and a bonus below -5 gives a negative factor.
                float val3 = (float)(20 - (15 - attack.attackBonus)) / 20f;

                float val4 = 0;
                foreach (var dice in attack.diceList)
                {
                    // The average of a countdN roll is count*(1 + N)/2, to which the die's flat
                    // damage bonus is added.
                    val4 += (dice.count + dice.dieType * dice.count) / 2f + dice.damageBonus;
                }

                // Enchanted weapon dice count only for normal melee and normal ranged attacks.
                if (attack.attackType == AttackType.MeleeNormal || attack.attackType == AttackType.RangedNormal)
                {
                    foreach (var ench in this.enchantedWeaponBonuses)
                    {
                        val4 += (ench.count + ench.dieType * ench.count) / 2f + ench.damageBonus;
                    }
                }

                val4 += D20CombatEngine.GetDamageBonus(this, attack);

                val2 = val4 * val3;

                value += val2;
            }

            return value;
        }
    }

    /// <summary>
    /// Uses the same scoring as TheNehanFormula, limited to MeleeNormal and MeleeThrown attacks.
    /// Thrown attacks get no enchanted weapon dice, because the inner check passes only MeleeNormal
    /// among the two.
    /// </summary>
    public float TheNehanFormulaMelee()
    {
        float value = 0;
        foreach (var attack in this.attacks)
        {
            if (attack.attackType == AttackType.MeleeNormal || attack.attackType == AttackType.MeleeThrown)
            {
                float val2;
                float val3 = (float)(20 - (15 - attack.attackBonus)) / 20f;

                float val4 = 0;
                foreach (var dice in attack.diceList)
                {
                    val4 += ((float)dice.count + (float)dice.dieType * dice.count) / 2f + dice.damageBonus;
                }

                if (attack.attackType == AttackType.MeleeNormal || attack.attackType == AttackType.RangedNormal)
                {
                    foreach (var ench in this.enchantedWeaponBonuses)
                    {
                        val4 += ((float)ench.count + (float)ench.dieType * ench.count) / 2f + ench.damageBonus;
                    }
                }

                val4 += D20CombatEngine.GetDamageBonus(this, attack);

                val2 = val4 * val3;

                value += val2;
            }
        }

        return value;
    }

    /// <summary>
    /// A wrapper that wraps the one type in a list.
    /// </summary>
    public float TheNehanFormulaVariable(AttackType type)
    {
        return TheNehanFormulaVariable(new List<AttackType>() { type });
    }

    /// <summary>
    /// Uses the same scoring as TheNehanFormula over the attacks whose type is in the list, so an
    /// empty list scores 0.
    /// </summary>
    public float TheNehanFormulaVariable(List<AttackType> types)
    {
        float value = 0;
        foreach (var attack in this.attacks.Where(a => types.Contains(a.attackType)))
        {
            float val2;
            float val3 = (float)(20 - (15 - attack.attackBonus)) / 20f;

            float val4 = 0;
            foreach (var dice in attack.diceList)
            {
                val4 += (dice.count + dice.dieType * dice.count) / 2f + dice.damageBonus;
            }

            if (attack.attackType == AttackType.MeleeNormal || attack.attackType == AttackType.RangedNormal)
            {
                foreach (var ench in this.enchantedWeaponBonuses)
                {
                    val4 += (ench.count + ench.dieType * ench.count) / 2f + ench.damageBonus;
                }
            }
            
            val4 += D20CombatEngine.GetDamageBonus(this, attack);

            val2 = val4 * val3;

            value += val2;
        }

        return value;
    }

    /// <summary>
    /// Returns exactly the TheNehanFormulaVariable score for the same list.
    /// </summary>
    public float TheEvrilorFormulaVariable(List<AttackType> types)
    {
        return TheNehanFormulaVariable(types);
    }

    public float TankValue
    {
        // Armor class times the current squad hit points, so it falls as the squad takes damage.
        // For example, AC 15 with 40 hit points gives 600.
        get
        {
            return this.armorClassInfo.armorClass * this.hitPoints;
        }
    }

    public float SupportValue
    {
        // Counts each non-perk entry of the serialized specialAbilites list, so duplicates count
        // each time. Derived abilities that live only in the counter array are not counted. It
        // then adds one for each loaded spell whose cast cost fits in remainingMana.
        get
        {
            int support = 0;
            var sa = new List<SpecialAbility>(specialAbilites);
            foreach (var a in sa)
            {
                if (!IsAbilityPerk(a))
                {
                    support++;
                }
            }

            foreach (var spell in loadedTacticalSpells)
            {
                var mana = remainingMana;
                if (spell.manaCastCost <= mana)
                {
                    support++;
                }
            }

            return support;
        }
    }

    [XmlIgnore]
    public List<SpecialAbility> Auras
    {
        get
        {
            var list = new List<SpecialAbility>();
            // Silence suppresses every aura.
            if (localFlags[(int)StatsLocalFlags.Silence] > 0)
            {
                return list;
            }

            // Scans every ability index, so derived and level-up abilities are included too.
            // AbTier applies the locks.
            for (int x = 0; x < this.specialAbilitiesArray.Length; x++)
            {
                if (this.AbTier(x) > 0 && D20Utils.IsAbilityAura((SpecialAbility)x))
                {
                    list.Add((SpecialAbility)x);
                }
            }
            return list;
        }
    }

    public object Clone()
    {

        // Fields not assigned below, such as level and experience, keep the defaults of a new
        // instance.
        D20Stats cloned = new D20Stats();
        cloned.armorClassInfo = this.armorClassInfo;
        cloned.attacks = Utils.Clone<Attack>(this.attacks);
        cloned.abilityScores = this.abilityScores;
        cloned.baseAttackBonus = this.baseAttackBonus;
        cloned.savingThrows = this.savingThrows;
        cloned.characterClasses = this.characterClasses;
        cloned.hitPoints = this.hitPoints;
        cloned.movementSpeed = this.movementSpeed;
        cloned.race = this.race;
        cloned.damageResistances = new List<DamageResistance>(this.damageResistances);
        cloned.weaponResistances = new List<WeaponResistance>(this.weaponResistances);
        cloned.damageVulnerabilities = new List<DamageVulnerability>(this.damageVulnerabilities);
        cloned.weaponVulnerabilities = new List<WeaponVulnerability>(this.weaponVulnerabilities);
        cloned.ignoredDamageResistances = new List<IgnoreDamageResistance>(this.ignoredDamageResistances);
        cloned.ignoredWeaponResistances = new List<IgnoreWeaponResistance>(this.ignoredWeaponResistances);
        cloned.damageImunities = new List<DamageType>(this.damageImunities);
        cloned.weaponImunities = new List<WeaponType>(this.weaponImunities);
        cloned.specialAbilites = new List<SpecialAbility>(this.specialAbilites);
        cloned.itemsSpecialAbilities = new List<ItemSpecialAbility>(this.itemsSpecialAbilities);
        // When the source list is null or empty, the clone's list stays null until
        // LoadActiveAbilities rebuilds it.
        if (this.activeTacticalAbilities != null && this.activeTacticalAbilities.Count > 0)
        {
            cloned.activeTacticalAbilities = new List<TacticalAbility>(this.activeTacticalAbilities);
        }
        if (this.activeStrategicAbilities != null && this.activeStrategicAbilities.Count > 0)
        {
            cloned.activeStrategicAbilities = new List<StrategicAbility>(this.activeStrategicAbilities);
        }
        cloned.spellResistance = this.spellResistance;
        cloned.squadCount = this.squadCount;
        cloned.size = this.size;
        cloned.name = this.name;
        cloned.type = this.type;
        cloned.defaultLevel = this.defaultLevel;
        cloned.mana = this.mana;
        cloned.lvlUpAbilities = new List<int>(this.lvlUpAbilities);
        // Runs after every list it reads (immunities, resistances, vulnerabilities, attacks and
        // spell resistance) has been assigned. The clone's counter array starts at zero, so only
        // derived abilities are counted here. The entries of specialAbilites are added only when
        // Initialize runs.
        cloned.RefreshSpecialAbilities();
        // A copied container is re-pointed at the clone as its owner. A hero with no container
        // gets an empty REGULAR one.
        if (this.itemsContainer != null)
        {
            cloned.itemsContainer = new ItemsContainer();
            cloned.itemsContainer.owner = cloned;
            cloned.itemsContainer.slots = Utils.Clone<ItemSlot>(this.itemsContainer.slots);
        }
        else
            if (this.IsHero)
            {
                cloned.itemsContainer = new ItemsContainer();
                cloned.itemsContainer.type = ItemContainerType.REGULAR;
                cloned.itemsContainer.owner = cloned;
            }

        cloned.tacticalAbilities = new List<int>(this.tacticalAbilities);
        cloned.strategicAbilities = new List<int>(this.strategicAbilities);
        cloned.auras = new List<Aura>(this.auras);
        cloned.defaultMana = this.defaultMana;
        cloned.maxAmmo = this.maxAmmo;
        cloned.lvlUpAbilities = new List<int>(this.lvlUpAbilities);
        cloned.tacticalSpells = new List<int>(this.tacticalSpells);
        cloned.lvlUpSpells = new List<int>(this.lvlUpSpells);
        cloned.fameReq = this.fameReq;

        return cloned;
    }

    public void Initialize(int level, int id = 0, WorldUnitData unit = null)
    {
        // The steps run in a set order. Listed and level-up abilities are counted first, because
        // SetLevel reads Toughness and Focuser and LoadAuras reads the counters. Items are
        // re-equipped before SetLevel and its RefreshStats call. Squad hit points and ammo are set
        // last, from the final per-figure value.
        worldUnit = unit;
        this.level = level;
        for (int x = 0; x < specialAbilites.Count; x++)
        {
            AddAbility(specialAbilites[x]);
        }

        // Hero level-up picks come from the heroes manager by id and replace the lists already
        // present. Custom battles and a missing manager skip this step.
        if (IsHero && !BattleGlobal.isCustomBattle && WorldGlobal.heroesManager != null)
        {
            this.lvlUpSpells = WorldGlobal.heroesManager.GetLvlUpSpells(id);
            lvlUpAbilities = WorldGlobal.heroesManager.GetLvlUpAbilities(id);
            WorldGlobal.heroesManager.ManageRandomAbility(this, id);
        }
        // Level-up abilities and spells are added on top of the base lists.
        for (int x = 0; x < lvlUpAbilities.Count; x++)
        {
            AddAbility((SpecialAbility)lvlUpAbilities[x]);
        }

        for (int x = 0; x < lvlUpSpells.Count; x++)
        {
            tacticalSpells.Add(lvlUpSpells[x]);
        }

        LoadActiveAbilities();
        LoadAuras();
        armorClassInfo.maxDexterityBonusFromItem = -1;
        switch (type)
        {
            case UnitType.UNIT:
                break;
            case UnitType.CHAMPION:
            case UnitType.HERO:
                if (itemsContainer != null)
                {
                    itemsContainer.SetType(this.itemsContainer.type, false);
                    // Slots with no parent are linked back to this container.
                    foreach (var sl in itemsContainer.slots.Where(sl => sl.parent == null))
                    {
                        sl.parent = itemsContainer;
                    }

                    // On a new game, each empty slot is filled from the premade template matching
                    // the slot's itemId. Each created item gets the next id from
                    // ItemManager.lastId. Loading a save skips this step.
                    if (!WorldGlobal.isLoadGame)
                    {
                        foreach (var itS in itemsContainer.slots)
                        {
                            if (itS.item == null && ItemManager.premadeItems != null)
                            {
                                ItemTemplate t = ItemManager.premadeItems.Find(a => a.itemID == itS.itemId);
                                if (t != null)
                                {
                                    Item newItem = ItemManager.CreateBaseItem(t.type, t.subtype, t.material, 0);
                                    newItem.enhancement += t.enchancement;
                                    newItem.itemId = ItemManager.lastId++;
                                    if (t.specialAbility != null)
                                    {
                                        newItem.specialAbilities = t.specialAbility.ToList();
                                    }
                                    else
                                    {
                                        newItem.specialAbilities = new List<ItemSpecialAbility>();
                                    }
                                    newItem.spawnId = t.spawnID;
                                    itS.item = newItem;
                                }
                            }
                        }
                    }


                    if (this.itemsContainer.slots.Count > 0)
                    {
                        // When the container has any hand slot, normal melee, normal ranged,
                        // thrown and magical ranged attacks are removed and each equipped item is
                        // equipped again. If that leaves the attack list empty, the backup is
                        // restored.
                        if (this.itemsContainer.slots.Where(s =>
                        {
                            return s.type == ItemSlotType.RIGHT_HAND || s.type == ItemSlotType.OFF_HAND || s.type == ItemSlotType.HANDS;
                        }).Count() > 0)
                        {
                            this.attacksBackup = new List<Attack>(this.attacks);
                            this.attacks.RemoveAll(a => a.attackType == AttackType.MeleeNormal || a.attackType == AttackType.RangedNormal || a.attackType == AttackType.MeleeThrown || a.attackType == AttackType.RangedMagical);
                            foreach (var sl in this.itemsContainer.slots)
                            {
                                if (sl.item != null)
                                {

                                    sl.item.Equip(this, true);
                                }
                            }
                            if (this.attacks.Count == 0)
                            {
                                this.attacks = new List<Attack>(this.attacksBackup);
                            }
                        }
                    }
                }
                break;
            case UnitType.MONSTER:
                break;
            default:
                break;
        }

        // SetLevel leaves hitPoints at one figure's total and stores the raw per-figure maximum.
        this.SetLevel(level);
        this.RenewResistances();
        hitPoints += this.MaxHitPointsPerFigure;
        // maxSquadCount comes from the serialized squadCount, so MaxHitPoints is valid from here
        // on.
        maxSquadCount = squadCount;
        // The squad starts at full health: for example, 3 figures at 12 each start at 36.
        hitPoints = MaxHitPointsPerFigure * squadCount;
        // Melee attack points are half the movement speed, rounded up, so speed 5 gives 3.
        meleeAttackPoints = Mathf.CeilToInt(this.movementSpeed / 2f);
        currentAmmo = this.maxAmmo;
    }

    public void SetLevel(int level, bool ignoreContainer = false)
    {
        // For a hero gaining levels in normal play, one level-up entry per level step is queued on
        // the panel. Each entry holds a clone taken before this.level changes. The loop starts
        // from the old level, so it must run before the assignment below.
        if (IsHero && !ignoreContainer && WorldGUI.lvlUpPanel != null && !WorldGlobal.isLoadGame && level > this.defaultLevel)
        {
            for (int x = this.level; x < level; x++)
            {
                WorldGUI.lvlUpPanel.lvlUps.Add(new LvlUpContainer(this.Clone() as D20Stats, x, this, x + 1));
            }
        }
        this.level = level;
        var charClass = this.characterClasses[0];
        // Ability bonuses are refreshed first so that the constitution bonus used on each level is
        // current.
        this.RefreshAbilityBonuses();
        int hitDie;
        // After level 1, heroes add the full hit die and other units add half of it, rounded up,
        // so a d8 gives 4 and a d5 gives 3.
        if (IsHero)
        {
            hitDie = charClass.hitDie;
        }
        else
        {
            hitDie = Mathf.CeilToInt((float)charClass.hitDie / 2f);
        }

        // Level 1 uses the full hit die for every unit, plus the Toughness tier times the
        // constant. Toughness affects only this first level.
        int val2 = charClass.hitDie;
        int val3;
        int dmg = 0;
        int tBonus = 0;

        if (this.HasAbility(SpecialAbility.Toughness, out tBonus))
        {
            val2 += tBonus *
            Constants.SpecialAbilitiesVariablesStatic.toughnessBonus;
        }
        val3 = 0;

        // For example, a hero with hit die 8 and constitution bonus 1 at level 3 gets 9 + 9 + 9 =
        // 27, and a non-hero gets 9 + 5 + 5 = 19.
        for (int x = 1; x <= level; x++)
        {
            if (x == 1)
            {
                this.hitPoints = val2 + this.abilityScores.constitution.bonus;
                dmg = val2 + this.abilityScores.constitution.bonus;
                this.maxHitPointsPerFigure = dmg;
                this.baseDamageBonus = val3;
                // At level 1, fast saves start at 2 and slow saves at 0.
                switch (charClass.fortitudeProgression)
                {
                    case SavingThrowProgressions.Fast:
                        this.savingThrows.fortitude = 2;
                        break;
                    case SavingThrowProgressions.Slow:
                        this.savingThrows.fortitude = 0;
                        break;
                    default:
                        break;
                }
                switch (charClass.reflexProgression)
                {
                    case SavingThrowProgressions.Fast:
                        this.savingThrows.reflex = 2;
                        break;
                    case SavingThrowProgressions.Slow:
                        this.savingThrows.reflex = 0;
                        break;
                    default:
                        break;
                }
                switch (charClass.willProgression)
                {
                    case SavingThrowProgressions.Fast:
                        this.savingThrows.will = 2;
                        break;
                    case SavingThrowProgressions.Slow:
                        this.savingThrows.will = 0;
                        break;
                    default:
                        break;
                }
                // Base attack at level 1 is 1 for Fast and 0 for Slow and Average.
                switch (charClass.baseAttackProgression)
                {
                    case BaseAttackProgressions.Fast:
                        this.baseAttackBonus = 1;
                        break;
                    case BaseAttackProgressions.Slow:
                        this.baseAttackBonus = 0;
                        break;
                    case BaseAttackProgressions.Average:
                        this.baseAttackBonus = 0;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.hitPoints += hitDie + this.abilityScores.constitution.bonus;
                dmg += hitDie + this.abilityScores.constitution.bonus;
                this.maxHitPointsPerFigure = dmg;
                // Fast saves gain 1 on each even level and slow saves on each multiple of 3. At
                // level 6 a fast save is 2 + 3 = 5 and a slow save is 0 + 2 = 2.
                switch (charClass.fortitudeProgression)
                {
                    case SavingThrowProgressions.Fast:
                        if (x % 2 == 0)
                        {
                            this.savingThrows.fortitude += 1;
                        }
                        break;
                    case SavingThrowProgressions.Slow:
                        if (x % 3 == 0)
                        {
                            this.savingThrows.fortitude += 1;
                        }
                        break;
                    default:
                        break;
                }
                switch (charClass.reflexProgression)
                {
                    case SavingThrowProgressions.Fast:
                        if (x % 2 == 0)
                        {
                            this.savingThrows.reflex += 1;
                        }
                        break;
                    case SavingThrowProgressions.Slow:
                        if (x % 3 == 0)
                        {
                            this.savingThrows.reflex += 1;
                        }
                        break;
                    default:
                        break;
                }
                switch (charClass.willProgression)
                {
                    case SavingThrowProgressions.Fast:
                        if (x % 2 == 0)
                        {
                            this.savingThrows.will += 1;
                        }
                        break;
                    case SavingThrowProgressions.Slow:
                        if (x % 3 == 0)
                        {
                            this.savingThrows.will += 1;
                        }
                        break;
                    default:
                        break;
                }
                // Fast gains 1 every level, so level L gives L. Slow gains on even levels, so
                // level 5 gives 2. Average gains every level except 5, 9, 13 and so on, where (x -
                // 1) % 4 == 0, so level 5 gives 3 and level 6 gives 4.
                switch (charClass.baseAttackProgression)
                {
                    case BaseAttackProgressions.Fast:
                        this.baseAttackBonus++;
                        break;
                    case BaseAttackProgressions.Slow:
                        if (x % 2 == 0)
                        {
                            this.baseAttackBonus++;
                        }
                        break;
                    case BaseAttackProgressions.Average:
                        if ((x - 1) % 4 != 0)
                        {
                            this.baseAttackBonus++;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        if (IsHero)
        {
            // Hero mana is defaultMana per level above defaultLevel, plus defaultMana once, plus
            // 10 per Focuser tier, plus bonusMana. For example, level 4 with defaultLevel 2,
            // defaultMana 10, Focuser 1 and bonusMana 0 gives 20 + 10 + 10 = 40.
            mana = ((level - defaultLevel) * defaultMana) + (defaultMana) + AbTier(SpecialAbility.Focuser) * 10 + bonusMana;
        }
        // Recomputes attack bonuses and armor class from the new base attack bonus.
        this.RefreshStats();
    }

    private void RefreshAbilityBonuses()
    {
        // The bonus is score/2 - 5 with integer division, so 14 gives 2, 9 gives -1 and 1 gives
        // -5.
        this.abilityScores.charisma.bonus = (this.abilityScores.charisma.score / 2) - 5;
        this.abilityScores.constitution.bonus = (this.abilityScores.constitution.score / 2) - 5;
        this.abilityScores.dexterity.bonus = (this.abilityScores.dexterity.score / 2) - 5;
        this.abilityScores.intellegence.bonus = (this.abilityScores.intellegence.score / 2) - 5;
        this.abilityScores.strength.bonus = (this.abilityScores.strength.score / 2) - 5;
        this.abilityScores.wisdom.bonus = (this.abilityScores.wisdom.score / 2) - 5;
    }

    public int CalculateUnitSpellDC(D20Stats stats)
    {
        // Works on the stats passed in, not on this instance. The DC is 10, plus the SpellPower
        // count (locks and Silence applied), plus the class's casting ability bonus. A wizard with
        // intelligence bonus 3 and SpellPower 2 gets 15, and classes not listed add no ability
        // bonus.
        int value = 10;
        value += stats.AbTier((int)SpecialAbility.SpellPower, false);
        switch ((CharacterClassEnum)stats.characterClasses[0].characterClass)
        {
            case CharacterClassEnum.Wizard:
                value += stats.abilityScores.intellegence.bonus;
                break;
            case CharacterClassEnum.Cleric:
            case CharacterClassEnum.Druid:
            case CharacterClassEnum.Paladin:
                value += stats.abilityScores.wisdom.bonus;
                break;
            case CharacterClassEnum.Bard:
            case CharacterClassEnum.Sorcerer:
                value += stats.abilityScores.charisma.bonus;
                break;
        }
        return value;
    }

    public void RenewResistances()
    {
        // Sets each resistance's currentAmount back to its amount. Each entry is copied out,
        // changed and written back, and the write-back keeps the change when the element type is a
        // struct.
        for (int i = 0; i < this.weaponResistances.Count; i++)
        {
            WeaponResistance resistance = this.weaponResistances[i];
            resistance.currentAmount = resistance.amount;
            this.weaponResistances[i] = resistance;
        }
        for (int i = 0; i < this.damageResistances.Count; i++)
        {
            DamageResistance resistance = this.damageResistances[i];
            resistance.currentAmount = resistance.amount;
            this.damageResistances[i] = resistance;
        }
    }

    public void RefreshStats()
    {
        // Runs at the end of SetLevel, so its results rely on baseAttackBonus already being
        // current.
        RefreshAbilityBonuses();
        RefreshSpecialAbilities();
        for (int i = 0; i < attacks.Count; i++)
        {
            var attack = attacks[i];
            switch (attack.attackType)
            {
                case AttackType.MeleeNormal:
                    // Weapon Finesse swaps strength for dexterity on normal melee attacks.
                    attack.attackBonus = this.baseAttackBonus + (HasAbility(SpecialAbility.WeaponFinesse) ? this.abilityScores.dexterity.bonus : this.abilityScores.strength.bonus) + hitBonus;
                    break;
                case AttackType.MeleeThrown:
                    attack.attackBonus = this.baseAttackBonus + this.abilityScores.dexterity.bonus + hitBonus;
                    break;
                case AttackType.MeleeGaze:
                    break;
                case AttackType.RangedNormal:
                    attack.attackBonus = this.baseAttackBonus + this.abilityScores.dexterity.bonus + hitBonus;
                    break;
                case AttackType.RangedMagical:
                    // Magical ranged attacks use the caster's class ability: wisdom for Cleric,
                    // charisma for Sorcerer, intelligence for Wizard, and nothing for other
                    // classes.
                    int add = 0;
                    switch ((CharacterClassEnum)this.characterClasses[0].characterClass)
                    {
                        case CharacterClassEnum.Cleric:
                            add = this.abilityScores.wisdom.bonus;
                            break;
                        case CharacterClassEnum.Sorcerer:
                            add = this.abilityScores.charisma.bonus;
                            break;
                        case CharacterClassEnum.Wizard:
                            add = this.abilityScores.intellegence.bonus;
                            break;
                    }
                    attack.attackBonus = this.baseAttackBonus + add + this.hitBonus;
                    break;
                case AttackType.RangedBreath:
                    break;
                default:
                    break;
            }
            attack.attackBonus += attack.additionalAttackBonus;
            // The attack was read into a local copy, so it is written back to keep the change when
            // Attack is a struct.
            attacks[i] = attack;
        }

        switch (type)
        {
            case UnitType.HERO:
            case UnitType.CHAMPION:
            case UnitType.UNIT:
            case UnitType.MONSTER:
                // Armor class caps the dexterity bonus at MaxDexterityBonus. For example, armor
                // bonus 4, dexterity bonus 3 and a cap of 2 give armor 16, touch 12 and
                // flat-footed 14.
                armorClassInfo.armorClass = 10 + this.armorClassInfo.armorBonus + (this.abilityScores.dexterity.bonus > this.armorClassInfo.MaxDexterityBonus ? this.armorClassInfo.MaxDexterityBonus : this.abilityScores.dexterity.bonus);
                armorClassInfo.touchArmorClass = 10 + (this.abilityScores.dexterity.bonus > this.armorClassInfo.MaxDexterityBonus ? this.armorClassInfo.MaxDexterityBonus : this.abilityScores.dexterity.bonus);
                armorClassInfo.flatFootedArmorClass = 10 + this.armorClassInfo.armorBonus;
                break;
        }

        // Dodge raises only the normal armor class, not the touch or flat-footed values.
        if (HasAbility(SpecialAbility.Dodge))
        {
            armorClassInfo.armorClass += Constants.SpecialAbilitiesVariablesStatic.dodgeBonus;
        }
    }

    public void RefreshSpecialAbilities()
    {
        // Zeroes a fixed set of counters, then re-adds those derived from the immunity, resistance
        // and vulnerability lists, spell resistance and attacks, so repeated calls do not stack
        // the derived counts. The first group zeroed, such as the mind, temporal, mass and curse
        // entries, is not re-added in this method.
        specialAbilitiesArray[(int)SpecialAbility.MindCrush] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MindRend] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MindSap] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MindBlast] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MindBend] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MindReading] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MindShatter] = 0;
        specialAbilitiesArray[(int)SpecialAbility.TelepathicCoercion] = 0;
        specialAbilitiesArray[(int)SpecialAbility.TemporalPatch] = 0;
        specialAbilitiesArray[(int)SpecialAbility.TemporalRewind] = 0;
        specialAbilitiesArray[(int)SpecialAbility.TemporalFreeze] = 0;
        specialAbilitiesArray[(int)SpecialAbility.TemporalRevert] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Disintigration] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ViolentlyCombustion] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MassSilence] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MassFreeze] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MassPoison] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Gravitation] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Greavity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Meteor] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Earthquake] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Thaw] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ExtinguishFire] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ShadowMantle] = 0;
        specialAbilitiesArray[(int)SpecialAbility.CalmRage] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ShadowBloodlust] = 0;
        specialAbilitiesArray[(int)SpecialAbility.CurseOfMinor] = 0;
        specialAbilitiesArray[(int)SpecialAbility.CurseOfGreater] = 0;
        specialAbilitiesArray[(int)SpecialAbility.CurseOfDecay] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Blessing] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Restoration] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Miracle] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Permission] = 0;
        specialAbilitiesArray[(int)SpecialAbility.BladeVortex] = 0;
        specialAbilitiesArray[(int)SpecialAbility.EyeStorm] = 0;
        specialAbilitiesArray[(int)SpecialAbility.CurseOfIlls] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Deafen] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Blind] = 0;
        specialAbilitiesArray[(int)SpecialAbility.AcidImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.BludgeoningImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ColdImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ElectricalImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.FireImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.NegativeEnergyImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.PiercingImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.PositiveEnergyImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.SlashingImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ElementalImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MundaneImmunity] = 0;
        specialAbilitiesArray[(int)SpecialAbility.AcidResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.BludgeoningResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ColdResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ElectricalResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.FireResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.NegativeEnergyResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.PiercingResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.PositiveEnergyResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.SlashingResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ElementalResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MundaneResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.AcidVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.BludgeoningVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ColdVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ElectricalVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.FireVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.NegativeEnergyVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.PiercingVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.PositiveEnergyVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.SlashingVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ElementalVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.MundaneVulnerability] = 0;
        specialAbilitiesArray[(int)SpecialAbility.SpellResistance] = 0;
        specialAbilitiesArray[(int)SpecialAbility.Venomous] = 0;
        specialAbilitiesArray[(int)SpecialAbility.DeathGaze] = 0;
        specialAbilitiesArray[(int)SpecialAbility.ThrownWeapons] = 0;

        // Each derived ability is added once, as a count of 1, whatever the size of the underlying
        // resistance or vulnerability.
        if (HasDamageImmunity(DamageType.Acid))
        {
            AddAbility(SpecialAbility.AcidImmunity);
        }
        if (HasDamageImmunity(DamageType.Bludgeoning))
        {
            AddAbility(SpecialAbility.BludgeoningImmunity);
        }
        if (HasDamageImmunity(DamageType.Cold))
        {
            AddAbility(SpecialAbility.ColdImmunity);
        }
        if (HasDamageImmunity(DamageType.Electricity))
        {
            AddAbility(SpecialAbility.ElectricalImmunity);
        }
        if (HasDamageImmunity(DamageType.Fire))
        {
            AddAbility(SpecialAbility.FireImmunity);
        }
        if (HasDamageImmunity(DamageType.NegativeEnergy))
        {
            AddAbility(SpecialAbility.NegativeEnergyImmunity);
        }
        if (HasDamageImmunity(DamageType.Piercing))
        {
            AddAbility(SpecialAbility.PiercingImmunity);
        }
        if (HasDamageImmunity(DamageType.PositiveEnergy))
        {
            AddAbility(SpecialAbility.PositiveEnergyImmunity);
        }
        if (HasDamageImmunity(DamageType.Slashing))
        {
            AddAbility(SpecialAbility.SlashingImmunity);
        }
        if (HasWeaponImmunity(WeaponType.Elemental))
        {
            AddAbility(SpecialAbility.ElementalImmunity);
        }
        if (HasWeaponImmunity(WeaponType.Mundane))
        {
            AddAbility(SpecialAbility.MundaneImmunity);
        }
        if (HasDamageResistance(DamageType.Acid))
        {
            AddAbility(SpecialAbility.AcidResistance);
        }
        if (HasDamageResistance(DamageType.Bludgeoning))
        {
            AddAbility(SpecialAbility.BludgeoningResistance);
        }
        if (HasDamageResistance(DamageType.Cold))
        {
            AddAbility(SpecialAbility.ColdResistance);
        }
        if (HasDamageResistance(DamageType.Electricity))
        {
            AddAbility(SpecialAbility.ElectricalResistance);
        }
        if (HasDamageResistance(DamageType.Fire))
        {
            AddAbility(SpecialAbility.FireResistance);
        }
        if (HasDamageResistance(DamageType.NegativeEnergy))
        {
            AddAbility(SpecialAbility.NegativeEnergyResistance);
        }
        if (HasDamageResistance(DamageType.Piercing))
        {
            AddAbility(SpecialAbility.PiercingResistance);
        }
        if (HasDamageResistance(DamageType.PositiveEnergy))
        {
            AddAbility(SpecialAbility.PositiveEnergyResistance);
        }
        if (HasDamageResistance(DamageType.Slashing))
        {
            AddAbility(SpecialAbility.SlashingResistance);
        }
        if (HasWeaponResistance(WeaponType.Elemental))
        {
            AddAbility(SpecialAbility.ElementalResistance);
        }
        if (HasWeaponResistance(WeaponType.Mundane))
        {
            AddAbility(SpecialAbility.MundaneResistance);
        }
        if (HasDamageVulnerability(DamageType.Acid))
        {
            AddAbility(SpecialAbility.AcidVulnerability);
        }
        if (HasDamageVulnerability(DamageType.Bludgeoning))
        {
            AddAbility(SpecialAbility.BludgeoningVulnerability);
        }
        if (HasDamageVulnerability(DamageType.Cold))
        {
            AddAbility(SpecialAbility.ColdVulnerability);
        }
        if (HasDamageVulnerability(DamageType.Electricity))
        {
            AddAbility(SpecialAbility.ElectricalVulnerability);
        }
        if (HasDamageVulnerability(DamageType.Fire))
        {
            AddAbility(SpecialAbility.FireVulnerability);
        }
        if (HasDamageVulnerability(DamageType.NegativeEnergy))
        {
            AddAbility(SpecialAbility.NegativeEnergyVulnerability);
        }
        if (HasDamageVulnerability(DamageType.Piercing))
        {
            AddAbility(SpecialAbility.PiercingVulnerability);
        }
        if (HasDamageVulnerability(DamageType.PositiveEnergy))
        {
            AddAbility(SpecialAbility.PositiveEnergyVulnerability);
        }
        if (HasDamageVulnerability(DamageType.Slashing))
        {
            AddAbility(SpecialAbility.SlashingVulnerability);
        }
        if (HasWeaponVulnerability(WeaponType.Elemental))
        {
            AddAbility(SpecialAbility.ElementalVulnerability);
        }
        if (HasWeaponVulnerability(WeaponType.Mundane))
        {
            AddAbility(SpecialAbility.MundaneVulnerability);
        }
        if (this.spellResistance > 0)
        {
            AddAbility(SpecialAbility.SpellResistance);
        }
        if (HasPoisonAttacks)
        {
            AddAbility(SpecialAbility.Venomous);
        }
        if (this.attacks.Any(a => a.attackType == AttackType.MeleeGaze && a.gazeType == GazeAttackType.Death))
        {
            AddAbility(SpecialAbility.DeathGaze);
        }
        if (this.attacks.Any(a => a.attackType == AttackType.MeleeThrown))
        {
            AddAbility(SpecialAbility.ThrownWeapons);
        }
    }

    public int GetMinimumDamage(Attack at)
    {
        // Adds up each die's minimum roll from D20CombatEngine.RollDamage (the true flag), the
        // enchanted weapon results for normal melee and ranged attacks, and the attack's damage
        // bonus.
        int value = 0;

        foreach (var dice in at.diceList)
        {
            SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, dice, 0, true);
            value += res.damageRoll;
        }

        if (at.attackType == AttackType.RangedNormal || at.attackType == AttackType.MeleeNormal)
        {
            // The enchanted bonuses come from GetBonusFromEnchantedWeapons filling a scratch
            // result rather than from the minimum-roll path.
            var resAdd = new SingleAttackResult();
            D20CombatEngine.GetBonusFromEnchantedWeapons(resAdd, this);
            foreach (var ench in resAdd.damages)
            {
                value += ench.damageRoll;
            }
        }

        value += D20CombatEngine.GetDamageBonus(this, at);
        return value;
    }

    public int GetMinimumDamage(Attack at, DamageType type, bool first = false)
    {
        // The minimum for one damage type. It adds the matching dice plus extraDamageBonus per
        // die, the matching enchanted dice for normal attacks, and one point per tier of the
        // matching elemental ability on magical ranged attacks. The attack's damage bonus is added
        // only when first is true, and the result is at least 0.
        int value = 0;

        foreach (var dice in at.diceList.Where(a => a.damageType == type))
        {
            SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, dice, 0, true);
            value += res.damageRoll + this.extraDamageBonus;
        }

        if ((at.attackType == AttackType.RangedNormal || at.attackType == AttackType.MeleeNormal))
        {

            foreach (var ench in this.enchantedWeaponBonuses.Where(a => a.damageType == type))
            {
                SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, ench, 0, true);
                value += res.damageRoll;
            }
        }

        if (at.attackType == AttackType.RangedMagical)
        {
            switch (type)
            {
                case DamageType.Fire:
                    value += AbTier(SpecialAbility.Pyromancer);
                    break;
                case DamageType.Electricity:
                    value += AbTier(SpecialAbility.Auramancer);
                    break;
                case DamageType.Acid:
                    value += AbTier(SpecialAbility.Geomancer);
                    break;
                case DamageType.Cold:
                    value += AbTier(SpecialAbility.Cryomancer);
                    break;
            }
        }

        if (first)
        {
            value += D20CombatEngine.GetDamageBonus(this, at);
        }

        return Mathf.Max(0, value);
    }

    public int GetMinimumDamage(AttackType phase)
    {
        // The minimum over all attacks of one type, each with its enchanted dice and damage bonus.
        // Only the final total is clamped at 0.
        int value = 0;
        int bonus = 0;

        foreach (var att in this.attacks.Where(a => a.attackType == phase))
        {
            bool first = true;
            foreach (var dice in att.diceList)
            {
                if (first)
                {
                    first = false;
                    bonus = D20CombatEngine.GetDamageBonus(this, att);
                }
                else
                {
                    bonus = 0;
                }
                SingleDamageResult res = D20CombatEngine.RollDamage(this, att, null, dice, 0, true);
                value += res.damageRoll;
            }

            if (att.attackType == AttackType.MeleeNormal || att.attackType == AttackType.RangedNormal)
            {
                foreach (var ench in this.enchantedWeaponBonuses)
                {
                    SingleDamageResult res = D20CombatEngine.RollDamage(this, att, null, ench, 0, true);
                    value += res.damageRoll;
                }
            }
            value += D20CombatEngine.GetDamageBonus(this, att);
        }
        return Mathf.Max(0, value);
    }

    public int GetMaximumDamage(Attack at)
    {
        // Mirrors GetMinimumDamage but uses the maximum-roll flag of RollDamage, and the result is
        // clamped at 0.
        int value = 0;
        foreach (var dice in at.diceList)
        {
            SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, dice, 0, false, true);
            value += res.damageRoll;
        }

        if (at.attackType == AttackType.RangedNormal || at.attackType == AttackType.MeleeNormal)
        {
            foreach (var ench in this.enchantedWeaponBonuses)
            {
                SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, ench, 0, false, true);
                value += res.damageRoll;
            }
        }

        value += D20CombatEngine.GetDamageBonus(this, at);
        return Mathf.Max(0, value);
    }

    public int GetMaximumDamage(Attack at, DamageType type, bool first = false)
    {
        int value = 0;

        foreach (var dice in at.diceList.Where(a => a.damageType == type))
        {
            SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, dice, 0, false, true);
            value += res.damageRoll + this.extraDamageBonus;
        }
            if (at.attackType == AttackType.RangedNormal || at.attackType == AttackType.MeleeNormal)
            {
                foreach (var ench in this.enchantedWeaponBonuses.Where(a => a.damageType == type))
                {
                    SingleDamageResult res = D20CombatEngine.RollDamage(this, at, null, ench, 0, false, true);
                    value += res.damageRoll;
                }
            }

        // Here each elemental ability tier adds 6, against 1 per tier in the minimum, so one tier
        // widens the range from 1 to 6.
        if (at.attackType == AttackType.RangedMagical)
        {
            switch (type)
            {
                case DamageType.Fire:
                    value += 6 * AbTier(SpecialAbility.Pyromancer);
                    break;
                case DamageType.Electricity:
                    value += 6 * AbTier(SpecialAbility.Auramancer);
                    break;
                case DamageType.Acid:
                    value += 6 * AbTier(SpecialAbility.Geomancer);
                    break;
                case DamageType.Cold:
                    value += 6 * AbTier(SpecialAbility.Cryomancer);
                    break;
            }
        }

        if (first)
        {
            value += D20CombatEngine.GetDamageBonus(this, at);
        }
        return Mathf.Max(0, value);
    }

    public int GetMaximumDamage(AttackType phase)
    {
        // Mirrors the per-phase minimum using maximum rolls.
        int value = 0;
        int bonus = 0;
        foreach (var att in this.attacks.Where(a => a.attackType == phase))
        {
            bool first = true;
            foreach (var dice in att.diceList)
            {
                if (first)
                {
                    first = false;
                    bonus = D20CombatEngine.GetDamageBonus(this, att);
                }
                else
                {
                    bonus = 0;
                }
                SingleDamageResult res = D20CombatEngine.RollDamage(this, att, null, dice, 0, false, true);
                value += res.damageRoll;
            }

            if (att.attackType == AttackType.MeleeNormal || att.attackType == AttackType.RangedNormal)
            {
                foreach (var ench in this.enchantedWeaponBonuses)
                {
                    SingleDamageResult res = D20CombatEngine.RollDamage(this, att, null, ench, 0, false, true);
                    value += res.damageRoll;
                }
            }
            value += D20CombatEngine.GetDamageBonus(this, att);
        }
        return Mathf.Max(0, value);
    }

    public int GetMinimumPoisonDamage(Attack at)
    {
        // The poison range comes from gazePoisonDie: count + bonus is the minimum and
        // count*dieType + bonus the maximum, so 2d4+1 gives 3 to 9.
        int value = 0;
        value = at.gazePoisonDie.count + at.gazePoisonDie.damageBonus;
        return value;
    }

    public int GetMaximumPoisonDamage(Attack at)
    {
        int value = 0;
        value = at.gazePoisonDie.count * at.gazePoisonDie.dieType + at.gazePoisonDie.damageBonus;
        return value;
    }

    public bool HasDamageImmunity(DamageType type)
    {
        return damageImunities.Contains(type);
    }

    public bool HasWeaponImmunity(WeaponType type)
    {
        return this.weaponImunities.Contains(type);
    }

    public bool IsIgnoredDamageResistance(DamageType type, AttackType attackType)
    {
        // True only when an entry matches both the damage type and the attack type.
        return ignoredDamageResistances.FindIndex(d => (d.attackType == attackType && d.type == type)) >= 0;
    }

    public bool HasDamageResistance(DamageType type)
    {
        return damageResistances.FindIndex(d => d.type == type) >= 0;
    }

    public bool GetDamageResistance(DamageType type, out int amount, out int index)
    {
        // Reports the first matching entry's amount and list index, or 0 and -1 when there is
        // none.
        index = damageResistances.FindIndex(d => (d.type == type));
        if (index >= 0)
        {
            amount = damageResistances[index].amount;
            return true;
        }
        amount = 0;
        return false;
    }

    public void SetDamageResistance(DamageType type, int amount, bool replace)
    {
        var val = new DamageResistance();
        val.type = type;
        val.amount = amount;
        SetDamageResistance(val, replace);
    }

    public void SetDamageResistance(DamageResistance dmg, bool replace)
    {
        // With replace, the new amount overwrites the old one; otherwise it is added. An existing
        // 5 plus 3 gives 8, or 3 when replacing. The merged entry is rebuilt with only type and
        // amount set and is appended at the end of the list, while a type not yet present is added
        // as given.
        int index;
        int oldAmount;
        if (GetDamageResistance(dmg.type, out oldAmount, out index))
        {

            int amount = dmg.amount + (replace ? 0 : oldAmount);
            damageResistances.RemoveAt(index);
            var val = new DamageResistance();
            val.type = dmg.type;
            val.amount = amount;
            damageResistances.Add(val);
        }
        else
        {
            damageResistances.Add(dmg);
        }
    }

    public void RemoveDamageResistance(DamageType type)
    {
        int index;
        int amount;
        if (GetDamageResistance(type, out amount, out index))
        {
            // Only the first matching entry is removed.
            damageResistances.RemoveAt(index);
        }
    }

    public bool IsIgnoredWeaponResistance(WeaponType type, AttackType attackType)
    {
        return ignoredWeaponResistances.FindIndex(d => (d.attackType == attackType && d.type == type)) >= 0;
    }

    public bool HasWeaponResistance(WeaponType type)
    {
        return weaponResistances.FindIndex(e => e.type == type) >= 0;
    }

    public bool GetWeaponResistance(WeaponType type, out int amount, out int index)
    {
        index = weaponResistances.FindIndex(e => (e.type == type));
        if (index >= 0)
        {
            amount = weaponResistances[index].amount;
            return true;
        }
        amount = 0;
        return false;

    }

    public void SetWeaponResistance(WeaponType type, int amount, bool replace)
    {
        var val = new WeaponResistance();
        val.type = type;
        val.amount = amount;
        SetWeaponResistance(val, replace);
    }

    public void SetWeaponResistance(WeaponResistance wv, bool replace)
    {
        int index;
        int amount;
        // Uses the same merge rule as SetDamageResistance: add unless replace, rebuild with only
        // type and amount, and append at the end.
        if (GetWeaponResistance(wv.type, out amount, out index))
        {
            int newAmount = wv.amount + (replace ? 0 : weaponResistances[index].amount);
            weaponResistances.RemoveAt(index);
            var val = new WeaponResistance();
            val.type = wv.type;
            val.amount = newAmount;
            weaponResistances.Add(val);
        }
        else
        {
            weaponResistances.Add(wv);
        }

    }

    public void RemoveWeaponResistance(WeaponType type)
    {
        int index;
        int amount;
        if (GetWeaponResistance(type, out amount, out index))
        {
            weaponResistances.RemoveAt(index);
        }
    }

    public bool HasDamageVulnerability(DamageType type)
    {
        return damageVulnerabilities.FindIndex(d => d.type == type) >= 0;
    }


    public bool GetDamageVulnerability(DamageType type, out float amount)
    {
        int index;
        return GetDamageVulnerability(type, out amount, out index);
    }

    public bool GetDamageVulnerability(DamageType type, out int index)
    {
        float amount;
        return GetDamageVulnerability(type, out amount, out index);
    }

    public bool GetDamageVulnerability(DamageType type, out float amount, out int index)
    {
        // Reports the first matching entry's float amount and its index, or 0 and -1 when there is
        // none.
        index = damageVulnerabilities.FindIndex(d => (d.type == type));
        if (index >= 0)
        {
            amount = damageVulnerabilities[index].amount;
            return true;
        }
        amount = 0;
        return false;
    }

    public void SetDamageVulnerability(DamageType type, float amount, bool replace)
    {
        var val = new DamageVulnerability();
        val.type = type;
        val.amount = amount;
        SetDamageVulnerability(val, replace);
    }

    public void SetDamageVulnerability(DamageVulnerability dmg, bool replace)
    {
        int index;
        // Float amounts merge the same way as resistances: 0.5 plus 0.25 gives 0.75 unless replace
        // is set.
        if (GetDamageVulnerability(dmg.type, out index))
        {
            float amount = dmg.amount + (replace ? 0 : damageVulnerabilities[index].amount);
            damageVulnerabilities.RemoveAt(index);
            var val = new DamageVulnerability();
            val.type = dmg.type;
            val.amount = amount;
            damageVulnerabilities.Add(val);
        }
        else
        {
            damageVulnerabilities.Add(dmg);
        }
    }

    public void RemoveDamageVulnerability(DamageType type)
    {
        int index;
        if (GetDamageVulnerability(type, out index))
        {
            damageVulnerabilities.RemoveAt(index);
        }
    }

    public bool HasWeaponVulnerability(WeaponType type)
    {
        return weaponVulnerabilities.FindIndex(d => d.type == type) >= 0;
    }

    public bool GetWeaponVulnerability(WeaponType type, out float amount)
    {
        int index;
        return GetWeaponVulnerability(type, out amount, out index);
    }

    public bool GetWeaponVulnerability(WeaponType type, out int index)
    {
        float amount;
        return GetWeaponVulnerability(type, out amount, out index);
    }

    public bool GetWeaponVulnerability(WeaponType type, out float amount, out int index)
    {
        index = weaponVulnerabilities.FindIndex(d => (d.type == type));
        if (index >= 0)
        {
            amount = weaponVulnerabilities[index].amount;
            return true;
        }
        amount = 0;
        return false;
    }

    public void SetWeaponVulnerability(WeaponType type, float amount, bool replace)
    {
        var val = new WeaponVulnerability();
        val.type = type;
        val.amount = amount;
        SetWeaponVulnerability(val, replace);
    }

    public void SetWeaponVulnerability(WeaponVulnerability wv, bool replace)
    {
        int index;
        // Uses the same merge rule as SetDamageVulnerability, applied to weapon types.
        if (GetWeaponVulnerability(wv.type, out index))
        {
            float amount = wv.amount + (replace ? 0 : weaponVulnerabilities[index].amount);
            weaponVulnerabilities.RemoveAt(index);
            var val = new WeaponVulnerability();
            val.type = wv.type;
            val.amount = amount;
            weaponVulnerabilities.Add(val);
        }
        else
        {
            weaponVulnerabilities.Add(wv);
        }
    }

    public void RemoveWeaponVulnerability(WeaponType type)
    {
        int index;
        if (GetWeaponVulnerability(type, out index))
        {
            weaponVulnerabilities.RemoveAt(index);
        }
    }

    public int GetRangePenalty(Attack rangedAttack, int range)
    {
        // BToKUsed removes the range penalty entirely.
        if (this.localFlags[(int)StatsLocalFlags.BToKUsed]>0)
        {
            return 0;
        }
        int inc = rangedAttack.rangeIncrement;
        // Far Shot stretches the range increment by half, rounded. Within one increment there is
        // no penalty, and beyond it the penalty is 2 per whole increment. For example, increment
        // 10 at range 25 gives (25/10)*2 = 4, and with Far Shot (increment 15) it gives (25/15)*2
        // = 2.
        if (HasAbility(SpecialAbility.FarShot))
        {
            inc = Mathf.RoundToInt(inc * 1.5f);
        }
        if (range <= inc)
        {
            return 0;
        }
        // Guards the division below when the attack has no range increment.
        if (inc == 0)
        {
            return 0;
        }
        return (range / inc) * 2;
    }

    public void LoadActiveAbilities(List<SpecialAbility> stats)
    {
    }

    public void LoadActiveAbilities()
    {
        // Replaces both active lists. Each tactical ability is cloned for this unit, while
        // strategic abilities are added straight from SpellManager without cloning, and a null id
        // list leaves its active list empty.
        activeStrategicAbilities = new List<StrategicAbility>();
        activeTacticalAbilities = new List<TacticalAbility>();
        if (this.tacticalAbilities != null)
        {
            foreach (var ab in this.tacticalAbilities)
            {
                activeTacticalAbilities.Add(SpellManager.tacticalAbilities[ab].Clone());
            }
        }

        if (this.strategicAbilities != null)
        {
            foreach (var ab in this.strategicAbilities)
            {
                activeStrategicAbilities.Add(SpellManager.strategicAbilities[ab]);
            }
        }
    }

    public static bool IsAbilityPerk(SpecialAbility a)
    {
        // Perks are the passive abilities that still count under Silence in HasAbility and AbTier,
        // and that SupportValue leaves out.
        if (a == SpecialAbility.AcidImmunity ||
            a == SpecialAbility.AcidResistance ||
        a == SpecialAbility.AcidVulnerability ||
        a == SpecialAbility.ClearMind ||
        a == SpecialAbility.BludgeoningResistance ||
        a == SpecialAbility.BludgeoningImmunity ||
        a == SpecialAbility.BludgeoningVulnerability ||
        a == SpecialAbility.ColdImmunity ||
        a == SpecialAbility.ColdResistance ||
        a == SpecialAbility.ColdVulnerability ||
        a == SpecialAbility.DeathWard ||
        a == SpecialAbility.Dodge ||
        a == SpecialAbility.DivineGrace ||
        a == SpecialAbility.DivineHealth ||
        a == SpecialAbility.ElectricalImmunity ||
        a == SpecialAbility.ElectricalResistance ||
        a == SpecialAbility.ElectricalVulnerability ||
        a == SpecialAbility.ElementalResistance ||
        a == SpecialAbility.ElementalImmunity ||
        a == SpecialAbility.ElementalVulnerability ||
        a == SpecialAbility.Elemental ||
        a == SpecialAbility.Ethereal ||
        a == SpecialAbility.Evasion ||
        a == SpecialAbility.FarShot ||
        a == SpecialAbility.FastMovement ||
        a == SpecialAbility.FireImmunity ||
        a == SpecialAbility.FireResistance ||
        a == SpecialAbility.FireVulnerability ||
        a == SpecialAbility.Illusionary ||
        a == SpecialAbility.IllusionImmunity ||
        a == SpecialAbility.ImprovedEvasion ||
        a == SpecialAbility.IronWill ||
        a == SpecialAbility.MissileImmunity ||
        a == SpecialAbility.MundaneResistance ||
        a == SpecialAbility.MundaneImmunity ||
        a == SpecialAbility.MundaneVulnerability ||
        a == SpecialAbility.NegativeEnergyResistance ||
        a == SpecialAbility.NegativeEnergyImmunity ||
        a == SpecialAbility.NegativeEnergyVulnerability ||
        a == SpecialAbility.PiercingResistance ||
        a == SpecialAbility.PiercingImmunity ||
        a == SpecialAbility.PiercingVulnerability ||
        a == SpecialAbility.PositiveEnergyResistance ||
        a == SpecialAbility.PositiveEnergyImmunity ||
        a == SpecialAbility.PositiveEnergyVulnerability ||
        a == SpecialAbility.PoisonImmunity ||
        a == SpecialAbility.SlashingResistance ||
        a == SpecialAbility.SlashingImmunity ||
        a == SpecialAbility.SlashingVulnerability ||
        a == SpecialAbility.SpellResistance ||
        a == SpecialAbility.StoningImmunity ||
        a == SpecialAbility.Toughness ||
        a == SpecialAbility.UncannyDodge ||
        a == SpecialAbility.Undead ||
        a == SpecialAbility.AuraofResolvePerk)
        {
            return true;
        }
        return false;
    }

    public void WorldSpellDamage(AttackResults dmg)
    {
        // Subtracts the total damage, then RefreshFigureCount clamps the hit points and drops
        // figures.
        hitPoints -= dmg.totalDamage;
        RefreshFigureCount();
    }

    public void RefreshFigureCount()
    {
        // Hit points are clamped to the range 0 to MaxHitPoints before figures are counted.
        hitPoints = Mathf.Clamp(hitPoints, 0, MaxHitPoints);
        int curHits = hitPoints;
        int averageHit = 0;
        if (maxSquadCount != 0)
        {
            averageHit = MaxHitPoints / maxSquadCount;
        }

        // For example, 5 of 5 figures at 10 each with 23 hit points: i = 5 and i = 4 each remove a
        // figure (23 ≤ 40, 23 ≤ 30), then i = 3 keeps one (23 > 20), leaving 3.
        for (int i = squadCount; i > 0; i--)
        {
            if (curHits <= (i - 1) * averageHit)
            {
                squadCount--;
            }
        }
        // A squad at 0 figures is not refilled here. Otherwise each slot above the current count
        // comes back when hit points exceed that many full figures, so 2 figures with 23 hit
        // points gain one (23 > 20) and end at 3.
        if (squadCount > 0)
        {
            int extraFigures = 0;
            for (int i = squadCount; i < maxSquadCount; i++)
            {
                if (curHits > i * MaxHitPointsPerFigure)
                {
                    extraFigures++;
                }
            }

            squadCount += extraFigures;
        }
    }

    public void FullHeal()
    {
        // Restores only squadCount to its maximum; hitPoints is not changed here.
        squadCount = maxSquadCount;
    }

    public bool MindAffectable
    {
        get
        {
            // Constructs, undead, elementals, units flagged Mindless and holders of Clear Mind are
            // all excluded.
            if (HasAbility(SpecialAbility.Construct)
                || HasAbility(SpecialAbility.Undead)
                || HasAbility(SpecialAbility.Elemental)
                || this.localFlags[(int)StatsLocalFlags.Mindless] != 0
                || HasAbility(SpecialAbility.ClearMind))
            {
                return false;
            }
            return true;
        }
    }

    public void LoadAuras()
    {
        // Rebuilds the list from Auras, cloning the matching SpellManager template for each aura
        // type. Types with no template are skipped, and a type already in the list is not added
        // twice.
        auras.Clear();
        foreach (var ab in this.Auras)
        {
            var find = SpellManager.spellsAndAbilities.auras.ToList().Find(a => a.auraType == ab);
            if (find != null && !auras.Any(a => a.auraType == ab))
            {
                auras.Add(find.Clone());
            }
        }
    }

    public void ClearAuras()
    {
        // Deactivates each aura but keeps the list, so ReactivateAuras can later activate the same
        // instances on a battle unit.
        foreach (var aura in auras)
        {
            aura.Deactivate();
        }
    }


    public void ReactivateAuras(BattleUnit u)
    {
        foreach (var aura in auras)
        {
            aura.Activate(u);
        }
    }

    public void ReceiveExperience(int exp, WorldFaction owner)
    {
        // Adds experience and raises the level while the pool covers level*1000, stopping at a
        // level cap. Heroes cap at 10 levels above defaultLevel and other units at 5, raised by
        // the Warlord discipline bonus when the owner is a sorcerer lord with that discipline.
        // Reaching a cap unlocks an achievement for a player-controlled owner. levelUp is reset
        // first, so an early return leaves it false.
        levelUp = false;
        if (exp == 0)
        {
            return;
        }
        int lvl = level;
        if (level == 20)
        {
            return;
        }
        // At or past the cap, no experience is stored at all.
        if (IsHero)
        {
            if (owner != null && (owner.IsSorcerer && (owner as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord)))
            {
                if (lvl - defaultLevel >= 10 + Constants.DisciplineConsts.disciplineWarlordBonus)
                {
                    if (owner.isControledByPlayer)
                    {
                        StatsAndAchievements.UnlockAchievement("MAX_HERO");
                    }
                    return;
                }
            }
            else
            {
                if (lvl - defaultLevel >= 10)
                {
                    if (owner != null && owner.isControledByPlayer)
                    {
                        StatsAndAchievements.UnlockAchievement("MAX_HERO");
                    }
                    return;
                }
            }
        }
        else
        {
            if (owner != null && (owner.IsSorcerer && (owner as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord)))
            {
                if (lvl - defaultLevel >= 5 + Constants.DisciplineConsts.disciplineWarlordBonus)
                {
                    if (owner.isControledByPlayer)
                    {
                        StatsAndAchievements.UnlockAchievement("MAX_UNIT");
                    }
                    return;
                }
            }
            else
            {
                if (lvl - defaultLevel >= 5)
                {
                    if (owner != null && owner.isControledByPlayer)
                    {
                        StatsAndAchievements.UnlockAchievement("MAX_UNIT");
                    }
                    return;
                }
            }
        }
        totalExperience += exp;
        experience += exp;

        // For example, level 2 with 500 stored and 2000 gained has 2500 ≥ 2000, which leaves 500
        // at level 3. Then 500 < 3000 ends the loop.
        while (experience >= lvl * 1000)
        {
            experience = experience - (lvl * 1000);
            lvl++;
            levelUp = true;
            // The cap is checked after each level gained. Breaking out keeps the leftover
            // experience in the pool.
            if (IsHero)
            {
                if (owner != null && (owner.IsSorcerer && (owner as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord)))
                {
                    if (lvl - defaultLevel >= 10 + Constants.DisciplineConsts.disciplineWarlordBonus)
                    {
                        if (owner.isControledByPlayer)
                        {
                            StatsAndAchievements.UnlockAchievement("MAX_HERO");
                        }
                        break;
                    }
                }
                else
                {
                    if (lvl - defaultLevel >= 10)
                    {
                        if (owner != null && owner.isControledByPlayer)
                        {
                            StatsAndAchievements.UnlockAchievement("MAX_HERO");
                        }
                        break;
                    }
                }
            }
            else
            {
                if (owner != null && (owner.IsSorcerer && (owner as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord)))
                {
                    if (lvl - defaultLevel >= 5 + Constants.DisciplineConsts.disciplineWarlordBonus)
                    {
                        if (owner.isControledByPlayer)
                        {
                            StatsAndAchievements.UnlockAchievement("MAX_UNIT");
                        }
                        break;
                    }
                }
                else
                {
                    if (lvl - defaultLevel >= 5)
                    {
                        if (owner != null && owner.isControledByPlayer)
                        {
                            StatsAndAchievements.UnlockAchievement("MAX_UNIT");
                        }
                        break;
                    }
                }
            }
        }
        if (levelUp)
        {
            // SetLevel leaves one figure's total in hitPoints. That total becomes the new raw
            // per-figure maximum and is then scaled to the current squad.
            SetLevel(lvl);
            MaxHitPointsPerFigure = hitPoints;
            hitPoints = hitPoints * squadCount;
        }
    }

    public void LevelUp()
    {
        // Raises the level by one regardless of experience or caps, then starts the level-up
        // panel's Prepare coroutine, so WorldGUI.lvlUpPanel must exist.
        SetLevel(level + 1);
        MaxHitPointsPerFigure = hitPoints;
        hitPoints = hitPoints * squadCount;
        Singleton<WorldArmyManager>.Me.StartCoroutine(WorldGUI.lvlUpPanel.Prepare());
    }

    public int ATACount
    {
        get
        {
            // The number of active tactical abilities plus the number of tactical spell ids.
            return activeTacticalAbilities.Count + tacticalSpells.Count;
        }
    }

    /// <summary>
    /// Spell ids used as keys into SpellManager.tacticalSpellDictionary. Initialize appends
    /// lvlUpSpells to this list.
    /// </summary>
    public List<int> tacticalSpells = new List<int>();

    public void LoadTacticalSpells()
    {
        // Replaces the loaded list with fresh clones at full charges. An id missing from the
        // dictionary throws KeyNotFoundException.
        loadedTacticalSpells.Clear();

        for (int i = 0; i < this.tacticalSpells.Count; i++)
        {
            var spell = SpellManager.tacticalSpellDictionary[tacticalSpells[i]].Clone();
            spell.currentCharges = spell.charges;
            loadedTacticalSpells.Add(spell);
        }
    }

    public void AddAbility(SpecialAbility ab)
    {
        // Counts accumulate, so adding a tiered ability twice gives tier 2.
        this.specialAbilitiesArray[(int)ab]++;
    }

    public void RemoveAbility(SpecialAbility ab)
    {
        this.specialAbilitiesArray[(int)ab]--;
    }

    public bool HasAbility(SpecialAbility ab)
    {
        // A lock outranks everything. Under Silence only perks count, and otherwise any count
        // above zero means the ability is present.
        if (specialAbilitiesLocks[(int)ab])
        {
            return false;
        }
        if (this.localFlags[(int)StatsLocalFlags.Silence] > 0)
        {
            return IsAbilityPerk(ab) ? (this.specialAbilitiesArray[(int)ab] > 0) : false;
        }
        return this.specialAbilitiesArray[(int)ab] > 0;
    }

    public bool HasAbility(SpecialAbility ab, out int val)
    {
        // Follows the same rules as HasAbility and also returns the raw count, which is 0 when the
        // ability is locked or silenced.
        if (specialAbilitiesLocks[(int)ab])
        {
            val = 0;
            return false;
        }
        if (this.localFlags[(int)StatsLocalFlags.Silence] > 0)
        {
            if (IsAbilityPerk(ab))
            {
                val = this.specialAbilitiesArray[(int)ab];
                return (this.specialAbilitiesArray[(int)ab] > 0);
            }
            else
            {
                val = 0;
                return false;
            }
        }
        val = this.specialAbilitiesArray[(int)ab];
        return this.specialAbilitiesArray[(int)ab] > 0;
    }

    public void AddAbilityRange(List<SpecialAbility> abs)
    {
        for (int i = 0; i < abs.Count; i++)
        {
            AddAbility(abs[i]);
        }
    }

    public bool[] SpecialFlags
    {
        get
        {
            return this.specialFlags;
        }
        // Assigning the array also adds Undead when index 0 is true and SummonedCreature when
        // index 1 is true. Each assignment adds them again, and the getter returns the stored
        // array itself.
        set
        {
            this.specialFlags = value;
            byte length = (byte)this.specialFlags.Length;
            if (length >= 1)
            {
                if (this.specialFlags[0])
                {
                    AddAbility(SpecialAbility.Undead);
                }
            }
            if (length >= 2)
            {
                if (this.specialFlags[1])
                {
                    AddAbility(SpecialAbility.SummonedCreature);
                }
            }
        }
    }

    /// <summary>
    /// Tiered abilities return their raw count and other abilities return 1 or 0. A lock gives 0,
    /// and Silence gives 0 for anything that is not a perk.
    /// </summary>
    public int AbTier(SpecialAbility ab)
    {
        if (specialAbilitiesLocks[(int)ab])
        {
            return 0;
        }
        if (this.localFlags[(int)StatsLocalFlags.Silence] > 0)
        {
            if (IsAbilityPerk(ab))
            {
                if (D20Utils.IsAbilityTiered(ab))
                {
                    return this.specialAbilitiesArray[(int)ab];
                }
                else
                {
                    return this.specialAbilitiesArray[(int)ab] > 0 ? 1 : 0;
                }
            }
            else
            {
                return 0;
            }
        }
        if (D20Utils.IsAbilityTiered(ab))
        {
            return this.specialAbilitiesArray[(int)ab];
        }
        else
        {
            return this.specialAbilitiesArray[(int)ab] > 0 ? 1 : 0;
        }
    }

    /// <summary>
    /// With getAlways the locks and Silence are bypassed. In every case this integer variant
    /// returns the raw count, without reducing non-tiered abilities to 1.
    /// </summary>
    public int AbTier(int ab, bool getAlways = false)
    {
        if (getAlways)
        {
            return this.specialAbilitiesArray[ab];
        }
        if (specialAbilitiesLocks[(int)ab])
        {
            return 0;
        }
        if (this.localFlags[(int)StatsLocalFlags.Silence] > 0)
        {
            if (IsAbilityPerk((SpecialAbility)ab))
            {
                return this.specialAbilitiesArray[ab];
            }
            else
            {
                return 0;
            }
        }
        return this.specialAbilitiesArray[ab];
    }
}
