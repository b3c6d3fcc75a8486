using System;
using System.Xml.Serialization;
using UnityEngine;
using System.CodeDom.Compiler;

[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public enum eventConditionEnum
{
    constant,

    [XmlEnum(Name = "Global.Turn")]
    GlobalTurn,

    [XmlEnum(Name = "Global.Planes")]
    GlobalPlanes,

    [XmlEnum(Name = "CurrentPlayer.Gold")]
    CurrentPlayerGold,

    [XmlEnum(Name = "CurrentPlayer.Power")]
    CurrentPlayerPower,

    [XmlEnum(Name = "CurrentPlayer.Mana")]
    CurrentPlayerMana,

    [XmlEnum(Name = "CurrentPlayer.Food")]
    CurrentPlayerFood,

    [XmlEnum(Name = "CurrentPlayer.Cities")]
    CurrentPlayerCities,

    [XmlEnum(Name = "CurrentPlayer.Armies")]
    CurrentPlayerArmies,

    [XmlEnum(Name = "CurrentPlayer.Race")]
    CurrentPlayerRace,

    [XmlEnum(Name = "CurrentPlayer.HasSpell")]
    CurrentPlayerHasSpell,

    [XmlEnum(Name = "CurrentPlayer.SpellsByCircle")]
    CurrentPlayerSpellsByCircle,

    [XmlEnum(Name = "CurrentPlayer.SpellsByTier")]
    CurrentPlayerSpellsByTier,

    [XmlEnum(Name = "CurrentPlayer.IsResearchingAnySpell")]
    CurrentPlayerIsResearchingAnySpell,

    [XmlEnum(Name = "CurrentPlayer.IsResearchingSpellName")]
    CurrentPlayerIsResearchingSpellName,

    [XmlEnum(Name = "CurrentPlayer.IsResearchingSpellTier")]
    CurrentPlayerIsResearchingSpellTier,

    [XmlEnum(Name = "CurrentPlayer.IsResearchingSpellCircle")]
    CurrentPlayerIsResearchingSpellCircle,

    [XmlEnum(Name = "CurrentPlayer.Circle")]
    CurrentPlayerCircle,

    [XmlEnum(Name = "CurrentPlayer.HasTotalTiers")]
    CurrentPlayerHasTotalTiers,

    [XmlEnum(Name = "CurrentPlayer.HasTierOfCircle")]
    CurrentPlayerHasTierOfCircle,

    [XmlEnum(Name = "CurrentPlayer.IsCastingSpellName")]
    CurrentPlayerIsCastingSpellName,

    [XmlEnum(Name = "CurrentPlayer.IsCastingSpellTier")]
    CurrentPlayerIsCastingSpellTier,

    [XmlEnum(Name = "CurrentPlayer.IsCastingSpellCircle")]
    CurrentPlayerIsCastingSpellCircle,

    [XmlEnum(Name = "CurrentPlayer.UnitsByID")]
    CurrentPlayerUnitsByID,

    [XmlEnum(Name = "CurrentPlayer.IsRecruiting")]
    CurrentPlayerIsRecruiting,

    [XmlEnum(Name = "CurrentPlayer.IsBuilding")]
    CurrentPlayerIsBuilding,

    [XmlEnum(Name = "EnemyPlayer.Gold")]
    EnemyPlayerGold,

    [XmlEnum(Name = "EnemyPlayer.Power")]
    EnemyPlayerPower,

    [XmlEnum(Name = "EnemyPlayer.Mana")]
    EnemyPlayerMana,

    [XmlEnum(Name = "EnemyPlayer.Food")]
    EnemyPlayerFood,

    [XmlEnum(Name = "EnemyPlayer.Cities")]
    EnemyPlayerCities,

    [XmlEnum(Name = "EnemyPlayer.Armies")]
    EnemyPlayerArmies,

    [XmlEnum(Name = "EnemyPlayer.Race")]
    EnemyPlayerRace,

    [XmlEnum(Name = "EnemyPlayer.SpellsByCircle")]
    EnemyPlayerSpellsByCircle,

    [XmlEnum(Name = "EnemyPlayer.HasSpell")]
    EnemyPlayerHasSpell,

    [XmlEnum(Name = "EnemyPlayer.SpellsByTier")]
    EnemyPlayerSpellsByTier,

    [XmlEnum(Name = "EnemyPlayer.IsResearchingSpellName")]
    EnemyPlayerIsResearchingSpellName,

    [XmlEnum(Name = "EnemyPlayer.IsResearchingSpellTier")]
    EnemyPlayerIsResearchingSpellTier,

    [XmlEnum(Name = "EnemyPlayer.IsResearchingSpellCircle")]
    EnemyPlayerIsResearchingSpellCircle,

    [XmlEnum(Name = "EnemyPlayer.Circle")]
    EnemyPlayerCircle,

    [XmlEnum(Name = "EnemyPlayer.HasTotalTiers")]
    EnemyPlayerHasTotalTiers,

    [XmlEnum(Name = "EnemyPlayer.HasTierOfCircle")]
    EnemyPlayerHasTierOfCircle,

    [XmlEnum(Name = "EnemyPlayer.IsCastingSpellName")]
    EnemyPlayerIsCastingSpellName,

    [XmlEnum(Name = "EnemyPlayer.IsCastingSpellTier")]
    EnemyPlayerIsCastingSpellTier,

    [XmlEnum(Name = "EnemyPlayer.IsCastingSpellCircle")]
    EnemyPlayerIsCastingSpellCircle,

    [XmlEnum(Name = "EnemyPlayer.UnitsByID")]
    EnemyPlayerUnitsByID,

    [XmlEnum(Name = "Player.Buildings")]
    PlayerBuildings,

    [XmlEnum(Name = "Enemy.Buildings")]
    EnemyBuildings,

    FlagValue,

    AvailableHeroes,

    [XmlEnum(Name = "CurrentPlayer.CanAffordAHero")]
    CurrentPlayerCanAffordAHero,

    [XmlEnum(Name = "CurrentPlayer.NumberOfHeroes")]
    CurrentPlayerNumberOfHeroes,

    [XmlEnum(Name = "CurrentPlayer.Fame")]
    CurrentPlayerFame,

    [XmlEnum(Name = "CurrentPlayer.HasCityOnPlane")]
    CurrentPlayerHasCityOnPlane,

    [XmlEnum(Name = "CurrentPlayer.HasCityWithUnrest")]
    CurrentPlayerHasCityWithUnrest,

    [XmlEnum(Name = "CurrentPlayer.HasGlobalEnchantment")]
    CurrentPlayerHasGlobalEnchantment,

    [XmlEnum(Name = "CurrentPlayer.CitiesForFlora")]
    CurrentPlayerCitiesForFlora,

    [XmlEnum(Name = "CurrentPlayer.CitiesForFauna")]
    CurrentPlayerCitiesForFauna,

    [XmlEnum(Name = "CurrentPlayer.CitiesForMineral")]
    CurrentPlayerCitiesForMineral,

    [XmlEnum(Name = "CurrentPlayer.CoastalCities")]
    CurrentPlayerCoastalCities,

    [XmlEnum(Name = "CurrentPlayer.NavalArmies")]
    CurrentPlayerNavalArmies,

    [XmlEnum(Name = "CurrentPlayer.CitiesWithCorruptedTiles")]
    CurrentPlayerCitiesWithCorruptedTiles,

    [XmlEnum(Name = "CurrentPlayer.CitiesWithUncorruptedTiles")]
    CurrentPlayerCitiesWithUncorruptedTiles,

    [XmlEnum(Name = "CurrentPlayer.NeutralCityOnExploredPlane")]
    CurrentPlayerNeutralCityOnExploredPlane,

}

[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public enum specialRestriction
{
    Undead,
    Construct,
    Summon
}

[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public enum specialRestrictionSwitch
{
    @default,
    Exclude,
    Include

}

[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public enum unitAttribute
{
    Strength,
    Dexterity,
    Constitution,
    Intelligence,
    Wisdom,
    Charisma,
    MovementPoints,
    Hit,
    ArmorClass,
    FortitudeSave,
    ReflexSave,
    WillSave,
    MaxHP,
    AllSaves,
    SpellResistance,
    FireResistance,
    FireVulnerability,
    ColdResistance,
    PiercingResistance,
    MundaneResistance,
    ElementalResistance,
    ElectricityResistance,
    AcidResistance,
    ColdVulnerability,
    PiercingVulnerability,
    MundaneVulnerability,
    ElementalVulnerability,
    ElectricityVulnerability,
    AcidVulnerability,
    HpPercentageBonus,
    PositiveEnergyResistance,
    NegativeEnergyResistance
}

[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public enum worldTargetEnum
{
    Tile,
    Unit,
    FriendlyUnit,
    EnemyUnit,
    City,
    AllPlanes,
    OnePlane,
    AllCities,
    AllCitiesOnPlane,
    AllMyCities,
    AllTargetsCities,
    AllOtherCities,
    AllMyUnits,
    AllTargetsUnits,
    AllOtherUnits,
    AllUnits,
    AllNodes,
    MyNodes,
    Node,
    OtherNodes,
    MyArmy,
    OtherArmy,
    Army,
    Caster,
    OneLord,
    AllOtherLords,
    SummoningCircle,
    UnitTeleportation,
    AllUnitsOnPlane,
    EnemyCity,
    FriendlyCity,
    FriendlyUnitNotHero,
    EnemyUnitNotHero,
    UnitNotHero,
    FriendlyShip,
    EnemyShip,
    FriendlyHero,
    EnemyCityNotCapital,
    AOEArmies,
    Gateway,
    SolidTerrain,
    Any
}

[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public enum eventOperatorEnum
{
    GREATER_THAN,
    GREATER_OR_EQUAL_THAN,
    LESS_THAN,
    LESSER_OR_EQUAL_THAN,
    EQUAL,
    NOT_EQUAL
}
