using System.Collections.Generic;

/// <summary>
/// Base yields for one tile type. Incomes are whole numbers and bonuses are floats.
/// </summary>
public class WorldTileDefaultInfo
{
    public WorldTileType type;

    public int foodIncome;

    public int productionIncome;

    public int goldIncome;

    public int powerIncome;

    public int neIncome;

    public float foodBonus;

    public float productionBonus;

    public float goldBonus;

    public float powerBonus;

    public float neBonus;

    public float maxPopulation;

    public float usability;
}


/// <summary>
/// Tile values limited to certain planes and races, kept apart from the defaults.
/// </summary>
public class WorldTileCustomInfo
{
    public WorldTileType type;

    //Сюда либо true, либо множество рас
    public bool allPlane;

    public PlaneType[] planes;

    public bool allRaces;

    public FactionRace[] races;

    public int foodIncome;

    public int productionIncome;

    public int goldIncome;

    public int powerIncome;

    public int neIncome;

    public float foodBonus;

    public float productionBonus;

    public float goldBonus;

    public float powerBonus;

    public float neBonus;

    public float maxPopulation;

    public float usability;
}

/// <summary>
/// River values per race. It has no power fields, no type and no plane filter.
/// </summary>
public class RiverCustomInfo
{
    public FactionRace[] races;

    public float foodBonus;

    public float productionBonus;

    public float goldBonus;

    public float neBonus;

    public float maxPopulation;

    public float usability;
}

/// <summary>
/// Base values of a tile resource, including combat bonuses such as spell resistance, AC and hit
/// damage.
/// </summary>
public class WorldResourceDefaultInfo
{
    public WorldTileResources type;

    public int foodIncome;

    public int productionIncome;

    public int goldIncome;

    public int powerIncome;

    public int neIncome;

    public int spellResistance;

    public int acBonus;

    public int hitDamageBonus;

    public float foodBonus;

    public float productionBonus;

    public float goldBonus;

    public float powerBonus;

    public float neBonus;

    //Доблго вознаграждает
    public float populationGrowthBonus;

    public float maxPopulation;

    public float usability;

    /// <summary>
    /// No list is created here, so this stays null unless it is set.
    /// </summary>
    public List<SpecialAbility> extraAbility;
}

/// <summary>
/// Resource values limited to certain planes and races, with the same fields as the default info.
/// </summary>
public class WorldResourceCustomInfo
{
    public WorldTileResources type;

    //Сюда либо true, либо множество рас
    public bool allPlane;

    public PlaneType[] planes;

    public bool allRaces;

    public FactionRace[] races;

    public int foodIncome;

    public int productionIncome;

    public int goldIncome;

    public int powerIncome;

    public int neIncome;

    public int spellResistance;

    public int acBonus;

    public int hitDamageBonus;

    public float foodBonus;

    public float productionBonus;

    public float goldBonus;

    public float powerBonus;

    public float neBonus;

    //Доблго вознаграждает
    public float populationGrowthBonus;

    public float maxPopulation;

    public float usability;

    public List<SpecialAbility> extraAbility;
}


/// <summary>
/// Units differ between these defaults. The enlightened note reads 0.05f as 5%, but
/// disciplinePiousBonus 1f means +1% per city. Read each value's note before scaling it.
/// </summary>
public class DisciplineConsts
{
    #region Evil bonuses
    public float disciplineNecromancyChance = 0.1f; //Chance to spawn skeleton
                                                    #endregion Evil bonuses

    #region Magic bonuses
    public float disciplineChannelerDiscount = 0.05f;

    public float disciplineEnlightenedBonus = 0.05f; //Mana costs -5% in 1 region, +5% mana income
                                                     //Healer. Less healing casting for wounded men. 20% increased healing spell effectivity
    public float disciplineHealerBonus = 0.2f;

    public float disciplineLuckyBonus = 0.15f;

    //Prodigy every character that has 0 lvl on line (melee or ranged or magic damage getting lvl +3. Your units access to class spells and circle 3 spells. Every level-up brings +6% exp to next level
    public float disciplineProdigyBonus = 0.5f;

    public float disciplineSageBonus = 0.1f;

    public float disciplineSummonerDiscount = 0.1f;

    public float disciplineHypnotistDiscount = 0.25f;
    #endregion Magic bonuses

    #region Plane-specific bonuses

    #region Myrran
    //The Warlord : Civilian producing reduced by 5%, army gets 2% more damage and +2 to combat\defence
    public int disciplineWarlordBonus = 2;

    public float disciplineMerchantBonus = 1f;

    //The Mystic: Less XP for attack ( -50%), spell-users gets higher lvl faster and gain 10% more power. Give sense in late game.
    public float disciplineMysticBonus = 0.1f;
    #endregion Myrran

    #region Arcanus
    //Less mages produce food than 10% of population (digit units don`t count), 20% production bonus  from excessive mages
    public int disciplineAsceticLimit = 1000;
    #endregion Arcanus

    #region Halam
    //2% stronghold growth for barbarian nodes, main armies and units in action uses 5% more food, 5% less if you`re buying food
    public float disciplineGeologistBonus = 0.2f;
    #endregion Halam

    #region Corinth
    /// <summary>
    /// An int, unlike most discounts here, which are fractions.
    /// </summary>
    public int disciplinePurveyorDiscount = 1;
    #endregion Corinth

    #region Fantastic

    #region Arcane
    public float disciplineBattlecasterDiscount = 0.5f;

    public float disciplinePotionMasterBonus = 0.2f;

    //Faster research, 10 starting spellranks
    public float disciplineArchmageBonus = 0.5f;

    public int disciplineArchmageStartingBonus = 10;

    public float disciplineArtificerDiscount = 0.25f;

    public float disciplineEnchanterDiscount = 0.2f;
    #endregion Arcane

    public float disciplineExpansionistDiscount = 0.5f;

    public int disciplineHypnotistDCBonus = 2; //therefore it adds 5% chance
    #endregion Fantastic

    #region Nether
    public float disciplinePiousBonus = 1f; //+1% per city

    public float disciplineHereticPenalty = 0.5f;
    #endregion Nether
    #endregion Plane-specific bonuses

    #region Dark bonuses
    public float disciplinePrudePenalty = 0.5f; //less morale

    public float disciplineTyrantPenalty = 0.1f; //More unrest
                                                 //Opulent Gold income increased by 20% for your capital tile and its direct neighbors, income bonuses from goods are decreased by 10%
    public float disciplineOpulentPenalty = 0.1f;

    public float disciplineButcherPenalty = 1f; //More unrest
    #endregion Dark bonuses

    #region Other
    public float disciplinePillagerBonus = 1f;
    #endregion Other
}
/// <summary>
/// Fields without initializers start as null or 0. The rest have defaults here.
/// </summary>
public class OtherConsts
{
    public string devModePass;

    /// <summary>
    /// This stays null unless it is set.
    /// </summary>
    public List<int> availableLandCoverages;

    public List<int> defaultStartSpells;

    #region Magicacraft
    public int spellcraftDCModifier;

    public int baseSpellDC;

    public int nodeDCBonus;
    #endregion Magicacraft

    public float naturalHealing = 0.1f;

    public int eventTradewindsExtraSteps = 1;

    public float eventConjuctionBonus = 1;

    public int fastMovementBonus = 1;

    public float createUndeadChance = 0.3f;

    public int cursingTouchStat = 2;

    public int cursingTouchDC = 10;

    public int stoningTouchDC = 10;

    public int lordCreatorStartPoints = 12;
}
/// <summary>
/// The quicksilver fields start at enum value 0 and darkwoodBonus starts at 0 unless they are set.
/// </summary>
public class ResourcesConsts
{
    //Negates armour bonuses
    public AttackType quicksilverIgnoredAttackType;

    public WeaponType quicksilverIgnoredWeaponType;

    public int darkwoodBonus;

    //25 percent
    public float adamantinaCritChance = 0.25f;

    public int adamantineDamageBonus = 2;

    public int boneyardMagicRangedDamageBonus = 2;

    public int etheriumMovementPointsBonus = 1;

    public int heartstoneMundaneResistanceBonus = 5;

    public int mithrilToHitBonus = 1;

    public int mithrilMaxDexBonus = 1;
}
