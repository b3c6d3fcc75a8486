/*
 * Keeps the whole economy and spell state of one sorcerer lord faction, player or AI, on top of
 * WorldFaction: resources, the split of power, research, spellcraft, spellbooks, enchantments,
 * random events and item crafting. Power from base, nodes, cities and shrines is divided by three
 * percent designations into whole points for mana, research and spellcraft. CollectResources turns
 * those points into gold, mana and spellcraft growth. PaySorcererUpkeep spends mana on the current
 * cast, advances research and pays the crafting queue. OnTurnStart drops killed enchantment
 * containers and reapplies the rest, and for AI lords it rebalances power and picks research and
 * casting at random. Learned or granted spells move from the potential dictionaries into the two
 * spellbooks, and the Load methods rebuild enchantments and active events from saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Extends WorldFaction, whose inherited cities, armies, race, isControledByPlayer, factionID,
/// TaxRate, AIStats and GetHeroes members are read throughout; everything else the lord owns is
/// held in the fields below.
/// </summary>
public class WorldSorcererLord : WorldFaction
{
    //Starting settings
    public uint pbemPlayerId;
    public int strategicStart;
    public int tacticalStart;
    public float goldMultiplierFromSpells;
    public float goldFromSpells;
    /// <summary>
    /// When true, TotalPower reads 0, which zeroes PowerOnMana, PowerOnResearch and
    /// PowerOnSpellcraft, and StartCastingRandomSpell only prepares strategic spell 390.
    /// </summary>
    public bool banished;

    /// <summary>
    /// PaySorcererUpkeep clears both each time it runs and sets them when a player lord completes a
    /// cast; OnTurnStart then shows a cast message for lastCastSpell while showSpellReminder is
    /// true.
    /// </summary>
    public StrategicSpell lastCastSpell;
    public bool showSpellReminder;

    public int researchFromPower;
    /// <summary>
    /// The breakdown fields from here to researchFromSpells are rewritten on every read of
    /// ResearchFromOtherSources, so they hold the parts of the last total read, not live values.
    /// </summary>
    public int researchFromDisciplines;
    public int researchFromCities;
    public int researchFromFeatures;
    public int researchFromEvents;
    public int researchFromHeroes;
    public int researchFromSpells;
    //ResearchpointsmultiplierfromSpells
    public float researchMultiplierFromSpells;

    /// <summary>
    /// Both are rewritten by SpellcraftFromOtherSources on each read.
    /// </summary>
    public int spellcraftFromDisciplines;
    public int spellcraftFromSpells;
    /// <summary>
    /// Reset to spellcraft at the start of PaySorcererUpkeep and lowered by the mana spent on
    /// casting and on crafting that turn; the crafting loop stops once the item budget reaches 0.
    /// </summary>
    public int remainingSpellcraftSpells;
    public int remainingSpellcraftItems;
    /// <summary>
    /// Recomputed at the end of each OnTurnStart as the sum of AIDiplomacyRequestMaker.GetCityCost
    /// over the lord's cities.
    /// </summary>
    public int citiesCost;

    public Texture2D[] exploredMiniMap;
    public bool strategicShowAll = true;
    public bool tacticalShowAll = true;
    public SpellCircle strategicCircle = SpellCircle.ALL;
    public SpellCircle tacticalCircle = SpellCircle.ALL;
    public SpellbookSortEnum strategicSorting = SpellbookSortEnum.normal;
    public SpellbookSortEnum tacticalSorting = SpellbookSortEnum.normal;

    /// <summary>
    /// Lazy caches behind the HasX properties: the first read looks the discipline up in
    /// disciplines and sets the Checked flag, and later reads return the stored answer without
    /// looking again, so a discipline added after that first read is not seen through these
    /// properties.
    /// </summary>
    bool cartographerChecked = false;
    bool hasCartographer = false;
    bool planarCartographerChecked = false;
    bool hasPlanarCartographer = false;
    bool omniscientChecked = false;
    bool hasOmniscient = false;
    bool hasGeologist = false;
    bool geologistChecked = false;
    bool piousChecked = false;
    bool hasPious = false;
    /// <summary>
    /// True only for the span of a parasite-target loop in ResearchFromOtherSources or
    /// SpellcraftFromOtherSources; it is cleared after each loop, so later reads by other lords
    /// count this one again.
    /// </summary>
    bool readingParasiteTargets = false;
    bool hereticChecked = false;
    bool hasHeretic = false;
    bool opulentChecked = false;
    bool hasOpulent = false;
    bool prudeChecked = false;
    bool hasPrude = false;
    bool tyrantChecked = false;
    bool hasTyrant = false;

    /// <summary>
    /// Raw fame as written through the Fame setter; Fame adds hero Legendary tiers and fameBonus on
    /// each read.
    /// </summary>
    int fame;
    public int fameBonus;
    /// <summary>
    /// AICapital returns this when set and otherwise falls back to the most populous city.
    /// </summary>
    public WFCity capital;
    public WFCity summmoningCircle;
    /// <summary>
    /// Kept complementary by the two chance setters: writing either stores 1 minus that value in
    /// the other.
    /// </summary>
    float positiveEventChance;
    float negativeEventChance;
    public BaseRandomEvent nextEvent;
    /// <summary>
    /// Marked NonSerialized, so serializers that honor that attribute skip these two.
    /// </summary>
    [NonSerialized]
    public GeneralSpell currentlyResearchedSpell;
    [NonSerialized]
    public StrategicSpell currentlyCastSpell;
    /// <summary>
    /// Spellcraft progress: CollectResources adds TotalSpellcraft to the current amount and raises
    /// spellcraft by one each time it reaches the total, which is kept at twice spellcraft.
    /// </summary>
    public int spellcraftCurrentExpenditure;
    public int spellcraftTotalExpenditure;
    public float foodUpkeep;
    public float goldUpkeep;
    public float manaUpkeep;
    public float neUpkeep;
    /// <summary>
    /// Raw backing values: Food and FoodATS hide food for the UNHALLOWED race, the NegativeEnergy
    /// pair hides negative energy for every other race, and gold reads straight through.
    /// </summary>
    float food;
    float foodATS;
    /// <summary>
    /// Each ATS companion is the other half of a Diff property, which returns the ATS value minus
    /// the current one.
    /// </summary>
    public float manaCrystals;
    public float manaCrystalsATS;
    /// <summary>
    /// Starting power from the base template, added in TotalPowerNoManaShort before flooring.
    /// </summary>
    public int basePower;
    public float battlemapMana;
    /// <summary>
    /// MaxBattlemapMana returns this or spellcraft, whichever is larger.
    /// </summary>
    float maxBattlemapMana;
    float gold;
    float goldATS;
    float negativeEnergy;
    float negativeEnergyATS;
    /// <summary>
    /// Each lock freezes its share: its own setter returns at once, and the other setters pass
    /// their change only to the share still unlocked. With any two locks set, all three setters
    /// return without change.
    /// </summary>
    public bool manaLock;
    public bool researchLock;
    public bool spellcraftLock;
    /// <summary>
    /// Whole power points per share, derived from the designations by the setters and
    /// ReadjustPowerDesignations; the last setter run makes them sum to that setter's total power.
    /// </summary>
    public int realPowerOnMana;
    public int realPowerOnResearch;
    public int realPowerOnSpellcraft;
    public float manaPercent;
    public float spellcraftPercent;
    public float researchPercent;
    public SorcererLordTemplate template;
    public float averageEnemyCityDest;

    /// <summary>
    /// Lords whose research and spellcraft totals feed researchFromSpells and spellcraftFromSpells
    /// here; null entries are skipped.
    /// </summary>
    public List<WorldSorcererLord> arcaneParasiteTargets = new List<WorldSorcererLord>();
    public bool[] masteries = new bool[14];
    public int startingPlaneID = -1;
    public List<int> deadHeroesTemplatesIds = new List<int>();
    /// <summary>
    /// Per plane type lists rebuilt by RefreshArmiesAndPlanesForAI.
    /// </summary>
    public Dictionary<PlaneType, List<WFCity>> citiesForAI = new Dictionary<PlaneType, List<WFCity>>();
    public Dictionary<PlaneType, List<WorldArmyData>> armiesForAI = new Dictionary<PlaneType, List<WorldArmyData>>();
    /// <summary>
    /// Enchantment containers owned by this lord; the Load methods put a saved container in the
    /// temporary list of its kind when isTemporary is set and in the global list otherwise.
    /// </summary>
    public List<GlobalCityEnchantmentContainer> globalCityEnchantments = new List<GlobalCityEnchantmentContainer>();
    public List<GlobalUnitEnchantmentContainer> globalUnitEnchantments = new List<GlobalUnitEnchantmentContainer>();
    public List<GlobalTileEnchantmentContainer> globalTileEnchantments = new List<GlobalTileEnchantmentContainer>();
    public List<GlobalPlayerEnchantmentContainer> globalPlayerEnchantments = new List<GlobalPlayerEnchantmentContainer>();
    public List<GlobalNodeEnchantmentContainer> globalNodeEnchantments = new List<GlobalNodeEnchantmentContainer>();
    public List<GlobalCityEnchantmentContainer> temporaryCityEnchantments = new List<GlobalCityEnchantmentContainer>();
    public List<GlobalUnitEnchantmentContainer> temporaryUnitEnchantments = new List<GlobalUnitEnchantmentContainer>();
    public List<GlobalNodeEnchantmentContainer> temporaryNodeEnchantments = new List<GlobalNodeEnchantmentContainer>();
    public List<GlobalTileEnchantmentContainer> temporaryTileEnchantments = new List<GlobalTileEnchantmentContainer>();
    public List<GlobalPlayerEnchantmentContainer> temporaryPlayerEnchantments = new List<GlobalPlayerEnchantmentContainer>();
    /// <summary>
    /// Scroll counts keyed by id; CleanupScrolls removes the key once its count drops to 0.
    /// </summary>
    public Dictionary<int, int> scrolls = new Dictionary<int, int>();
    public List<TacticalSpell> battlefieldEnchntments = new List<TacticalSpell>();
    /// <summary>
    /// Clones of finished casts; StartCastingRandomSpell does not start a spell whose id is already
    /// stored here.
    /// </summary>
    public List<StrategicSpell> storedSpells = new List<StrategicSpell>();
    /// <summary>
    /// Per-lord spell clones attached by LoadLordEnchantments, sorted by their saved position.
    /// </summary>
    public List<StrategicSpell> spellsAffectingLord = new List<StrategicSpell>();
    public int[] flags = new int[100];
    public float researchBonusMultiplier = 1f;
    public float eventChance = 0.05f;
    /// <summary>
    /// Multiplies each non-overridden node's power in TotalPowerNoManaShort, together with the
    /// event multiplier.
    /// </summary>
    public float nodeIncomeBonus = 1f;
    public List<DisciplineEnum> disciplines = new List<DisciplineEnum>();
    /// <summary>
    /// Spells open for research, keyed by id and rebuilt by SpellManager.LoadSpellToResearch after
    /// each learn or grant; PaySorcererUpkeep adds research to the entry for
    /// currentlyResearchedSpell's id.
    /// </summary>
    public Dictionary<int, GeneralSpell> spellsToResearch = new Dictionary<int, GeneralSpell>();
    /// <summary>
    /// Events this lord can roll: built in the constructor from the event manager without those
    /// that target all players; LoadActiveEvents moves whole families from here into
    /// disabledLocalEvents.
    /// </summary>
    public List<BaseRandomEvent> possibleEvents = new List<BaseRandomEvent>();
    public List<BaseRandomEvent> activeEvents = new List<BaseRandomEvent>();
    public List<BaseRandomEvent> eventsToRemove = new List<BaseRandomEvent>();
    public List<BaseRandomEvent> disabledLocalEvents = new List<BaseRandomEvent>();
    /// <summary>
    /// Spells not yet known, split by kind in the two typed dictionaries and merged in
    /// potentialSpells; learning or receiving a spell moves it by id from here into
    /// tacticalSpellbook or strategicSpellbook.
    /// </summary>
    public Dictionary<int, GeneralSpell> potentialSpells = new Dictionary<int, GeneralSpell>();
    public Dictionary<int, TacticalSpell> potentialCombatSpells = new Dictionary<int, TacticalSpell>();
    public Dictionary<int, StrategicSpell> potentialWorldSpells = new Dictionary<int, StrategicSpell>();
    public Dictionary<int, TacticalSpell> tacticalSpellbook = new Dictionary<int, TacticalSpell>();
    public Dictionary<int, StrategicSpell> strategicSpellbook = new Dictionary<int, StrategicSpell>();
    public Dictionary<int, GeneralSpell> spellbook = new Dictionary<int, GeneralSpell>();
    /// <summary>
    /// Ids of researched or received spells; RemoveResearchedSpells drops them from freshly loaded
    /// potential dictionaries.
    /// </summary>
    public List<int> researchedSpells = new List<int>();
    public List<WFNode> nodes = new List<WFNode>();
    public List<WFGreatLibrary> libraries = new List<WFGreatLibrary>();
    public List<WFIvoryTower> ivoryTowers = new List<WFIvoryTower>();
    public List<WFShrine> shrines = new List<WFShrine>();
    public List<StrategicSpell> activeGlobalSpells = new List<StrategicSpell>();
    /// <summary>
    /// Per-circle tier values; the constructor replaces this array with a copy of the template's,
    /// and OnTurnEnd checks the first six for an achievement.
    /// </summary>
    public int[] tiers = new int[12];
    public bool payUpkeep = true;
    public FavouriteSpell[] favouriteSpells = new FavouriteSpell[12];
    /// <summary>
    /// Default only; the constructor sets the starting value unless customBattle is set, and
    /// CollectResources raises it.
    /// </summary>
    public int spellcraft = 35;
    /// <summary>
    /// Percent shares of power for mana, research and spellcraft; each setter ends by making the
    /// three sum to 100.
    /// </summary>
    float powerManaDesignation = 40f;
    float powerResearchDesignation = 30f;
    float powerSpellcraftDesignation = 30f;
    /// <summary>
    /// While true, the matching setter runs even when the change rounds to zero, so its first
    /// assignment computes the real point split even with no change; the setter clears it.
    /// </summary>
    public bool pMDFirstPass = true;
    public bool pRDFirtPass = true;
    public bool pSDFirstPass = true;
    /// <summary>
    /// Percent of spellcraft set aside for casting and for crafting; ManaOnCastValue and
    /// ManaOnCraftValue turn them into points.
    /// </summary>
    float manaSpellExpenditure = 50f;
    float manaCreatingExpenditure = 50f;
    public List<Item> items = new List<Item>();
    /// <summary>
    /// Items being crafted; only the head receives mana, and FinishCrafting moves it into items.
    /// </summary>
    public List<Item> itemsCraftingQueue = new List<Item>();
    /// <summary>
    /// Resources this lord holds for sharing; SharedResourcesForDiplomacy filters it.
    /// </summary>
    public List<WorldTileResources> sharedResources = new List<WorldTileResources>();

    /// <summary>
    /// Every ItemType value, built once from the enum and shared by the whole class.
    /// </summary>
    public static List<ItemType> possibleItemTypes = new List<ItemType>(Enum.GetValues(typeof(ItemType)).Cast<ItemType>());

    /// <summary>
    /// Adds five per Legendary tier over all heroes, plus fameBonus, to the raw value: raw 40,
    /// heroes with tiers 1 and 2, and bonus 5 give 40 + 15 + 5 = 60. The setter writes only the raw
    /// value.
    /// </summary>
    public int Fame
    {
        get
        {
            int num = 0;
            foreach (WorldUnitData current in this.GetHeroes())
            {
                num += current.stats.AbTier(SpecialAbility.Legendary);
            }

            return fame + num * 5 + fameBonus;
        }
        set { this.fame = value; }
    }

    public int RawFame => this.fame;

    /// <summary>
    /// Enchantment upkeep plus what casting and crafting can draw this turn: each takes the
    /// remaining cost of the current spell or head queue item, capped at spellcraft, and only while
    /// its expenditure share rounds above zero. With spellcraft 35, a spell needing 20 more adds
    /// 20; one needing 80 more adds 35.
    /// </summary>
    public int TotalMagicUpkeep
    {
        get
        {
            int num = 0;
            num += this.TotalEnchantmentsUpkeep;
            if (this.currentlyCastSpell != null && ManaOnCastValue > 0)
            {
                int num2 = 0;
                if (this.currentlyCastSpell.manaCastCost - this.currentlyCastSpell.currentCastCost < this.spellcraft)
                {
                    num2 += (this.currentlyCastSpell.manaCastCost - this.currentlyCastSpell.currentCastCost);
                }
                else
                {
                    num2 += this.spellcraft;
                }

                num += num2;
            }

            if (this.itemsCraftingQueue.Count > 0 && ManaOnCraftValue > 0)
            {
                int num3 = 0;
                if (this.itemsCraftingQueue[0].cost - this.itemsCraftingQueue.First().currentExpenditure <
                    this.spellcraft)
                {
                    num3 += (this.itemsCraftingQueue[0].cost - this.itemsCraftingQueue[0].currentExpenditure);
                }
                else
                {
                    num3 += this.spellcraft;
                }

                num += num3;
            }

            return num;
        }
    }

    /// <summary>
    /// Sums manaUpkeepCost of the spell in each container of the four global lists; node containers
    /// and all temporary lists are not counted.
    /// </summary>
    public int TotalEnchantmentsUpkeep
    {
        get
        {
            int num = 0;
            for (int i = 0; i < this.globalCityEnchantments.Count; i++)
            {
                num += this.globalCityEnchantments[i].spell.manaUpkeepCost;
            }

            for (int j = 0; j < this.globalUnitEnchantments.Count; j++)
            {
                num += this.globalUnitEnchantments[j].spell.manaUpkeepCost;
            }

            for (int k = 0; k < this.globalTileEnchantments.Count; k++)
            {
                num += this.globalTileEnchantments[k].spell.manaUpkeepCost;
            }

            for (int l = 0; l < this.globalPlayerEnchantments.Count; l++)
            {
                num += this.globalPlayerEnchantments[l].spell.manaUpkeepCost;
            }

            return num;
        }
    }

    /// <summary>
    /// Sums the tier of each distinct spell id across both spellbooks, so an id in both books
    /// counts once: a tier 3 tactical spell and a tier 2 strategic spell give 5.
    /// </summary>
    public int ResearchPoints
    {
        get
        {
            int num = 0;
            List<int> list = new List<int>();
            foreach (TacticalSpell current in this.tacticalSpellbook.Values)
            {
                if (!list.Contains(current.id))
                {
                    list.Add(current.id);
                    num += current.tier;
                }
            }

            foreach (StrategicSpell current2 in this.strategicSpellbook.Values)
            {
                if (!list.Contains(current2.id))
                {
                    list.Add(current2.id);
                    num += current2.tier;
                }
            }

            return num;
        }
    }



    /// <summary>
    /// The same cached pattern repeats in each HasX property below: one disciplines lookup, then
    /// the stored flag.
    /// </summary>
    public bool HasCartographer
    {
        get
        {
            if (this.cartographerChecked)
            {
                return this.hasCartographer;
            }

            this.cartographerChecked = true;
            this.hasCartographer = this.disciplines.Contains(DisciplineEnum.Cartographer);
            return this.hasCartographer;
        }
    }

    public bool HasPlanarCartographer
    {
        get
        {
            if (this.planarCartographerChecked)
            {
                return this.hasPlanarCartographer;
            }

            this.planarCartographerChecked = true;
            this.hasPlanarCartographer = this.disciplines.Contains(DisciplineEnum.PlanarCartographer);
            return this.hasPlanarCartographer;
        }
    }

    public bool HasOmniscient
    {
        get
        {
            if (this.omniscientChecked)
            {
                return this.hasOmniscient;
            }

            this.omniscientChecked = true;
            this.hasOmniscient = this.disciplines.Contains(DisciplineEnum.Omniscient);
            return this.hasOmniscient;
        }
    }

    public bool HasGeologist
    {
        get
        {
            if (this.geologistChecked)
            {
                return this.hasGeologist;
            }

            this.geologistChecked = true;
            this.hasGeologist = this.disciplines.Contains(DisciplineEnum.Geologist);
            return this.hasGeologist;
        }
    }

    public bool HasPious
    {
        get
        {
            if (this.piousChecked)
            {
                return this.hasPious;
            }

            this.piousChecked = true;
            this.hasPious = this.disciplines.Contains(DisciplineEnum.Pious);
            return this.hasPious;
        }
    }

    public bool HasHeretic
    {
        get
        {
            if (this.hereticChecked)
            {
                return this.hasHeretic;
            }

            this.hereticChecked = true;
            this.hasHeretic = this.disciplines.Contains(DisciplineEnum.Heretic);
            return this.hasHeretic;
        }
    }

    public bool HasOpulent
    {
        get
        {
            if (this.opulentChecked)
            {
                return this.hasOpulent;
            }

            this.opulentChecked = true;
            this.hasOpulent = this.disciplines.Contains(DisciplineEnum.Opulent);
            return this.hasOpulent;
        }
    }

    public bool HasPrude
    {
        get
        {
            if (this.prudeChecked)
            {
                return this.hasPrude;
            }

            this.prudeChecked = true;
            this.hasPrude = this.disciplines.Contains(DisciplineEnum.Prude);
            return this.hasPrude;
        }
    }

    public bool HasTyrant
    {
        get
        {
            if (this.tyrantChecked)
            {
                return this.hasTyrant;
            }

            this.tyrantChecked = true;
            this.hasTyrant = this.disciplines.Contains(DisciplineEnum.Tyrant);
            return this.hasTyrant;
        }
    }

    /// <summary>
    /// Builds a lord from a template. customBattle skips the event list, base power, starting
    /// spellcraft, mana and gold; spell loading also waits when WorldGlobal.isLoadGame is set or no
    /// SpellManager exists.
    /// </summary>
    public WorldSorcererLord(Color factionColor, FactionRace race, SorcererLordTemplate template,
        bool isControledByPlayer, bool customBattle = false) : base(factionColor, race)
    {
        // Assigned first because the tier bonus and the PositiveEventChance setter below both read
        // it.
        this.isControledByPlayer = isControledByPlayer;

        if (!customBattle)
        {
            // Only events that do not target all players are copied into this lord's own list.
            this.possibleEvents = new List<BaseRandomEvent>(WorldGlobal.eventManager.possibleEvents
                .Where(a => !a.targetsAllPlayers));
        }

        // tiers is a copy of the template's array, so the AI bonus below leaves the template as it is.
        this.tiers = template.tiers?.Clone() as int[];

        // AI lords get AIConstants.CheatConsts.tiersAdd extra tier points, each on a random tier
        // still under 10, and the loop stops early once all tiers reach 10. Tiers {10, 9, 3} with
        // two points end as {10, 10, 4} or {10, 9, 5}.
        if (!isControledByPlayer)
        {
            for (int i = 0; i < AIConstants.CheatConsts.tiersAdd; i++)
            {
                if (this.tiers.Any(tr => tr < 10))
                {
                    // The retry loop ends because the Any check above ensures at least one tier is
                    // below 10.
                    int rnd = UnityEngine.Random.Range(0, tiers.Length);
                    while (this.tiers[rnd] >= 10)
                    {
                        rnd = UnityEngine.Random.Range(0, tiers.Length);
                    }

                    this.tiers[rnd]++;
                }
                else
                {
                    break;
                }
            }
        }

        // A new list, so later changes to disciplines leave the template's list alone.
        this.disciplines = new List<DisciplineEnum>(template.disciplines);
        // Goes through the setter, so an AI lord gets the event bonus added and both chances are
        // set from it.
        this.PositiveEventChance = 0.5f;
        if (!customBattle)
        {
            this.basePower = Constants.BaseTemplate.basePower;
            // Archmage adds its starting bonus on top of the template spellcraft.
            this.spellcraft = disciplines.Contains(DisciplineEnum.Archmage)
                ? Constants.BaseTemplate.startSpellcraft + Constants.DisciplineConsts.disciplineArchmageStartingBonus
                : Constants.BaseTemplate.startSpellcraft;
        }

        // Fresh games fill the spell dictionaries here: tier-filtered potential spells by kind,
        // the merged set, cleanup against the spellbooks, the tier 0 arcane spells, then the
        // research list built from the remaining potential spells and ResearchPoints.
        if (WorldGlobal.isLoadGame == false && Singleton<SpellManager>.Me != null)
        {
            this.potentialCombatSpells =
                Singleton<SpellManager>.Me.LoadPotentialTacticalSpells(this.tiers, SpellManager.tacticalSpellDictionary);
            this.potentialWorldSpells =
                Singleton<SpellManager>.Me.LoadPotentialStrategicSpells(this.tiers, SpellManager.strategicSpellDictionary);
            this.potentialSpells = Singleton<SpellManager>.Me.LoadAllPotentialSpells(this.potentialCombatSpells,
                this.potentialWorldSpells, this.isControledByPlayer);
            SpellManager.GetCleanedPotentialSpells(this.potentialSpells, this.tacticalSpellbook, this.strategicSpellbook);
            this.LoadArcaneSpells();
            this.spellsToResearch =
                Singleton<SpellManager>.Me.LoadSpellToResearch(this.potentialSpells, this.spellsToResearch, this.ResearchPoints);
            // Both turn budgets start at the starting spellcraft.
            this.remainingSpellcraftSpells = this.spellcraft;
            this.remainingSpellcraftItems = this.spellcraft;
        }

        // Threshold for the first spellcraft gain: twice the current spellcraft, e.g. 70 for 35.
        this.spellcraftTotalExpenditure = this.spellcraft * 2;
        this.TaxRate = 2;
        this.template = template;
        if (!customBattle)
        {
            // Starting mana and gold come from the base template.
            this.manaCrystals = Constants.BaseTemplate.startMana;
            this.Gold = Constants.BaseTemplate.startGold;
        }
    }

    /// <summary>
    /// Returns capital when set; otherwise the city with the highest currentPopulation.
    /// Enumerable.First throws when the lord has no cities.
    /// </summary>
    public WFCity AICapital
    {
        get
        {
            if (this.capital != null)
            {
                return this.capital;
            }

            return this.cities.OrderByDescending(c => c.currentPopulation).First();
        }
    }

    /// <summary>
    /// The getter adds the Lucky bonus without clamping, so it can exceed 1. The setter adds
    /// AIConstants.CheatConsts.positiveEventChanceAdd for AI lords, clamps to 0..1 and stores the
    /// complement as the negative chance: a player lord given 0.5 gets 0.5 and 0.5.
    /// </summary>
    public float PositiveEventChance
    {
        get
        {
            if (this.disciplines.Contains(DisciplineEnum.Lucky))
            {
                return this.positiveEventChance + Constants.DisciplineConsts.disciplineLuckyBonus;
            }

            return this.positiveEventChance;
        }
        set
        {
            this.positiveEventChance = Mathf.Clamp01(value +
                (!this.isControledByPlayer ? AIConstants.CheatConsts.positiveEventChanceAdd : 0f));
            this.negativeEventChance = 1f - this.positiveEventChance;
        }
    }

    /// <summary>
    /// The getter subtracts the same Lucky bonus, so with Lucky the two reads still sum to 1. The
    /// setter stores the value as given, without clamping or the AI bonus, and sets the positive
    /// chance to its complement.
    /// </summary>
    public float NegativeEventChance
    {
        get
        {
            if (this.disciplines.Contains(DisciplineEnum.Lucky))
            {
                return this.negativeEventChance - Constants.DisciplineConsts.disciplineLuckyBonus;
            }

            return this.negativeEventChance;
        }
        set
        {
            this.negativeEventChance = value;
            this.positiveEventChance = 1f - value;
        }
    }

    /// <summary>
    /// UNHALLOWED lords have no food: reads give 0 and writes store 0. FoodATS follows the same
    /// rule.
    /// </summary>
    public float Food
    {
        get
        {
            if (this.race == FactionRace.UNHALLOWED)
            {
                return 0f;
            }

            return this.food;
        }
        set
        {
            if (this.race == FactionRace.UNHALLOWED)
            {
                this.food = 0f;
            }
            else
            {
                this.food = value;
            }
        }
    }

    public float FoodATS
    {
        get
        {
            if (this.race == FactionRace.UNHALLOWED)
            {
                return 0f;
            }

            return this.foodATS;
        }
        set
        {
            if (this.race == FactionRace.UNHALLOWED)
            {
                this.foodATS = 0f;
            }
            else
            {
                this.foodATS = value;
            }
        }
    }

    /// <summary>
    /// Sum of each city's MaxFoodStorage; 0 with no cities, which OnTurnEnd then uses as the food
    /// cap.
    /// </summary>
    public int MaxFoodStorage
    {
        get
        {
            int storage = 0;
            foreach (WFCity city in this.cities)
            {
                storage += city.MaxFoodStorage;
            }

            return storage;
        }
    }

    /// <summary>
    /// Never below spellcraft: with spellcraft 40 and a stored maximum of 25, this returns 40.
    /// </summary>
    public float MaxBattlemapMana
    {
        get
        {
            if (this.spellcraft > this.maxBattlemapMana)
            {
                return this.spellcraft;
            }

            return this.maxBattlemapMana;
        }
        set { this.maxBattlemapMana = value; }
    }

    public float Gold
    {
        get { return this.gold; }
        set { this.gold = value; }
    }

    public float GoldATS
    {
        get { return this.goldATS; }
        set { this.goldATS = value; }
    }

    /// <summary>
    /// Only UNHALLOWED lords hold negative energy; for other races reads return 0 and writes store
    /// 0, the reverse of Food. NegativeEnergyATS follows the same rule.
    /// </summary>
    public float NegativeEnergy
    {
        get
        {
            if (this.race != FactionRace.UNHALLOWED)
            {
                return 0f;
            }

            return this.negativeEnergy;
        }
        set
        {
            if (this.race != FactionRace.UNHALLOWED)
            {
                this.negativeEnergy = 0f;
            }
            else
            {
                this.negativeEnergy = value;
            }
        }
    }

    public float NegativeEnergyATS
    {
        get
        {
            if (this.race != FactionRace.UNHALLOWED)
            {
                return 0f;
            }

            return this.negativeEnergyATS;
        }
        set
        {
            if (this.race != FactionRace.UNHALLOWED)
            {
                this.negativeEnergyATS = 0f;
            }
            else
            {
                this.negativeEnergyATS = value;
            }
        }
    }

    public float TotalPopulation
    {
        get
        {
            float population = 0f;
            foreach (WFCity city in this.cities)
            {
                population += city.CurrentPopulation;
            }

            return population;
        }
    }

    /// <summary>
    /// Population in whole thousands, truncated: 12,500 gives 12.
    /// </summary>
    public int TotalPopulationInt => (int) (this.TotalPopulation / 1000f);

    /// <summary>
    /// Zero when global flag 12 is above 0 or the lord is banished; otherwise the same as
    /// TotalPowerNoManaShort. The PowerOn properties read 0 whenever this is 0.
    /// </summary>
    public int TotalPower
    {
        get
        {
            if (WorldGlobal.flags[12] > 0 || this.banished)
            {
                return 0;
            }

            return this.TotalPowerNoManaShort;
        }
    }

    /// <summary>
    /// Adds population, node, city and shrine power to basePower and floors. Non-overridden nodes
    /// are scaled by nodeIncomeBonus times a multiplier of 1, plus
    /// Constants.Other.eventConjuctionBonus while global flag 4 is set, plus global flag 17 as a
    /// percent; overridden nodes add overriddenValue unscaled. basePower 10, one node of 5 with
    /// bonus 1 and flag 17 at 20 (giving 6), a city of 3 and a shrine of 2 give floor(10 + 11) =
    /// 21.
    /// </summary>
    public int TotalPowerNoManaShort
    {
        get
        {
            float power = 0f;
            if (this.disciplines.Contains(DisciplineEnum.Mystic))
            {
                power += this.TotalPopulationInt * Constants.DisciplineConsts.disciplineMysticBonus;
            }

            foreach (WFNode node in this.nodes)
            {
                if (node.isOverridden)
                {
                    power += node.overriddenValue;
                }
                else
                {
                    float multiplier = 1f;
                    if (WorldGlobal.flags[4] > 0)
                    {
                        multiplier += Constants.Other.eventConjuctionBonus;
                    }

                    multiplier += WorldGlobal.flags[17] / 100f;
                    power += node.power * (this.nodeIncomeBonus * multiplier);
                }
            }

            foreach (WFCity city in this.cities)
            {
                power += city.powerFromCity;
            }

            // Shrines add nothing for UNHALLOWED lords.
            if (this.race != FactionRace.UNHALLOWED)
            {
                foreach (WFShrine shrine in this.shrines)
                {
                    power += shrine.power;
                }
            }

            return Mathf.FloorToInt(this.basePower + power);
        }
    }

    /// <summary>
    /// Each Diff is the ATS value minus the current one, read through the race-aware properties
    /// where they exist.
    /// </summary>
    public float GoldDiff => this.GoldATS - this.Gold;

    public float FoodDiff => this.FoodATS - this.Food;

    public float ManaDiff => this.manaCrystalsATS - this.manaCrystals;

    public float NegativeEnergyDiff => this.NegativeEnergyATS - this.NegativeEnergy;

    /// <summary>
    /// Preset templates take name and bio from localization keys built from the template id, such
    /// as lord_3_name; others use the template's own text.
    /// </summary>
    public string Name => this.template.preset
        ? Localization.Localize("lord_" + this.template.id + "_name")
        : this.template.name;

    public string Bio => this.template.preset
        ? Localization.Localize("lord_" + this.template.id + "_bio")
        : this.template.bio;

    /// <summary>
    /// Zero whenever TotalPower is 0; otherwise the stored point split, which only the setters and
    /// ReadjustPowerDesignations refresh.
    /// </summary>
    public int PowerOnMana => this.TotalPower == 0 ? 0 : this.realPowerOnMana;

    public int PowerOnResearch => this.TotalPower == 0 ? 0 : this.realPowerOnResearch;

    public int PowerOnSpellcraft => this.TotalPower == 0 ? 0 : this.realPowerOnSpellcraft;

    public int TotalResearch => this.PowerOnResearch + this.ResearchFromOtherSources;

    /// <summary>
    /// Rebuilds each research bucket on every read and returns their sum; TotalResearch adds
    /// PowerOnResearch to it.
    /// </summary>
    public int ResearchFromOtherSources
    {
        get
        {
            this.researchFromDisciplines = 0;
            if (this.disciplines.Contains(DisciplineEnum.Sage))
            {
                // Sage adds the floored extra from scaling research power by the Sage bonus: were
                // the bonus 0.25, 40 points would give floor(50 - 40) = 10.
                this.researchFromDisciplines += Mathf.FloorToInt(
                    this.PowerOnResearch * (1f + Constants.DisciplineConsts.disciplineSageBonus) - this.PowerOnResearch);
            }

            this.researchFromFeatures = 0;
            foreach (WFGreatLibrary library in this.libraries)
            {
                this.researchFromFeatures += library.research;
            }

            foreach (WFIvoryTower tower in this.ivoryTowers)
            {
                this.researchFromFeatures += tower.research;
            }

            this.researchFromCities = 0;
            foreach (WFCity city in this.cities)
            {
                this.researchFromCities += city.researchFromCity;
            }

            this.researchFromHeroes = 0;
            foreach (WorldUnitData hero in this.GetHeroes())
            {
                // Each hero adds five research per Sage tier.
                this.researchFromHeroes += hero.stats.AbTier(SpecialAbility.Sage) * 5;
            }

            this.researchFromEvents = 0;
            // While global flag 2 is above 0, researchFromEvents becomes the sum of the buckets so
            // far plus PowerOnResearch (its own term is still 0 here), which doubles total
            // research before the spell bucket is added.
            if (WorldGlobal.flags[2] > 0)
            {
                this.researchFromEvents += this.researchFromDisciplines + this.researchFromFeatures +
                                           this.researchFromCities + this.researchFromHeroes +
                                           this.researchFromEvents + this.PowerOnResearch;
            }

            // researchFromSpells starts as the rounded multiplier times the same base sum, without
            // the event bucket, and the parasite loop below adds to it.
            this.researchFromSpells = Mathf.RoundToInt(this.researchMultiplierFromSpells *
                                                       (this.researchFromDisciplines + this.researchFromFeatures +
                                                        this.researchFromCities + this.researchFromHeroes +
                                                        this.PowerOnResearch));
            // Each parasite target gives a tenth of its own total research, truncated. A target
            // that is itself reading this lord leaves it out, so two lords that target each other
            // do not recurse without end.
            this.readingParasiteTargets = true;
            foreach (WorldSorcererLord target in this.arcaneParasiteTargets)
            {
                if (target != null && !target.readingParasiteTargets)
                {
                    this.researchFromSpells += (int) (target.TotalResearch / 10f);
                }
            }
            this.readingParasiteTargets = false;

            return this.researchFromDisciplines + this.researchFromFeatures + this.researchFromCities +
                   this.researchFromHeroes + this.researchFromEvents + this.researchFromSpells;
        }
    }

    public int TotalSpellcraft => this.PowerOnSpellcraft + this.SpellcraftFromOtherSources;

    /// <summary>
    /// Parasite targets feed spellcraftFromSpells under the same guard as research, then Archmage
    /// adds floor(P * (1 + bonus) - P) of the assigned spellcraft power P.
    /// </summary>
    public int SpellcraftFromOtherSources
    {
        get
        {
            this.spellcraftFromDisciplines = 0;
            this.spellcraftFromSpells = 0;
            this.readingParasiteTargets = true;
            foreach (WorldSorcererLord target in this.arcaneParasiteTargets)
            {
                if (target != null && !target.readingParasiteTargets)
                {
                    this.spellcraftFromSpells += (int) (target.TotalSpellcraft / 10f);
                }
            }
            this.readingParasiteTargets = false;

            if (this.disciplines.Contains(DisciplineEnum.Archmage))
            {
                this.spellcraftFromDisciplines += Mathf.FloorToInt(
                    this.PowerOnSpellcraft * (1f + Constants.DisciplineConsts.disciplineArchmageBonus) - this.PowerOnSpellcraft);
            }

            return this.spellcraftFromDisciplines + this.spellcraftFromSpells;
        }
    }

    /// <summary>
    /// Snaps the mana and research percentages to whole power points and gives spellcraft the rest
    /// of the total. With total 7, mana 40% becomes 3 points (42.86%), research 30% becomes 2
    /// (28.57%), and spellcraft takes 7 - 3 - 2 = 2 points (28.57%).
    /// </summary>
    public void ReadjustPowerDesignations()
    {
        int totalPower = this.TotalPowerNoManaShort;
        this.powerManaDesignation = 100f * Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f) / totalPower;
        this.powerResearchDesignation = 100f * Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f) / totalPower;
        this.realPowerOnMana = Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f);
        this.realPowerOnResearch = Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f);
        this.realPowerOnSpellcraft = totalPower - this.realPowerOnMana - this.realPowerOnResearch;
        this.powerSpellcraftDesignation = 100f * this.realPowerOnSpellcraft / totalPower;
    }

    /// <summary>
    /// Sets the mana share and moves the opposite change onto research and spellcraft; difference
    /// is old minus new, so a positive value hands points out. It returns when mana is locked, when
    /// both others are locked, or, after the first pass, when total power times the change rounds
    /// to 0.
    /// </summary>
    public float PowerManaDesignation
    {
        get { return this.powerManaDesignation; }
        set
        {
            if (this.manaLock || (this.researchLock && this.spellcraftLock))
            {
                return;
            }

            int totalPower = this.TotalPowerNoManaShort;
            float difference = this.powerManaDesignation - value;
            if (Mathf.RoundToInt(totalPower * difference) == 0 && !this.pMDFirstPass)
            {
                return;
            }

            this.pMDFirstPass = false;
            // With both others free the change is paid in whole points: an even count is split in
            // half, an odd count of three or more first gives one point to each and goes round
            // again, and a last single point goes to the smaller share when handing out or comes
            // from the larger when taking. With total 10, lowering mana from 40 to 10 gives 3
            // points: one each, then the last to the smaller.
            if (!this.researchLock && !this.spellcraftLock)
            {
                while (difference != 0f)
                {
                    int points = Mathf.RoundToInt(totalPower * Mathf.Abs(difference) / 100f);
                    if (points >= 2)
                    {
                        if (points % 2 == 0)
                        {
                            difference /= 2f;
                            this.powerResearchDesignation += difference;
                            this.powerSpellcraftDesignation += difference;
                            // A share driven below 0 by the half split passes its deficit to the
                            // other share, which is itself floored at 0.
                            if (this.powerResearchDesignation < 0f)
                            {
                                this.powerSpellcraftDesignation += this.powerResearchDesignation;
                                this.powerResearchDesignation = 0f;
                                if (this.powerSpellcraftDesignation < 0f)
                                {
                                    this.powerSpellcraftDesignation = 0f;
                                }
                            }
                            else if (this.powerSpellcraftDesignation < 0f)
                            {
                                this.powerResearchDesignation += this.powerSpellcraftDesignation;
                                this.powerSpellcraftDesignation = 0f;
                                if (this.powerResearchDesignation < 0f)
                                {
                                    this.powerResearchDesignation = 0f;
                                }
                            }

                            break;
                        }

                        // One point is 100/totalPower percent; difference loses two of them and
                        // keeps its sign, since it held at least three.
                        difference -= Mathf.Sign(difference) * 200f / totalPower;
                        this.powerResearchDesignation += Mathf.Sign(difference) * 100f / totalPower;
                        this.powerSpellcraftDesignation += Mathf.Sign(difference) * 100f / totalPower;
                    }
                    else
                    {
                        if (difference < 0f)
                        {
                            if (this.powerResearchDesignation >= this.powerSpellcraftDesignation)
                            {
                                this.powerResearchDesignation += difference;
                            }
                            else
                            {
                                this.powerSpellcraftDesignation += difference;
                            }

                            difference = 0f;
                        }
                        else if (difference > 0f)
                        {
                            if (this.powerSpellcraftDesignation >= this.powerResearchDesignation)
                            {
                                this.powerResearchDesignation += difference;
                            }
                            else
                            {
                                this.powerSpellcraftDesignation += difference;
                            }

                            difference = 0f;
                        }

                        break;
                    }
                }

                // Point values are rounded from the percentages and capped at total power.
                int research = Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f);
                if (research > totalPower)
                {
                    research = totalPower;
                }

                this.realPowerOnResearch = research;
                int spellcraftPower = Mathf.RoundToInt(this.powerSpellcraftDesignation * totalPower / 100f);
                if (spellcraftPower > totalPower)
                {
                    spellcraftPower = totalPower;
                }

                this.realPowerOnSpellcraft = spellcraftPower;
            }
            else if (!this.researchLock)
            {
                this.powerResearchDesignation += difference;
                if (this.powerResearchDesignation < 0f)
                {
                    this.powerResearchDesignation = 0f;
                }

                int research = Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f);
                if (research > totalPower)
                {
                    research = totalPower;
                }

                this.realPowerOnResearch = research;
            }
            else if (!this.spellcraftLock)
            {
                this.powerSpellcraftDesignation += difference;
                if (this.powerSpellcraftDesignation < 0f)
                {
                    this.powerSpellcraftDesignation = 0f;
                }

                int spellcraftPower = Mathf.RoundToInt(this.powerSpellcraftDesignation * totalPower / 100f);
                if (spellcraftPower > totalPower)
                {
                    spellcraftPower = totalPower;
                }

                this.realPowerOnSpellcraft = spellcraftPower;
            }

            // A share worth under one point is zeroed, in percent and in points.
            if (Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f) < 1)
            {
                this.powerResearchDesignation = 0f;
                this.realPowerOnResearch = 0;
            }

            if (Mathf.RoundToInt(this.powerSpellcraftDesignation * totalPower / 100f) < 1)
            {
                this.powerSpellcraftDesignation = 0f;
                this.realPowerOnSpellcraft = 0;
            }

            // Mana takes whatever is left, in percent and in points, so the three shares sum to
            // 100 and to total power.
            this.powerManaDesignation = 100f - this.powerResearchDesignation - this.powerSpellcraftDesignation;
            this.realPowerOnMana = totalPower - this.realPowerOnResearch - this.realPowerOnSpellcraft;
        }
    }

    /// <summary>
    /// Same procedure as PowerManaDesignation with research as the share being set and mana and
    /// spellcraft absorbing the change; research takes the remainder at the end.
    /// </summary>
    public float PowerResearchDesignation
    {
        get { return this.powerResearchDesignation; }
        set
        {
            if (this.researchLock || (this.manaLock && this.spellcraftLock))
            {
                return;
            }

            int totalPower = this.TotalPowerNoManaShort;
            float difference = this.powerResearchDesignation - value;
            // The same early return as the mana setter, once its own first pass is used.
            if (Mathf.RoundToInt(totalPower * difference) == 0 && !this.pRDFirtPass)
            {
                return;
            }

            this.pRDFirtPass = false;
            if (!this.manaLock && !this.spellcraftLock)
            {
                while (difference != 0f)
                {
                    int points = Mathf.RoundToInt(totalPower * Mathf.Abs(difference) / 100f);
                    if (points >= 2)
                    {
                        if (points % 2 == 0)
                        {
                            difference /= 2f;
                            this.powerManaDesignation += difference;
                            this.powerSpellcraftDesignation += difference;
                            if (this.powerManaDesignation < 0f)
                            {
                                this.powerSpellcraftDesignation += this.powerManaDesignation;
                                this.powerManaDesignation = 0f;
                                if (this.powerSpellcraftDesignation < 0f)
                                {
                                    this.powerSpellcraftDesignation = 0f;
                                }
                            }
                            else if (this.powerSpellcraftDesignation < 0f)
                            {
                                this.powerManaDesignation += this.powerSpellcraftDesignation;
                                this.powerSpellcraftDesignation = 0f;
                                if (this.powerManaDesignation < 0f)
                                {
                                    this.powerManaDesignation = 0f;
                                }
                            }

                            break;
                        }

                        difference -= Mathf.Sign(difference) * 200f / totalPower;
                        this.powerManaDesignation += Mathf.Sign(difference) * 100f / totalPower;
                        this.powerSpellcraftDesignation += Mathf.Sign(difference) * 100f / totalPower;
                    }
                    else
                    {
                        // For a last single point, mana and spellcraft take the roles research and
                        // spellcraft have in the mana setter.
                        if (difference < 0f)
                        {
                            if (this.powerManaDesignation >= this.powerSpellcraftDesignation)
                            {
                                this.powerManaDesignation += difference;
                            }
                            else
                            {
                                this.powerSpellcraftDesignation += difference;
                            }

                            difference = 0f;
                        }
                        else if (difference > 0f)
                        {
                            if (this.powerSpellcraftDesignation >= this.powerManaDesignation)
                            {
                                this.powerManaDesignation += difference;
                            }
                            else
                            {
                                this.powerSpellcraftDesignation += difference;
                            }

                            difference = 0f;
                        }

                        break;
                    }
                }

                int mana = Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f);
                if (mana > totalPower)
                {
                    mana = totalPower;
                }

                this.realPowerOnMana = mana;
                int spellcraftPower = Mathf.RoundToInt(this.powerSpellcraftDesignation * totalPower / 100f);
                if (spellcraftPower > totalPower)
                {
                    spellcraftPower = totalPower;
                }

                this.realPowerOnSpellcraft = spellcraftPower;
            }
            else if (!this.manaLock)
            {
                this.powerManaDesignation += difference;
                if (this.powerManaDesignation < 0f)
                {
                    this.powerManaDesignation = 0f;
                }

                int mana = Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f);
                if (mana > totalPower)
                {
                    mana = totalPower;
                }

                this.realPowerOnMana = mana;
            }
            else if (!this.spellcraftLock)
            {
                this.powerSpellcraftDesignation += difference;
                if (this.powerSpellcraftDesignation < 0f)
                {
                    this.powerSpellcraftDesignation = 0f;
                }

                int spellcraftPower = Mathf.RoundToInt(this.powerSpellcraftDesignation * totalPower / 100f);
                if (spellcraftPower > totalPower)
                {
                    spellcraftPower = totalPower;
                }

                this.realPowerOnSpellcraft = spellcraftPower;
            }

            // Mana and spellcraft under one point are zeroed before research takes the remainder.
            if (Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f) < 1)
            {
                this.powerManaDesignation = 0f;
                this.realPowerOnMana = 0;
            }

            if (Mathf.RoundToInt(this.powerSpellcraftDesignation * totalPower / 100f) < 1)
            {
                this.powerSpellcraftDesignation = 0f;
                this.realPowerOnSpellcraft = 0;
            }

            this.powerResearchDesignation = 100f - this.powerManaDesignation - this.powerSpellcraftDesignation;
            this.realPowerOnResearch = totalPower - this.realPowerOnMana - this.realPowerOnSpellcraft;
        }
    }

    /// <summary>
    /// Same procedure again with spellcraft set and mana and research absorbing the change, but it
    /// reads total power from TotalPower, which is 0 while banished or while global flag 12 is set.
    /// </summary>
    public float PowerSpellcraftDesignation
    {
        get { return this.powerSpellcraftDesignation; }
        set
        {
            if (this.spellcraftLock || (this.manaLock && this.researchLock))
            {
                return;
            }

            int totalPower = this.TotalPower;
            float difference = this.powerSpellcraftDesignation - value;
            if (Mathf.RoundToInt(totalPower * difference) == 0 && !this.pSDFirstPass)
            {
                return;
            }

            this.pSDFirstPass = false;
            if (!this.manaLock && !this.researchLock)
            {
                while (difference != 0f)
                {
                    int points = Mathf.RoundToInt(totalPower * Mathf.Abs(difference) / 100f);
                    if (points >= 2)
                    {
                        if (points % 2 == 0)
                        {
                            difference /= 2f;
                            this.powerManaDesignation += difference;
                            this.powerResearchDesignation += difference;
                            if (this.powerManaDesignation < 0f)
                            {
                                this.powerResearchDesignation += this.powerManaDesignation;
                                this.powerManaDesignation = 0f;
                                if (this.powerResearchDesignation < 0f)
                                {
                                    this.powerResearchDesignation = 0f;
                                }
                            }
                            else if (this.powerResearchDesignation < 0f)
                            {
                                this.powerManaDesignation += this.powerResearchDesignation;
                                this.powerResearchDesignation = 0f;
                                if (this.powerManaDesignation < 0f)
                                {
                                    this.powerManaDesignation = 0f;
                                }
                            }

                            break;
                        }

                        difference -= Mathf.Sign(difference) * 200f / totalPower;
                        this.powerManaDesignation += Mathf.Sign(difference) * 100f / totalPower;
                        this.powerResearchDesignation += Mathf.Sign(difference) * 100f / totalPower;
                    }
                    else
                    {
                        if (difference < 0f)
                        {
                            if (this.powerManaDesignation >= this.powerResearchDesignation)
                            {
                                this.powerManaDesignation += difference;
                            }
                            else
                            {
                                this.powerResearchDesignation += difference;
                            }

                            difference = 0f;
                        }
                        else if (difference > 0f)
                        {
                            if (this.powerResearchDesignation >= this.powerManaDesignation)
                            {
                                this.powerManaDesignation += difference;
                            }
                            else
                            {
                                this.powerResearchDesignation += difference;
                            }

                            difference = 0f;
                        }

                        break;
                    }
                }

                int mana = Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f);
                if (mana > totalPower)
                {
                    mana = totalPower;
                }

                this.realPowerOnMana = mana;
                int research = Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f);
                if (research > totalPower)
                {
                    research = totalPower;
                }

                this.realPowerOnResearch = research;
            }
            else if (!this.manaLock)
            {
                this.powerManaDesignation += difference;
                if (this.powerManaDesignation < 0f)
                {
                    this.powerManaDesignation = 0f;
                }

                int mana = Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f);
                if (mana > totalPower)
                {
                    mana = totalPower;
                }

                this.realPowerOnMana = mana;
            }
            else if (!this.researchLock)
            {
                this.powerResearchDesignation += difference;
                if (this.powerResearchDesignation < 0f)
                {
                    this.powerResearchDesignation = 0f;
                }

                int research = Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f);
                if (research > totalPower)
                {
                    research = totalPower;
                }

                this.realPowerOnResearch = research;
            }

            // Same zeroing for mana and research before spellcraft takes the rest.
            if (Mathf.RoundToInt(this.powerManaDesignation * totalPower / 100f) < 1)
            {
                this.powerManaDesignation = 0f;
                this.realPowerOnMana = 0;
            }

            if (Mathf.RoundToInt(this.powerResearchDesignation * totalPower / 100f) < 1)
            {
                this.powerResearchDesignation = 0f;
                this.realPowerOnResearch = 0;
            }

            this.powerSpellcraftDesignation = 100f - this.powerManaDesignation - this.powerResearchDesignation;
            this.realPowerOnSpellcraft = totalPower - this.realPowerOnMana - this.realPowerOnResearch;
        }
    }

    public float ManaCreatingExpenditure
    {
        get { return this.manaCreatingExpenditure; }
        set { this.manaCreatingExpenditure = value; }
    }

    public float ManaSpellExpenditure
    {
        get { return this.manaSpellExpenditure; }
        set { this.manaSpellExpenditure = value; }
    }

    /// <summary>
    /// Points of spellcraft available for casting: the expenditure percent of spellcraft, rounded
    /// with Mathf.RoundToInt, so 50% of 35 is 17.5 and rounds to 18. Writes are ignored.
    /// </summary>
    public int ManaOnCastValue
    {
        get { return Mathf.RoundToInt(this.ManaSpellExpenditure / 100f * this.spellcraft); }
        set { }
    }

    /// <summary>
    /// Same for crafting, using ManaCreatingExpenditure; writes are ignored.
    /// </summary>
    public int ManaOnCraftValue
    {
        get { return Mathf.RoundToInt(this.ManaCreatingExpenditure / 100f * this.spellcraft); }
        set { }
    }

    /// <summary>
    /// Adjacent resources of cities with the ALLOW_SPECIAL_MATERIALS ability plus resources from
    /// diplomacy, without duplicates, kept only if they are special materials.
    /// </summary>
    public List<WorldTileResources> SharedUsableResources
    {
        get
        {
            List<WorldTileResources> resources = new List<WorldTileResources>();
            foreach (WFCity city in this.cities)
            {
                if (city.GetBuildingAbility(WFCityBuildingAbilityType.ALLOW_SPECIAL_MATERIALS))
                {
                    resources.AddRange(city.AdjacentResources);
                }
            }

            resources.AddRange(this.SharedResourcesFromDiplomacy);
            return resources.Distinct().Intersect(ItemManager.SpecialMaterials()).ToList();
        }
    }

    /// <summary>
    /// Adds the diplomacy resources again after the special-material filter, so this list can hold
    /// diplomacy resources that are not special materials.
    /// </summary>
    public List<WorldTileResources> SharedUsableWithDiplomacyResources
    {
        get
        {
            List<WorldTileResources> resources = this.SharedUsableResources;
            resources.AddRange(this.SharedResourcesFromDiplomacy);
            return resources.Distinct().ToList();
        }
    }

    /// <summary>
    /// Own shared resources that are special materials and are not already coming from diplomacy.
    /// </summary>
    public List<WorldTileResources> SharedResourcesForDiplomacy
    {
        get
        {
            return this.sharedResources.Intersect(ItemManager.SpecialMaterials())
                .Except(this.SharedResourcesFromDiplomacy).Distinct().ToList();
        }
    }

    /// <summary>
    /// Walks each faction's turn-based requests in AIStats.diplomacyStats and gathers the world
    /// resources listed on their GIVE side; duplicates are kept.
    /// </summary>
    public List<WorldTileResources> SharedResourcesFromDiplomacy
    {
        get
        {
            List<WorldTileResources> resources = new List<WorldTileResources>();
            foreach (KeyValuePair<WorldFaction, AIDiplomacyStats> pair in this.AIStats.diplomacyStats)
            {
                foreach (AIDiplomacyRequest request in pair.Value.turnBasedRequests)
                {
                    if (request.requestBody.ContainsKey(AIDiplomacySide.GIVE))
                    {
                        foreach (AIDiplomacySubject subject in request.requestBody[AIDiplomacySide.GIVE])
                        {
                            if (subject.subject == AIDiplomacySubjectType.WORLD_RESOURCE)
                            {
                                resources.AddRange(subject.worldResources);
                            }
                        }
                    }
                }
            }

            return resources;
        }
    }

    /// <summary>
    /// Marks every plane as explored by the player when the lord has Omniscient or
    /// PlanarCartographer, reading disciplines directly rather than through the cached properties.
    /// </summary>
    public void CheckOmniForLoad()
    {
        if (this.disciplines.Contains(DisciplineEnum.Omniscient) || this.disciplines.Contains(DisciplineEnum.PlanarCartographer))
        {
            foreach (WorldPlaneData current in WorldUniverse.planes)
            {
                current.isExploredByPlayer = true;
            }
        }
    }

    /// <summary>
    /// Repeats the constructor's potential-spell loading without the arcane spells or the research
    /// list; the potential dictionaries are replaced, not merged.
    /// </summary>
    public void SpellLoadingLaterOverride()
    {
        this.potentialCombatSpells =
            Singleton<SpellManager>.Me.LoadPotentialTacticalSpells(this.tiers, SpellManager.tacticalSpellDictionary);
        this.potentialWorldSpells =
            Singleton<SpellManager>.Me.LoadPotentialStrategicSpells(this.tiers, SpellManager.strategicSpellDictionary);
        this.potentialSpells = Singleton<SpellManager>.Me.LoadAllPotentialSpells(potentialCombatSpells, potentialWorldSpells, this.isControledByPlayer);
        SpellManager.GetCleanedPotentialSpells(this.potentialSpells, this.tacticalSpellbook, this.strategicSpellbook);
    }

    /// <summary>
    /// Only selects the spell. PaySorcererUpkeep advances it through spellsToResearch by id, so the
    /// id must be a key there when upkeep runs.
    /// </summary>
    public void StartResearchingSpell(GeneralSpell spell)
    {
        this.currentlyResearchedSpell = spell;
    }

    /// <summary>
    /// Refreshes the magic panel, caps food at the summed city storage (0 with no cities), then
    /// checks achievements for a player lord.
    /// </summary>
    public override void OnTurnEnd()
    {
        WorldGUI.magicPanelManager.RefreshBalls();
        this.Food = Mathf.Clamp(this.Food, 0f, this.MaxFoodStorage);
        if (this.isControledByPlayer)
        {
            if (cities.Sum(c => c.currentPopulation) >= 100000f)
            {
                StatsAndAchievements.UnlockAchievement("CITIES_100K");
            }

            int num = 0;
            foreach (WorldArmyData worldArmyData in this.armies)
            {
                // Heroes are counted across all armies; the equipped check runs only once six or
                // more are found.
                num += worldArmyData.units.Count<WorldUnitData>(u => u.stats.IsHero);
            }

            if (num >= 6)
            {
                StatsAndAchievements.UnlockAchievement("RECRUIT_HERO_6");
                int num2 = 0;
                foreach (WorldArmyData current in this.armies)
                {
                    foreach (WorldUnitData current2 in current.units.Where(u => u.stats.IsHero))
                    {
                        // A hero counts when it is at least ten levels above its default level and
                        // holds six or more items.
                        if (current2.stats.level >= (int) current2.stats.defaultLevel + 10 &&
                            current2.stats.itemsContainer.ItemsCount >= 6)
                        {
                            num2++;
                        }
                    }
                }

                if (num2 >= 6)
                {
                    StatsAndAchievements.UnlockAchievement("MAX_HERO_6_EQUIPED");
                }
            }

            // Fame here includes the hero and bonus parts, not only the raw value.
            if (this.Fame > 100)
            {
                StatsAndAchievements.UnlockAchievement("FAME_100");
            }

            bool flag = true;
            // Only the first six entries of tiers are checked, each needing at least 9.
            for (int i = 0; i < 6; i++)
            {
                if (this.tiers[i] < 9)
                {
                    flag = false;
                    break;
                }
            }

            if (flag)
            {
                StatsAndAchievements.UnlockAchievement("TIER_9_ALL_CIRCLES");
            }

            // The plane achievement needs exactly seven planes and a city on each.
            if (WorldUniverse.planes.Count == 7)
            {
                bool flag2 = true;
                foreach (WorldPlaneData current3 in WorldUniverse.planes)
                {
                    if (cities.Any(c => c.tile.plane == current3) == false)
                    {
                        flag2 = false;
                        break;
                    }
                }

                if (flag2)
                {
                    StatsAndAchievements.UnlockAchievement("CITIES_7P");
                }
            }

            // Needs cities of seven distinct races.
            if (cities.Select(c => c.race).Distinct().Count() == 7)
            {
                StatsAndAchievements.UnlockAchievement("CITIES_7R");
            }
        }
    }

    /// <summary>
    /// Adds base gold, Merchant gold per thousand population, raiding gold, spellcraft growth and
    /// mana from assigned power.
    /// </summary>
    public void CollectResources()
    {
        this.Gold += Constants.BaseTemplate.baseGoldIncome;
        if (disciplines.Contains(DisciplineEnum.Merchant))
        {
            // Merchant gold is the population in thousands times the bonus, truncated to a whole
            // number.
            this.Gold += (int) (this.TotalPopulationInt * Constants.DisciplineConsts.disciplineMerchantBonus);
        }


        // Each army with raiding enabled yields one gold and adds to goldFromRide; raiding is then
        // switched off for every army.
        for (int i = 0; i < this.armies.Count; i++)
        {
            if ((this.armies[i]).RaidingEnabled)
            {
                this.Gold++;
                goldFromRide++;
            }

            this.armies[i].RaidingEnabled = false;
        }

        if (isControledByPlayer && race == FactionRace.ORCS)
        {
            if (goldFromRide > 100)
            {
                StatsAndAchievements.UnlockAchievement("RAID_100");
            }
        }

        // Each subtraction uses the spellcraft from before the loop: starting at 35 with 60 stored
        // and 20 added gives 80, which passes 70, so 70 is removed, spellcraft becomes 36 and the
        // threshold 72; 10 remains and the loop ends.
        this.spellcraftCurrentExpenditure += this.TotalSpellcraft;
        int spellcraft = this.spellcraft;
        while (this.spellcraftCurrentExpenditure > 0 && this.spellcraftCurrentExpenditure >= this.spellcraftTotalExpenditure)
        {
            this.spellcraftCurrentExpenditure -= spellcraft * 2;
            this.spellcraft++;
            this.spellcraftTotalExpenditure = this.spellcraft * 2;
        }

        if (this.spellcraft >= 100 && isControledByPlayer)
        {
            StatsAndAchievements.UnlockAchievement("SPELLCRAFT_100");
        }

        // A spellcraft gain this turn is reported to the player.
        if (this.spellcraft > spellcraft && isControledByPlayer)
        {
            WorldGUI.infoMessagesManager.CreateNewMessage_Spellcraft(this.spellcraft);
        }

        // Mana income comes last and is the power assigned to mana, 0 while TotalPower is 0.
        this.manaCrystals += this.PowerOnMana;
    }

    /// <summary>
    /// Pays each enchantment container's Upkeep, walking each list from the end so removing the
    /// current entry leaves the next index valid. The global node list and the temporary player and
    /// node lists are not walked here.
    /// </summary>
    public void PaySorcererUpkeep()
    {
        for (int i = globalCityEnchantments.Count; i > 0; i--)
        {
            globalCityEnchantments[i-1].Upkeep();
        }
        for (int i = globalUnitEnchantments.Count; i > 0; i--)
        {
            globalUnitEnchantments[i-1].Upkeep();
        }
        for (int i = globalTileEnchantments.Count; i > 0; i--)
        {
            globalTileEnchantments[i-1].Upkeep();
        }
        for (int i = globalPlayerEnchantments.Count; i > 0; i--)
        {
            globalPlayerEnchantments[i-1].Upkeep();
        }
        for (int i = temporaryCityEnchantments.Count; i > 0; i--)
        {
            temporaryCityEnchantments[i-1].Upkeep();
        }
        for (int i = temporaryUnitEnchantments.Count; i > 0; i--)
        {
            temporaryUnitEnchantments[i-1].Upkeep();
        }
        for (int i = temporaryTileEnchantments.Count; i > 0; i--)
        {
            temporaryTileEnchantments[i-1].Upkeep();
        }

        // Both spend budgets restart at the full spellcraft each upkeep.
        this.remainingSpellcraftItems = this.spellcraft;
        this.remainingSpellcraftSpells = this.spellcraft;
        // The crafting budget, min(mana, spellcraft), is fixed before casting spends mana; it is
        // cut to the mana that casting leaves before the queue is paid.
        float spellWithPointsInThisTurn =
            (float) ((this.manaCrystals > (float) this.spellcraft) ? this.spellcraft : this.manaCrystals);
        this.showSpellReminder = false;
        this.lastCastSpell = null;
        int castingCapability = 0;

        // An idle AI lord picks a spell before paying, so it gets this turn's casting.
        if (this.currentlyCastSpell == null && isControledByPlayer == false)
        {
            this.StartCastingRandomSpell();
        }

        // Casting capacity is the lesser of spellcraft and mana, truncated: mana 50.7 and
        // spellcraft 35 give 35, and if the spell needs only 20 more, just 20 is spent.
        castingCapability = (this.manaCrystals > (float) this.spellcraft) ? this.spellcraft : (int)this.manaCrystals;
        if (this.currentlyCastSpell != null)
        {
            if (this.currentlyCastSpell.ModifiedCastingCost - this.currentlyCastSpell.currentCastCost <= castingCapability)
            {
                castingCapability = this.currentlyCastSpell.ModifiedCastingCost -
                                    this.currentlyCastSpell.currentCastCost;
                this.currentlyCastSpell.currentCastCost += castingCapability;
            }
            else
            {
                this.currentlyCastSpell.currentCastCost += castingCapability;
            }

            this.manaCrystals -= castingCapability;
            this.remainingSpellcraftSpells -= castingCapability;
            // On completion progress is reset to 0 and a clone goes into storedSpells; a player
            // lord is reminded at the next OnTurnStart.
            if (this.currentlyCastSpell.currentCastCost >= this.currentlyCastSpell.ModifiedCastingCost)
            {
                this.currentlyCastSpell.currentCastCost = 0;
                this.storedSpells.Add(this.currentlyCastSpell.Clone());
                if (isControledByPlayer)
                {
                    this.lastCastSpell = this.currentlyCastSpell;
                    this.showSpellReminder = true;
                }
                this.currentlyCastSpell = null;
            }
        }

        // A second pick lets an AI lord that just finished a spell start the next one at once.
        if (this.currentlyCastSpell == null && isControledByPlayer == false)
        {
            this.StartCastingRandomSpell();
        }

        // Research goes to the spellsToResearch entry with the current spell's id; once it reaches
        // ManaResearchCost the spell is learned and an AI lord picks another at random.
        if (this.currentlyResearchedSpell != null)
        {
            this.spellsToResearch[this.currentlyResearchedSpell.id].currentResearchCost += this.TotalResearch;
            if (this.spellsToResearch[this.currentlyResearchedSpell.id].currentResearchCost >=
                this.spellsToResearch[this.currentlyResearchedSpell.id].ManaResearchCost)
            {
                this.LearnCurrentSpell();
                if (isControledByPlayer == false)
                {
                    this.StartRandomResearch();
                }
            }
        }

        // A head item that fits within the budget is finished, what it took leaves the budget, and
        // the loop continues. Otherwise what is left of the budget goes into that item and the
        // loop stops.
        spellWithPointsInThisTurn = Mathf.Min(spellWithPointsInThisTurn, this.manaCrystals);
        // Budget 35 with only 20 mana left after casting gives 20; a head item needing 15 is
        // finished, leaving 5; the next needs 40, so it gets 5 and is marked in progress.
        while (this.itemsCraftingQueue.Count > 0 && this.remainingSpellcraftItems > 0)
        {
            Item item = this.itemsCraftingQueue.First();
            if (item.cost - item.currentExpenditure <= spellWithPointsInThisTurn)
            {
                this.manaCrystals -= item.cost - item.currentExpenditure;
                if (isControledByPlayer)
                {
                    StatsAndAchievements.UpdateStat("MANA_ON_CRAFTING", item.cost - item.currentExpenditure);
                }
                this.remainingSpellcraftItems -= item.cost - item.currentExpenditure;
                spellWithPointsInThisTurn -= item.cost - item.currentExpenditure;

                this.FinishCrafting(item);
            }
            else
            {
                this.manaCrystals -= spellWithPointsInThisTurn;
                if (isControledByPlayer)
                {
                    StatsAndAchievements.UpdateStat("MANA_ON_CRAFTING", (int)spellWithPointsInThisTurn);
                }
                this.remainingSpellcraftItems -= (int)spellWithPointsInThisTurn;

                item.currentExpenditure += (int)spellWithPointsInThisTurn;
                // isCreated marks an item as partly paid; FinishCrafting clears it.
                item.isCreated = true;
                break;
            }
        }
    }

    /// <summary>
    /// Player lords get a panel refresh; AI lords reapply their designations and pick research if
    /// idle. The global city, unit, tile and player lists and the temporary city, unit and tile
    /// lists then drop killed containers and reapply the rest to each managed target.
    /// </summary>
    public override void OnTurnStart()
    {
        if (this.isControledByPlayer)
        {
            WorldGUI.magicPanelManager.RefreshBalls();
        }
        else
        {
            // Assigning a share to itself gives a zero change, so once a setter's first pass is
            // used it returns at once; on that first pass it recomputes the point split from
            // current power.
            this.PowerManaDesignation = this.powerManaDesignation;
            this.PowerResearchDesignation = this.powerResearchDesignation;
            this.PowerSpellcraftDesignation = this.powerSpellcraftDesignation;
            if (this.currentlyResearchedSpell == null)
            {
                this.StartRandomResearch();
            }
        }
        
        // Walking from the end lets RemoveAt drop a killed container without shifting the entries
        // still to be visited.
        for (int i = globalCityEnchantments.Count; i > 0; i--)
        {
            if (globalCityEnchantments[i-1].killMe)
            {
                globalCityEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WFCity, StrategicSpell> kvp in globalCityEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }
        
        for (int i = globalUnitEnchantments.Count; i > 0; i--)
        {
            if (globalUnitEnchantments[i-1].killMe)
            {
                globalUnitEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WorldUnitData, StrategicSpell> kvp in globalUnitEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }

        for (int i = globalTileEnchantments.Count; i > 0; i--)
        {
            if (globalTileEnchantments[i-1].killMe)
            {
                globalTileEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WorldTileData, StrategicSpell> kvp in globalTileEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }
        
        for (int i = globalPlayerEnchantments.Count; i > 0; i--)
        {
            if (globalPlayerEnchantments[i-1].killMe)
            {
                globalPlayerEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WorldSorcererLord, StrategicSpell> kvp in globalPlayerEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }
        
        for (int i = temporaryCityEnchantments.Count; i > 0; i--)
        {
            if (temporaryCityEnchantments[i-1].killMe)
            {
                temporaryCityEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WFCity, StrategicSpell> kvp in temporaryCityEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }
        
        for (int i = temporaryUnitEnchantments.Count; i > 0; i--)
        {
            if (temporaryUnitEnchantments[i-1].killMe)
            {
                temporaryUnitEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WorldUnitData, StrategicSpell> kvp in temporaryUnitEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }
        
        for (int i = temporaryTileEnchantments.Count; i > 0; i--)
        {
            if (temporaryTileEnchantments[i-1].killMe)
            {
                temporaryTileEnchantments.RemoveAt(i-1);
                continue;
            }
            foreach (KeyValuePair<WorldTileData, StrategicSpell> kvp in temporaryTileEnchantments[i-1].managedSpells)
            {
                kvp.Value.ApplyEffects(kvp.Key);
            }
        }

        // AI lords cast through SpellManager; a player lord sees the reminder for the spell
        // finished in the last upkeep.
        if (this.isControledByPlayer == false)
        {
            Singleton<SpellManager>.Me.AIStrategicCast(this);
        }
        else if (this.isControledByPlayer && this.showSpellReminder)
        {
            WorldGUI.infoMessagesManager.CreateNewMessage_Spell(this.lastCastSpell, InfoMessageEnum.CAST, "cast");
        }

        this.citiesCost = this.cities.Sum(c => AIDiplomacyRequestMaker.GetCityCost(null, c));
    }

    /// <summary>
    /// Reports to the player, clears isCreated on peekItem and moves the queue head into items; the
    /// head is what moves, whatever is passed, and the callers in this class pass the head. First
    /// throws on an empty queue.
    /// </summary>
    public void FinishCrafting(Item peekItem)
    {
        if (isControledByPlayer)
        {
            WorldGUI.infoMessagesManager.CreateNewMessage_Item(peekItem);
            StatsAndAchievements.UnlockAchievement("FORGE_ARTIFACT");
        }

        peekItem.isCreated = false;
        this.items.Add(this.itemsCraftingQueue.First());
        this.itemsCraftingQueue.RemoveAt(0);
    }

    public void FinishCrafting()
    {
        Item item = this.itemsCraftingQueue.First();
        FinishCrafting(item);
    }

    /// <summary>
    /// Falls back to a generic label with the faction id when Name is null or empty.
    /// </summary>
    public override string ToString()
    {
        if (string.IsNullOrEmpty(Name))
        {
            return "Sorcerer Lord " + this.factionID;
        }

        return this.Name;
    }

    /// <summary>
    /// Adds the spell with this key to whichever potential dictionary holds it, keyed by the
    /// spell's own id; Dictionary.Add throws if that id is already present. potentialSpells and
    /// spellsToResearch are left as they are.
    /// </summary>
    public void AddSpell(int key)
    {
        if (SpellManager.tacticalSpellDictionary.ContainsKey(key))
        {
            this.potentialCombatSpells.Add(SpellManager.tacticalSpellDictionary[key].id, SpellManager.tacticalSpellDictionary[key]);
        }

        if (SpellManager.strategicSpellDictionary.ContainsKey(key))
        {
            this.potentialWorldSpells.Add(SpellManager.strategicSpellDictionary[key].id, SpellManager.strategicSpellDictionary[key]);
        }
    }

    /// <summary>
    /// Like SpellLoadingLaterOverride, but removes researched ids before merging and rebuilds
    /// spellsToResearch from the result.
    /// </summary>
    public void ReloadSpellsToResearch()
    {
        this.potentialCombatSpells =
            Singleton<SpellManager>.Me.LoadPotentialTacticalSpells(this.tiers, SpellManager.tacticalSpellDictionary);
        this.potentialWorldSpells =
            Singleton<SpellManager>.Me.LoadPotentialStrategicSpells(this.tiers, SpellManager.strategicSpellDictionary);
        RemoveResearchedSpells(potentialCombatSpells);
        RemoveResearchedSpells(potentialWorldSpells);
        this.potentialSpells = Singleton<SpellManager>.Me.LoadAllPotentialSpells(this.potentialCombatSpells,
            this.potentialWorldSpells, this.isControledByPlayer);
        SpellManager.GetCleanedPotentialSpells(this.potentialSpells, this.tacticalSpellbook, this.strategicSpellbook);
        this.spellsToResearch =
            Singleton<SpellManager>.Me.LoadSpellToResearch(this.potentialSpells, this.spellsToResearch, this.ResearchPoints);
    }

    /// <summary>
    /// Removes each researched id that is present; the two overloads differ only in value type.
    /// </summary>
    public void RemoveResearchedSpells(Dictionary<int, TacticalSpell> spells)
    {
        foreach (int key in this.researchedSpells)
        {
            if (spells.ContainsKey(key))
            {
                spells.Remove(key);
            }
        }
    }

    public void RemoveResearchedSpells(Dictionary<int, StrategicSpell> spells)
    {
        foreach (int key in this.researchedSpells)
        {
            if (spells.ContainsKey(key))
            {
                spells.Remove(key);
            }
        }
    }

    /// <summary>
    /// Points both spellbooks at the shared spell dictionaries themselves, not copies, removes
    /// those ids from the potential kinds, stops research and adds 10000 mana.
    /// </summary>
    public void LearnAllAvailableSpells()
    {
        this.tacticalSpellbook = SpellManager.tacticalSpellDictionary;
        this.strategicSpellbook = SpellManager.strategicSpellDictionary;
        foreach (KeyValuePair<int, TacticalSpell> current in tacticalSpellbook)
        {
            this.potentialCombatSpells.Remove(current.Key);
        }

        foreach (KeyValuePair<int, StrategicSpell> current in strategicSpellbook)
        {
            this.potentialWorldSpells.Remove(current.Key);
        }

        this.currentlyResearchedSpell = null;
        this.spellsToResearch.Clear();
        this.manaCrystals += 10000f;
    }

    /// <summary>
    /// The player message reads the spellsToResearch entry, so it runs before that entry is
    /// removed, and currentlyResearchedSpell must be set. The spell moves into the spellbook of its
    /// kind, where Add throws if the id is already there; the research list is then rebuilt and the
    /// current research cleared.
    /// </summary>
    public void LearnCurrentSpell()
    {
        if (isControledByPlayer)
        {
            WorldGUI.infoMessagesManager.CreateNewMessage_Spell(this.spellsToResearch[this.currentlyResearchedSpell.id],
                InfoMessageEnum.RESEARCH, "researched", this);
            if (this.isControledByPlayer)
            {
                StatsAndAchievements.UnlockAchievement("RESEARCH_SPELL");
            }
        }
        this.researchedSpells.Add(this.currentlyResearchedSpell.id);
        this.potentialSpells.Remove(this.currentlyResearchedSpell.id);
        this.spellsToResearch.Remove(this.currentlyResearchedSpell.id);
        if (this.potentialCombatSpells.ContainsKey(this.currentlyResearchedSpell.id))
        {
            this.tacticalSpellbook.Add(this.currentlyResearchedSpell.id,
                this.potentialCombatSpells[this.currentlyResearchedSpell.id]);
            this.potentialCombatSpells.Remove(this.currentlyResearchedSpell.id);
        }

        if (this.potentialWorldSpells.ContainsKey(this.currentlyResearchedSpell.id))
        {
            this.strategicSpellbook.Add(this.currentlyResearchedSpell.id,
                this.potentialWorldSpells[this.currentlyResearchedSpell.id]);
            this.potentialWorldSpells.Remove(this.currentlyResearchedSpell.id);
        }

        this.spellsToResearch =
            Singleton<SpellManager>.Me.LoadSpellToResearch(this.potentialSpells, this.spellsToResearch, this.ResearchPoints);
        if (isControledByPlayer && spellsToResearch.Count == 0)
        {
            StatsAndAchievements.UnlockAchievement("RESEARCH_ALL");
        }

        this.currentlyResearchedSpell = null;
    }

    /// <summary>
    /// GetRandomSpellReward returns -1 when there is nothing to give.
    /// </summary>
    public void RandomSpellReward()
    {
        int spellID = Singleton<SpellManager>.Me.GetRandomSpellReward(this.potentialSpells, this.ResearchPoints);
        if (spellID == -1)
        {
            return;
        }

        ReceiveSpell(spellID);
    }

    /// <summary>
    /// Grants a spell outside research: moves it into the spellbook of its kind, drops it from
    /// research (clearing the current research if it was this spell), records it as researched and
    /// removes it from every potential dictionary before reloading the research list.
    /// </summary>
    public void ReceiveSpell(int spellID)
    {
        if (this.potentialCombatSpells.ContainsKey(spellID))
        {
            this.tacticalSpellbook.Add(spellID, this.potentialCombatSpells[spellID]);
            this.potentialCombatSpells.Remove(spellID);
        }

        if (this.potentialWorldSpells.ContainsKey(spellID))
        {
            this.strategicSpellbook.Add(spellID, this.potentialWorldSpells[spellID]);
            this.potentialWorldSpells.Remove(spellID);
        }

        if (this.spellsToResearch.ContainsKey(spellID))
        {
            if (this.currentlyResearchedSpell != null && this.currentlyResearchedSpell.id == spellID)
            {
                this.currentlyResearchedSpell = null;
            }

            this.spellsToResearch.Remove(spellID);
        }

        this.researchedSpells.Add(spellID);

        if (this.potentialSpells.ContainsKey(spellID))
        {
            this.potentialSpells.Remove(spellID);
            if (this.potentialCombatSpells.ContainsKey(spellID))
            {
                this.potentialCombatSpells.Remove(spellID);
            }

            if (this.potentialWorldSpells.ContainsKey(spellID))
            {
                this.potentialWorldSpells.Remove(spellID);
            }
        }

        this.spellsToResearch =
            Singleton<SpellManager>.Me.LoadSpellToResearch(this.potentialSpells, this.spellsToResearch, this.ResearchPoints);
    }

    /// <summary>
    /// Drops killed containers from the global city, unit and tile lists only, without applying
    /// effects.
    /// </summary>
    public void RefreshGEs()
    {
        for (int i = globalCityEnchantments.Count; i > 0; i--)
        {
            if (globalCityEnchantments[i-1].killMe)
            {
                globalCityEnchantments.RemoveAt(i-1);
            }
        }
        
        for (int i = globalUnitEnchantments.Count; i > 0; i--)
        {
            if (globalUnitEnchantments[i-1].killMe)
            {
                globalUnitEnchantments.RemoveAt(i-1);
            }
        }
        
        for (int i = globalTileEnchantments.Count; i > 0; i--)
        {
            if (globalTileEnchantments[i-1].killMe)
            {
                globalTileEnchantments.RemoveAt(i-1);
            }
        }
    }

    /// <summary>
    /// Zero-based rank of this lord by strength among all sorcerers, 0 being strongest; IndexOf
    /// gives -1 if the lord is not in that list. Each lord's strength is recomputed with its build
    /// queue head group, which also refreshes each cached value.
    /// </summary>
    public int StrengthPlace
    {
        get
        {
            List<WorldSorcererLord> sortedBySorcererStrength = WorldTurnManager.SorcerersAll.OrderByDescending(s => s.GetSorcererStrength(WorldAI.majorArmyTypesPlusGarrison, true, false)).ToList();
            return sortedBySorcererStrength.IndexOf(this);
        }
    }

    float lastCachedLordStrength;

    /// <summary>
    /// Returns the value stored by the last call of the overload below, 0 before any call.
    /// </summary>
    public float GetSorcererStrength()
    {
        return lastCachedLordStrength;
    }
    
    /// <summary>
    /// Sums unit strength over the build queues and the armies, filtered by AI army type; player
    /// lords ignore the filter. fullQueue counts every unit entry of each queue; otherwise only
    /// entries sharing the head entry's AIID, and only when the head builds a unit. Queued units
    /// are rated through fake units made by WorldArmyManager at the city tile.
    /// </summary>
    public float GetSorcererStrength(List<AIArmyType> armiesTypes, bool withBuildQueue, bool fullQueue = false)
    {
        if (this.isControledByPlayer)
        {
            armiesTypes = null;
        }

        float sorcererStrength = 0f;

        if (withBuildQueue)
        {
            foreach (WFCity city in cities)
            {
                if (city.buildQueue.Count == 0)
                {
                    continue;
                }
            
                if (fullQueue)
                {
                    foreach (WFCityBuildQueueEntry entry in city.buildQueue.Where(en => en.unit != null))
                    {
                        if (armiesTypes != null && armiesTypes.Contains(entry.AIArmyType) == false)
                        {
                            continue;
                        }
                        sorcererStrength +=
                            Singleton<WorldArmyManager>.Me.CreateFakeUnit(entry.unit, city.tile, this)
                                .GetUnitStrength(false);
                    }
                }
                else if (city.buildQueue[0].unit != null)
                {
                    int AIID = city.buildQueue[0].AIID;
                    foreach (WFCityBuildQueueEntry entry in city.buildQueue.Where(en => en.unit != null && en.AIID == AIID))
                    {
                        if (armiesTypes != null && armiesTypes.Contains(entry.AIArmyType) == false)
                        {
                            continue;
                        }
                        sorcererStrength +=
                            Singleton<WorldArmyManager>.Me.CreateFakeUnit(entry.unit, city.tile, this)
                                .GetUnitStrength(false);
                    }
                }
            }
        }

        // The queue part is stored first and the armies are added to the cached field itself, so
        // the cache holds the full total.
        lastCachedLordStrength = sorcererStrength;

        for (int i = 0; i < this.armies.Count; i++)
        {
            if (armiesTypes != null && armiesTypes.Contains(this.armies[i].AIStats.Type) == false)
            {
                continue;
            }
            lastCachedLordStrength += this.armies[i].GetArmyStrength();
        }

        return lastCachedLordStrength;
    }

    /// <summary>
    /// Adds research straight to the currentlyResearchedSpell object and learns it once
    /// ManaResearchCost is reached; does nothing when no spell is being researched.
    /// </summary>
    public void AddResearchToCurrentSpell(int amount)
    {
        if (this.currentlyResearchedSpell != null)
        {
            this.currentlyResearchedSpell.currentResearchCost += amount;
            if (this.currentlyResearchedSpell.currentResearchCost >= this.currentlyResearchedSpell.ManaResearchCost)
            {
                this.LearnCurrentSpell();
            }
        }
    }

    /// <summary>
    /// Same self-assignment as in OnTurnStart, research first; each setter only recomputes on its
    /// first pass.
    /// </summary>
    public void RefreshWithNewPower()
    {
        this.PowerResearchDesignation = this.powerResearchDesignation;
        this.PowerManaDesignation = this.powerManaDesignation;
        this.PowerSpellcraftDesignation = this.powerSpellcraftDesignation;
    }

    /// <summary>
    /// The key must be present, as the indexer throws otherwise; the entry is removed once its
    /// count reaches 0 or below.
    /// </summary>
    public void CleanupScrolls(int key)
    {
        this.scrolls[key]--;
        if (this.scrolls[key] <= 0)
        {
            this.scrolls.Remove(key);
        }
    }

    /// <summary>
    /// Picks a random key of spellsToResearch and looks up that entry's id in potentialSpells,
    /// which must hold it; with an empty list nothing changes.
    /// </summary>
    public void StartRandomResearch()
    {
        if (this.spellsToResearch.Count == 0)
        {
            return;
        }

        int rand = UnityEngine.Random.Range(0, this.spellsToResearch.Count);
        rand = this.spellsToResearch.Keys.ElementAt(rand);
        this.currentlyResearchedSpell = this.potentialSpells[(this.spellsToResearch[rand]).id];
    }

    public void StartCastingRandomSpell()
    {
        // A banished lord only prepares spell 390, and not at all once a clone of it is stored;
        // the spellbook lookup throws if that id is absent.
        if (this.banished)
        {
            if (this.storedSpells.Any(a => a.id == 390))
            {
                return;
            }

            this.currentlyCastSpell = this.strategicSpellbook[390].Clone();
            return;
        }

        // Below 100 mana no spell is chosen.
        if (this.manaCrystals < 100f)
        {
            return;
        }
        Dictionary<int, StrategicSpell> potentialSpells = new Dictionary<int, StrategicSpell>();
        foreach (KeyValuePair<int, StrategicSpell> pair in this.strategicSpellbook)
        {
            // A global spell already active in the city, node, unit or player lists is skipped;
            // tile lists are not checked.
            if (pair.Value.isGlobal)
            {
                if (this.globalCityEnchantments.Any(a => a.spell.id == pair.Value.id))
                {
                    continue;
                }
                if (this.globalNodeEnchantments.Any(a => a.spell.id == pair.Value.id))
                {
                    continue;
                }
                if (this.globalUnitEnchantments.Any(a => a.spell.id == pair.Value.id))
                {
                    continue;
                }
                if (this.globalPlayerEnchantments.Any(a => a.spell.id == pair.Value.id))
                {
                    continue;
                }
            }

            worldTargetEnum target = pair.Value.target;
            // Only spells with one of these targets are eligible.
            if (target == worldTargetEnum.AllCities || target == worldTargetEnum.AllMyCities || target == worldTargetEnum.AllMyUnits || target == worldTargetEnum.AllOtherCities || target == worldTargetEnum.AllOtherUnits || target == worldTargetEnum.AllUnits || target == worldTargetEnum.AllUnitsOnPlane || target == worldTargetEnum.Caster || target == worldTargetEnum.OnePlane || target == worldTargetEnum.City || target == worldTargetEnum.FriendlyCity || target == worldTargetEnum.EnemyCity || target == worldTargetEnum.FriendlyUnit || target == worldTargetEnum.EnemyUnit)
            {
                potentialSpells.Add(pair.Key, pair.Value);
            }
        }

        // Draws at random; a spell already in storedSpells is removed from the pool and another
        // drawn, until one is found or the pool is empty, in which case nothing is cast.
        if (potentialSpells.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, potentialSpells.Count);
            if (this.storedSpells.Where(a => a.id == potentialSpells.Values.ElementAt(rand).id).Count() == 0)
            {
                this.currentlyCastSpell = potentialSpells.Values.ElementAt(rand).Clone();
            }
            else
            {
                potentialSpells.Remove(potentialSpells.Values.ElementAt(rand).id);
                while (true)
                {
                    if (potentialSpells.Count == 0)
                    {
                        break;
                    }

                    rand = UnityEngine.Random.Range(0, potentialSpells.Count);
                    if (this.storedSpells.Where(a => a.id == potentialSpells.Values.ElementAt(rand).id)
                            .Count() == 0)
                    {
                        this.currentlyCastSpell = potentialSpells.Values.ElementAt(rand).Clone();
                        break;
                    }

                    potentialSpells.Remove(potentialSpells.Values.ElementAt(rand).id);
                }
            }
        }
    }

    /// <summary>
    /// Adds a clone of each tier 0 spell of the ARCANE circle to the strategic spellbook; Add
    /// throws if one is already there.
    /// </summary>
    public void LoadArcaneSpells()
    {
        foreach (StrategicSpell spell in SpellManager.strategicSpellDictionary.Values.Where(a => a.spellCircles.Contains(SpellCircle.ARCANE)))
        {
            if (spell.tier == 0)
            {
                this.strategicSpellbook.Add(spell.id, spell.Clone());
            }
        }
    }

    /// <summary>
    /// TotalMagicUpkeep already includes TotalEnchantmentsUpkeep, so the right side is minus the
    /// casting and crafting draw, and this is true only when there is enchantment upkeep and
    /// manaCrystalsATS is below that negative amount.
    /// </summary>
    public bool CheckEnchantmentsUpkeep()
    {
        if (this.TotalEnchantmentsUpkeep > 0 && this.manaCrystalsATS < this.TotalEnchantmentsUpkeep - TotalMagicUpkeep)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts fresh lists for each plane's type, fills in cities whose CapturedBy is this lord,
    /// then files each army under its plane type, which must be among the planes.
    /// </summary>
    public void RefreshArmiesAndPlanesForAI()
    {
        foreach (WorldPlaneData plane in WorldUniverse.planes)
        {
            citiesForAI[plane.type] = new List<WFCity>();
            armiesForAI[plane.type] = new List<WorldArmyData>();
            foreach (WFCity c in plane.cities)
            {
                if (c.CapturedBy == this)
                {
                    citiesForAI[plane.type].Add(c);
                }
            }
        }

        foreach (WorldArmyData a in this.armies)
        {
            armiesForAI[a.Plane.type].Add(a);
        }
    }

    /// <summary>
    /// Rebuilds unit enchantment containers from save data. Each spell is cloned from the
    /// dictionary by id and linked back to its container; each saved target gets an empty clone
    /// appended to its defaultStrategicSpells, the effects whose localID was saved load their state
    /// onto that unit, and the clone is stored as that unit's managed spell.
    /// </summary>
    public void LoadUnitEnchantments(List<SavedUnitEnchantmentContainer> suec)
    {
        List<WorldUnitData> effects = new List<WorldUnitData>();
        foreach (SavedUnitEnchantmentContainer savedGE in suec)
        {
            GlobalUnitEnchantmentContainer globalUnitEnchantmentContainer = new GlobalUnitEnchantmentContainer();
            globalUnitEnchantmentContainer.failedTargets = new List<WorldUnitData>(savedGE.failedTargets);
            globalUnitEnchantmentContainer.spell = SpellManager.strategicSpellDictionary[savedGE.spellID].Clone();
            globalUnitEnchantmentContainer.spell.container = globalUnitEnchantmentContainer;
            globalUnitEnchantmentContainer.spell.DC = savedGE.DC;
            globalUnitEnchantmentContainer.isTemporary = savedGE.isTemporary;
            globalUnitEnchantmentContainer.owner = this;

            List<int> effectsIDs = new List<int>();
            foreach (SingleManagedUnitEnchantment unit in savedGE.managedSpells)
            {
                StrategicSpell emptyClone = globalUnitEnchantmentContainer.spell.EmptyClone();
                emptyClone.spellPositionOnUnit = unit.spellPositionOnUnit;
                unit.unit.defaultStrategicSpells.Add(emptyClone);
                effects.Add(unit.unit);
                // effectsIDs is reused for each target, so it is cleared first.
                effectsIDs.Clear();
                foreach (EfectLocalID_SavedEffectPair efp in unit.savedSpells)
                {
                    effectsIDs.Add(efp.localID);
                }
                foreach (SpellEffect effect in globalUnitEnchantmentContainer.spell.effects)
                {
                    if (effectsIDs.Contains(effect.localID))
                    {
                        effect.strategicSpellParent = emptyClone;
                        // Find returns the saved pair with this localID; the Contains check above
                        // means one exists.
                        effect.Load(unit.unit, unit.savedSpells.Find(a => a.localID == effect.localID).savedEffect);
                    }
                }
                globalUnitEnchantmentContainer.managedSpells[unit.unit] = emptyClone;
            }
            // Temporary containers get their saved duration back.
            if (globalUnitEnchantmentContainer.isTemporary)
            {
                globalUnitEnchantmentContainer.spell.duration = savedGE.duration;
                this.temporaryUnitEnchantments.Add(globalUnitEnchantmentContainer);
            }
            else
            {
                this.globalUnitEnchantments.Add(globalUnitEnchantmentContainer);
            }
        }

        // Each affected unit is sorted once by saved position, restoring the saved order after the
        // appends.
        effects = effects.Distinct().ToList();
        foreach (WorldUnitData u in effects)
        {
            u.defaultStrategicSpells = u.defaultStrategicSpells.OrderBy(a => a.spellPositionOnUnit).ToList();
        }
    }

    /// <summary>
    /// Same rebuild for lord enchantments, with clones appended to each lord's spellsAffectingLord.
    /// </summary>
    public void LoadLordEnchantments(List<SavedLordEnchantmentContainer> slec)
    {
        List<WorldSorcererLord> effects = new List<WorldSorcererLord>();
        foreach (SavedLordEnchantmentContainer savedGE in slec)
        {
            GlobalPlayerEnchantmentContainer globalPlayerEnchantmentContainer = new GlobalPlayerEnchantmentContainer();
            globalPlayerEnchantmentContainer.failedTargets = new List<WorldSorcererLord>(savedGE.failedTargets);
            globalPlayerEnchantmentContainer.spell = SpellManager.strategicSpellDictionary[savedGE.spellID].Clone();
            globalPlayerEnchantmentContainer.spell.DC = savedGE.DC;
            globalPlayerEnchantmentContainer.spell.container = globalPlayerEnchantmentContainer;
            globalPlayerEnchantmentContainer.isTemporary = savedGE.isTemporary;
            globalPlayerEnchantmentContainer.owner = this;

            List<int> effectsIDs = new List<int>();
            foreach (SingleManagedLordEnchantment lord in savedGE.managedSpells)
            {
                StrategicSpell emptyClone = globalPlayerEnchantmentContainer.spell.EmptyClone();
                emptyClone.spellPositionOnUnit = lord.spellPositionOnLord;
                lord.lord.spellsAffectingLord.Add(emptyClone);
                effects.Add(lord.lord);
                effectsIDs.Clear();
                foreach (EfectLocalID_SavedEffectPair efp in lord.savedSpells)
                {
                    effectsIDs.Add(efp.localID);
                }
                foreach (SpellEffect effect in globalPlayerEnchantmentContainer.spell.effects)
                {
                    if (effectsIDs.Contains(effect.localID))
                    {
                        effect.strategicSpellParent = emptyClone;
                        effect.Load(lord.lord, lord.savedSpells.Find(a => a.localID == effect.localID).savedEffect);
                    }
                }
                globalPlayerEnchantmentContainer.managedSpells[lord.lord] = emptyClone;
            }
            if (globalPlayerEnchantmentContainer.isTemporary)
            {
                globalPlayerEnchantmentContainer.spell.duration = savedGE.duration;
                this.temporaryPlayerEnchantments.Add(globalPlayerEnchantmentContainer);
            }
            else
            {
                this.globalPlayerEnchantments.Add(globalPlayerEnchantmentContainer);
            }
        }

        effects = effects.Distinct().ToList();
        foreach (WorldSorcererLord u in effects)
        {
            u.spellsAffectingLord = u.spellsAffectingLord.OrderBy(a => a.spellPositionOnUnit).ToList();
        }
    }
    
    /// <summary>
    /// Same rebuild for node enchantments, with clones appended to each node's activeSpells.
    /// </summary>
    public void LoadNodeEnchantments(List<SavedNodeEnchantmentContainer> snec)
    {
        List<WFNode> effects = new List<WFNode>();
        foreach (SavedNodeEnchantmentContainer savedGE in snec)
        {
            GlobalNodeEnchantmentContainer globalNodeEnchantmentContainer = new GlobalNodeEnchantmentContainer();
            globalNodeEnchantmentContainer.failedTargets = new List<WFNode>(savedGE.failedTargets);
            globalNodeEnchantmentContainer.spell = SpellManager.strategicSpellDictionary[savedGE.spellID].Clone();
            globalNodeEnchantmentContainer.spell.DC = savedGE.DC;
            globalNodeEnchantmentContainer.isTemporary = savedGE.isTemporary;
            globalNodeEnchantmentContainer.spell.container = globalNodeEnchantmentContainer;
            globalNodeEnchantmentContainer.owner = this;

            List<int> effectsIDs = new List<int>();
            foreach (SingleManagedNodeEnchantment node in savedGE.managedSpells)
            {
                StrategicSpell emptyClone = globalNodeEnchantmentContainer.spell.EmptyClone();
                emptyClone.spellPositionOnUnit = node.spellPosition;
                node.node.activeSpells.Add(emptyClone);
                effects.Add(node.node);
                effectsIDs.Clear();
                foreach (EfectLocalID_SavedEffectPair efp in node.savedSpells)
                {
                    effectsIDs.Add(efp.localID);
                }
                foreach (SpellEffect effect in globalNodeEnchantmentContainer.spell.effects)
                {
                    if (effectsIDs.Contains(effect.localID))
                    {
                        effect.strategicSpellParent = emptyClone;
                        effect.Load(node.node, node.savedSpells.Find(a => a.localID == effect.localID).savedEffect);
                    }
                }
                globalNodeEnchantmentContainer.managedSpells[node.node] = emptyClone;
            }
            if (globalNodeEnchantmentContainer.isTemporary)
            {
                globalNodeEnchantmentContainer.spell.duration = savedGE.duration;
                this.temporaryNodeEnchantments.Add(globalNodeEnchantmentContainer);
            }
            else
            {
                this.globalNodeEnchantments.Add(globalNodeEnchantmentContainer);
            }
        }

        effects = effects.Distinct().ToList();
        foreach (WFNode n in effects)
        {
            n.activeSpells = n.activeSpells.OrderBy(a => a.spellPositionOnUnit).ToList();
        }
    }

    /// <summary>
    /// Same rebuild for city enchantments; here each empty clone is also given the container.
    /// </summary>
    public void LoadCityEnchantments(List<SavedCityEnchantmentContainer> snec)
    {
        List<WFCity> effects = new List<WFCity>();
        foreach (SavedCityEnchantmentContainer savedGE in snec)
        {
            GlobalCityEnchantmentContainer globalCityEnchantmentContainer = new GlobalCityEnchantmentContainer();
            globalCityEnchantmentContainer.failedTargets = new List<WFCity>(savedGE.failedTargets);
            globalCityEnchantmentContainer.spell = SpellManager.strategicSpellDictionary[savedGE.spellID].Clone();
            globalCityEnchantmentContainer.spell.DC = savedGE.DC;
            globalCityEnchantmentContainer.isTemporary = savedGE.isTemporary;
            globalCityEnchantmentContainer.spell.container = globalCityEnchantmentContainer;
            globalCityEnchantmentContainer.owner = this;

            List<int> effectsIDs = new List<int>();
            foreach (SingleManagedCityEnchantment city in savedGE.managedSpells)
            {
                StrategicSpell emptyClone = globalCityEnchantmentContainer.spell.EmptyClone();
                emptyClone.spellPositionOnUnit = city.spellPosition;
                emptyClone.container = globalCityEnchantmentContainer;
                city.city.activeSpells.Add(emptyClone);
                effects.Add(city.city);
                effectsIDs.Clear();
                foreach (EfectLocalID_SavedEffectPair efp in city.savedSpells)
                {
                    effectsIDs.Add(efp.localID);
                }
                foreach (SpellEffect effect in globalCityEnchantmentContainer.spell.effects)
                {
                    if (effectsIDs.Contains(effect.localID))
                    {
                        effect.strategicSpellParent = emptyClone;
                        effect.Load(city.city, city.savedSpells.Find(a => a.localID == effect.localID).savedEffect);
                    }
                }
                globalCityEnchantmentContainer.managedSpells[city.city] = emptyClone;
            }
            if (globalCityEnchantmentContainer.isTemporary)
            {
                globalCityEnchantmentContainer.spell.duration = savedGE.duration;
                this.temporaryCityEnchantments.Add(globalCityEnchantmentContainer);
            }
            else
            {
                this.globalCityEnchantments.Add(globalCityEnchantmentContainer);
            }
        }

        effects = effects.Distinct().ToList();
        foreach (WFCity c in effects)
        {
            c.activeSpells = c.activeSpells.OrderBy(a => a.spellPositionOnUnit).ToList();
        }
    }
    
    /// <summary>
    /// Same rebuild for tile enchantments, also setting the container on each empty clone.
    /// </summary>
    public void LoadTileEnchantments(List<SavedTileEnchantmentContainer> snec)
    {
        List<WorldTileData> effects = new List<WorldTileData>();
        foreach (SavedTileEnchantmentContainer savedGE in snec)
        {
            GlobalTileEnchantmentContainer globalTileEnchantmentContainer = new GlobalTileEnchantmentContainer();
            globalTileEnchantmentContainer.failedTargets = new List<WorldTileData>(savedGE.failedTargets);
            globalTileEnchantmentContainer.spell = SpellManager.strategicSpellDictionary[savedGE.spellID].Clone();
            globalTileEnchantmentContainer.spell.DC = savedGE.DC;
            globalTileEnchantmentContainer.isTemporary = savedGE.isTemporary;
            globalTileEnchantmentContainer.spell.container = globalTileEnchantmentContainer;
            globalTileEnchantmentContainer.owner = this;

            List<int> effectsIDs = new List<int>();
            foreach (SingleManagedTileEnchantment tile in savedGE.managedSpells)
            {
                StrategicSpell emptyClone = globalTileEnchantmentContainer.spell.EmptyClone();
                emptyClone.container = globalTileEnchantmentContainer;
                emptyClone.spellPositionOnUnit = tile.spellPositionOnUnit;
                effects.Add(tile.tile);
                tile.tile.activeSpells.Add(emptyClone);
                effectsIDs.Clear();
                foreach (EfectLocalID_SavedEffectPair efp in tile.savedSpells)
                {
                    effectsIDs.Add(efp.localID);
                }
                foreach (SpellEffect effect in globalTileEnchantmentContainer.spell.effects)
                {
                    if (effectsIDs.Contains(effect.localID))
                    {
                        effect.strategicSpellParent = emptyClone;
                        effect.Load(tile.tile, tile.savedSpells.Find(a => a.localID == effect.localID).savedEffect);
                        effect.strategicSpellParent = emptyClone;
                    }
                }
                globalTileEnchantmentContainer.managedSpells[tile.tile] = emptyClone;
            }
            if (globalTileEnchantmentContainer.isTemporary)
            {
                globalTileEnchantmentContainer.spell.duration = savedGE.duration;
                this.temporaryTileEnchantments.Add(globalTileEnchantmentContainer);
            }
            else
            {
                this.globalTileEnchantments.Add(globalTileEnchantmentContainer);
            }
        }

        effects = effects.Distinct().ToList();
        foreach (WorldTileData t in effects) { t.activeSpells = t.activeSpells.OrderBy(a => a.spellPositionOnUnit).ToList(); }
    }

    /// <summary>
    /// Restores active events: each saved id indexes the event manager's possibleEvents, and a
    /// clone gets the saved cities, duration, choice and a link to the preset.
    /// </summary>
    public void LoadActiveEvents(List<SavedEvent> savedEvents)
    {
        foreach (SavedEvent savedEvent in savedEvents)
        {
            BaseRandomEvent eventPreset = WorldGlobal.eventManager.possibleEvents[savedEvent.id].Clone();
            eventPreset.affectedCities = new List<WFCity>(savedEvent.affectedCities);
            // durationType 0 maps to constant and any other value to random.
            eventPreset.durationType = (savedEvent.durationType == 0) ? EventDurationRandomnessEnum.constant : EventDurationRandomnessEnum.random;
            eventPreset.finalDuration = savedEvent.durationValue;
            eventPreset.interruptChance = savedEvent.durationValue;
            eventPreset.choice = savedEvent.choice;
            eventPreset.originalEvent = WorldGlobal.eventManager.possibleEvents[savedEvent.id];
            activeEvents.Add(eventPreset);
            int k = 0;
            // k steps through savedEffects once per effect of the chosen action, and each affected
            // city loads the same saved entry; with no saved effects each loads from an empty
            // array.
            foreach (BaseEventEffect effect in eventPreset.eventAction[savedEvent.choice].actionEffects.Items)
            {
                foreach (WFCity c in eventPreset.affectedCities)
                {
                    if (savedEvent.savedEffects.Count == 0)
                    {
                        effect.Load(new string[0], c);
                        continue;
                    }
                    effect.Load(savedEvent.savedEffects[k], c);
                }
                k++;
            }
        }

        // A second pass disables every event in the same family as a restored one, moving them
        // from possibleEvents into disabledLocalEvents; families are matched with Equals.
        foreach (SavedEvent savedEvent in savedEvents)
        {
            BaseRandomEvent eventPreset = WorldGlobal.eventManager.possibleEvents[savedEvent.id];
            if (eventPreset.eventFamily != null)
            {
                List<BaseRandomEvent> toRemove =
                    this.possibleEvents.Where(a => a.eventFamily != null && a.eventFamily.Equals(eventPreset.eventFamily)).ToList();
                this.disabledLocalEvents.AddRange(toRemove);
                foreach (BaseRandomEvent ev in toRemove)
                {
                    this.possibleEvents.Remove(ev);
                }
            }
        }
    }
}
