using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class StrategicSpell : GeneralSpell
{
    /// <remarks/>
    [System.NonSerialized]
    [System.Xml.Serialization.XmlElementAttribute("FarSight", typeof(FarSightEffect))]
    [System.Xml.Serialization.XmlElementAttribute("FactionFlagChangeValue", typeof(FactionFlagChangeValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("EnchantedWeapon", typeof(EnchantedWeaponEffect))]
    [System.Xml.Serialization.XmlElementAttribute("EnchantRoad", typeof(EnchantRoadEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Earthquake", typeof(EarthquakeEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Drought", typeof(DroughtEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DrainMana", typeof(DrainManaEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DomainofStorms", typeof(DomainofStormsEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DispelGE", typeof(DispelGEEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DispelArea", typeof(DispelAreaEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Dispel", typeof(DispelEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DisableResource", typeof(DisableResourceEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Haunt", typeof(HauntEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MaxLevel", typeof(MaxLevelEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MeteorStorm", typeof(MeteorStormEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MoveCapital", typeof(MoveCapitalEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MoveSummoningCircle", typeof(MoveSummoningCircleEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MovementPointModifier", typeof(MovementPointModifierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MovementPointSet", typeof(MovementPointSetEffect))]
    [System.Xml.Serialization.XmlElementAttribute("MovementPointsMultiplier", typeof(MovementPointsMultiplierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ManaLoss", typeof(ManaLossEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Majesty", typeof(MajestyEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LowerRaiseTerrain", typeof(LowerRaiseTerrainEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LordResearchMultiplier", typeof(LordResearchMultiplierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LordLocalFlagSet", typeof(LordLocalFlagSetValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LordLocalFlagChange", typeof(LordLocalFlagChangeValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LordGoldMultiplier", typeof(LordGoldMultiplierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LifeTap", typeof(LifeTapEffect))]
    [System.Xml.Serialization.XmlElementAttribute("FoundCity", typeof(FoundCityEffect))]
    [System.Xml.Serialization.XmlElementAttribute("FullHeal", typeof(FullHealEffect))]
    [System.Xml.Serialization.XmlElementAttribute("GaiasBlessing", typeof(GaiasBlessingEffect))]
    [System.Xml.Serialization.XmlElementAttribute("HypnoticFlame", typeof(HypnoticFlameEffect))]
    [System.Xml.Serialization.XmlElementAttribute("NatureAwareness", typeof(NatureAwarenessEffect))]
    [System.Xml.Serialization.XmlElementAttribute("NodePowerModifier", typeof(NodePowerModifierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("NodePowerOverride", typeof(NodePowerOverrideEffect))]
    [System.Xml.Serialization.XmlElementAttribute("OnCreateBuff", typeof(OnCreateBuffEffect))]
    [System.Xml.Serialization.XmlElementAttribute("OngoingDamage", typeof(OngoingAreaDamageEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Immobilize", typeof(ImmobilizeEffect))]
    [System.Xml.Serialization.XmlElementAttribute("IncreaseSpellcraft", typeof(IncreaseSpellcraftEffect))]
    [System.Xml.Serialization.XmlElementAttribute("InterruptCasting", typeof(InterruptCastingEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Kill", typeof(KillEffect))]
    [System.Xml.Serialization.XmlElementAttribute("KillPopulation", typeof(KillPopulationEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ViewRangeMultiplier", typeof(ViewRangeMultiplierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("PermanentCityCombatEnchantment", typeof(PermanentCityCombatEnchantmentEffect))]
    [System.Xml.Serialization.XmlElementAttribute("PermanentCombatEnchantment", typeof(PermanentCombatEnchantmentEffect))]
    [System.Xml.Serialization.XmlElementAttribute("PlaneLocalFlagChangeValue", typeof(PlaneLocalFlagChangeValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Portal", typeof(PortalEffect))]
    [System.Xml.Serialization.XmlElementAttribute("PurifyTile", typeof(PurifyTileEffect))]
    [System.Xml.Serialization.XmlElementAttribute("RandomBuff", typeof(RandomBuffEffect))]
    [System.Xml.Serialization.XmlElementAttribute("RecallToSummoningCircle", typeof(RecallToSummoningCircleEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Reflect", typeof(ReflectDamageEffect))]
    [System.Xml.Serialization.XmlElementAttribute("KillPopulationMinMax", typeof(KillPopulationMinMaxEffect))]
    [System.Xml.Serialization.XmlElementAttribute("RerollResearch", typeof(RerollResearchEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ResearchLoss", typeof(ResearchLossEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ResetProduction", typeof(ResetProductionEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ResurrectHero", typeof(ResurrectHeroEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ViewRangeBonus", typeof(ViewRangeBonusEffect))]
    [System.Xml.Serialization.XmlElementAttribute("UnitUpkeepModifier", typeof(UnitUpkeepModifierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("UnitLocalFlagSetValue", typeof(UnitLocalFlagSetValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("GlobalFlagChangeValue", typeof(GlobalFlagChangeValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SavageWeather", typeof(SavageWeatherEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Scrying", typeof(ScryingEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ShacklesofIce", typeof(ShacklesofIceEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ShatterEnch", typeof(ShatterEnchEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SpellLock", typeof(SpellLockEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Spellbinding", typeof(SpellbindingEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SpellcraftLoss", typeof(SpellcraftLossEffect))]
    [System.Xml.Serialization.XmlElementAttribute("UnitLocalFlagChangeValue", typeof(UnitLocalFlagChangeValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Transformation", typeof(TransformationEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SpellofDomination", typeof(SpellofDominationEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SpellofReturn", typeof(SpellofReturnEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SummonChampion", typeof(SummonChampionEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DisableAbility", typeof(DisableAbilityEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DestroySiphon", typeof(DestroySiphonEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DestroyRoad", typeof(DestroyRoadEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DestroyBuilding", typeof(DestroyBuildingEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DamageStrategicAOE", typeof(DamageStrategicAOEEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DamageOverTime", typeof(DamageOverTimeEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DamageMultiplier", typeof(DamageMultiplierEffect))]
    [System.Xml.Serialization.XmlElementAttribute("DamageBonus", typeof(DamageBonusEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SummonHero", typeof(SummonHeroEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Damage", typeof(DamageEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CreateVolcano", typeof(CreateVolcanoEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CreateResource", typeof(CreateResourceEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CorruptTile", typeof(CorruptTileEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CorruptPlane", typeof(CorruptPlaneEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CorruptAtmosphere", typeof(CorruptAtmosphereEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Consecration", typeof(ConsecrationEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ConquerCity", typeof(ConquerCityEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Confusion", typeof(ConfusionEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ClearFOW", typeof(ClearFOWEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CleanNegativeSpells", typeof(CleanNegativeSpellsEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Summoning", typeof(SummoningEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Tornado", typeof(TornadoEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CityLocalFlagSetValue", typeof(CityLocalFlagSetValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CityLocalFlagChangeValue", typeof(CityLocalFlagChangeValueEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CityGuardian", typeof(CityGuardianEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CharmPerson", typeof(CharmPersonEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ChaosMastery", typeof(ChaosMasteryEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ChaosChannels", typeof(ChaosChannelsEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ChangeType", typeof(ChangeTypeEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ChangeLuck", typeof(ChangeLuckEffect))]
    [System.Xml.Serialization.XmlElementAttribute("TendrilsofDespair", typeof(TendrilsofDespairEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ChangeCityRange", typeof(ChangeCityRangeEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CastSpell", typeof(ActAsDifferentSpellEffect))]
    [System.Xml.Serialization.XmlElementAttribute("CEGeneric", typeof(CEGeneric))]
    [System.Xml.Serialization.XmlElementAttribute("BuffAttributes", typeof(BuffAttributesEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Brainwash", typeof(BrainwashEffect))]
    [System.Xml.Serialization.XmlElementAttribute("BoostMineral", typeof(BoostMineralEffect))]
    [System.Xml.Serialization.XmlElementAttribute("BonusPerVolcano", typeof(BonusPerVolcanoEffect))]
    [System.Xml.Serialization.XmlElementAttribute("BonusPerUniqueTerrain", typeof(BonusPerUniqueTerrainEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Terramorfing", typeof(TerramorfingEffect))]
    [System.Xml.Serialization.XmlElementAttribute("TileIncomeBuff", typeof(TileIncomeBuffEffect))]
    [System.Xml.Serialization.XmlElementAttribute("BlockGateway", typeof(BlockGatewayEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Blink", typeof(BlinkEffect))]
    [System.Xml.Serialization.XmlElementAttribute("BasicUnitForPoulation", typeof(BasicUnitForPoulationEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Armageddon", typeof(ArmageddonEffect))]
    [System.Xml.Serialization.XmlElementAttribute("ArcaneParasite", typeof(ArcaneParasiteEffect))]
    [System.Xml.Serialization.XmlElementAttribute("AddFame", typeof(AddFameEffect))]
    [System.Xml.Serialization.XmlElementAttribute("AddDeathGaze", typeof(AddDeathGazeEffect))]
    [System.Xml.Serialization.XmlElementAttribute("AddActiveAbility", typeof(AddActiveAbilityEffect))]
    [System.Xml.Serialization.XmlElementAttribute("AddAbility", typeof(AddAbilityEffect))]
    [System.Xml.Serialization.XmlElementAttribute("SacrificePopulationAndBoostProduction", typeof(SacrificePopulationAndBoostProductionEffect))]
    [System.Xml.Serialization.XmlElementAttribute("GreatUnsummoning", typeof(GreatUnsummoningEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Regeneration", typeof(RegenerationEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LevelUp", typeof(LevelUpEffect))]
    [System.Xml.Serialization.XmlElementAttribute("TerramorfingChance", typeof(TerramorfingChanceEffect))]
    [System.Xml.Serialization.XmlElementAttribute("Teleport", typeof(TeleportEffect))]
    [System.Xml.Serialization.XmlElementAttribute("NaturalHealingModifier", typeof(NaturalHealingModifierEffect))]
    public SpellEffect[] Items;

    /// <remarks/>
    public SpellAreaOfEffect spellAOE;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool spellAOESpecified;

    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool isGlobal;

    /// <remarks/>
    public worldTargetEnum target;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("requiredTileType")]
    public WorldTileType[] requiredTileType;

    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    public int diplomacyModifier;

    /// <remarks/>
    public bool waitForRemoval;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool waitForRemovalSpecified;

    /// <remarks/>
    public float cityGoldEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityGoldEffectivenessSpecified;

    /// <remarks/>
    public float cityPopulationEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityPopulationEffectivenessSpecified;

    /// <remarks/>
    public float cityNEEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityNEEffectivenessSpecified;

    /// <remarks/>
    public float cityProductionEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityProductionEffectivenessSpecified;

    /// <remarks/>
    public float cityReligiousEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityReligiousEffectivenessSpecified;

    /// <remarks/>
    public float cityResearchEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityResearchEffectivenessSpecified;

    /// <remarks/>
    public float cityResourceEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityResourceEffectivenessSpecified;

    /// <remarks/>
    public float cityUnrestEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityUnrestEffectivenessSpecified;

    /// <remarks/>
    public float cityFoodEffectiveness;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool cityFoodEffectivenessSpecified;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public GlobalEnchantmentContainer container;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public WorldTileData targetTile;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int spellPositionOnUnit;

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int spellAIEffectivenessModifier;

    public StrategicSpell()
    {
        this.isGlobal = false;
        this.diplomacyModifier = 0;
    }

    public int ModifiedCastingCost
    {
        get
        {
            WorldSorcererLord wizard = WorldTurnManager.currentFaction as WorldSorcererLord;
            float discountMultipler = 1;
            float discountFlat = 0;

            if (wizard.disciplines.Contains(DisciplineEnum.Channeler))
            {
                discountFlat = Constants.DisciplineConsts.disciplineChannelerDiscount;
            }
            if (descriptors.Contains(descriptorType.Summon) && wizard.disciplines.Contains(DisciplineEnum.Summoner))
            {
                discountMultipler -= Constants.DisciplineConsts.disciplineSummonerDiscount;
            }
            if (descriptors.Contains(descriptorType.MindAffecting) && wizard.disciplines.Contains(DisciplineEnum.Hypnotist))
            {
                discountMultipler -= Constants.DisciplineConsts.disciplineHypnotistDiscount;
            }
            if (descriptors.Contains(descriptorType.Enchant) && wizard.disciplines.Contains(DisciplineEnum.Enchanter))
            {
                discountMultipler -= Constants.DisciplineConsts.disciplineEnchanterDiscount;
            }
            if (WorldGlobal.flags[14] > 0)
            {
                if(spellCircles.Contains(SpellCircle.LIFE))
                    discountMultipler += 0.5f;
            }
            
            discountMultipler += wizard.flags[5]/100f;
          

            foreach (SpellCircle spellSchool in spellCircles)
            {
                if (wizard.masteries[ (int)(spellSchool)])
                {
                    discountMultipler -= 0.15f;
                }
            }

            int overLoadManaCost = 0;
            if (increaseManaCost > 0)
            {
                overLoadManaCost = increaseManaCost * overloadCount;
            }

            return (int)((manaCastCost + overLoadManaCost) * (discountMultipler - discountFlat));
        }
    }

	public IEnumerator Cast(WorldTileData targetTile)
    {
        if (!GetTargetLegality(targetTile))
        {
            yield break;
        }
        Logger.Log("spellcasting: " + spellName, WorldGlobal.ai);
        List<WorldTileData> tiles = new List<WorldTileData>();
        tiles.Add(targetTile);
        switch (this.spellAOE)
        {
            case SpellAreaOfEffect.A3x3:
                tiles.AddRange(targetTile.Neighbours8);
                break;
        }


        switch (target)
        {
            case worldTargetEnum.Army:
            case worldTargetEnum.Gateway:
            case worldTargetEnum.SolidTerrain:
                if (infinite)
                {

                    GlobalTileEnchantmentContainer gtec = new GlobalTileEnchantmentContainer(tiles, this, false);
                    gtec.FirstCast();
                }
                else
                {
                    GlobalTileEnchantmentContainer gtec = new GlobalTileEnchantmentContainer(tiles, this);
                    gtec.FirstCast();
                }
                break;
            case worldTargetEnum.AOEArmies:
                StrategicSpell spell = WorldGlobal.currentSpell.Clone();
                SpellManager.Me.StartCoroutine(SpellManager.ApplyVisual(spell.spellVisualType, targetTile, spell));
                SpellManager.ignoreVisuals = true;
                for (int i = tiles.Count - 1; i >= 0; i--)
                {
                    if (tiles[i].army != null)
                    {
                        for (int x = tiles[i].army.units.Count - 1; x >= 0; x--)
                        {
                            WorldGlobal.me.StartCoroutine(spell.Cast(tiles[i].army.units[x]));
                        }
                    }
                }
                WorldGlobal.me.StartCoroutine(SpellManager.RestoreVisualStatus());
                SpellManager.ignoreVisuals = false;
                break;
        }
        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            StatsAndAchievements.UnlockAchievement("CAST_SPELL");
            StatsAndAchievements.UpdateStat("SPELLS", 1, id, false, StatsAndAchievements.GetAchievement("SPELLS_ALL", StatsAndAchievements.allSpellsMask));
            WorldTurnManager.currentFaction.castAnySpell = true;
            WorldTurnManager.currentFaction.castedStrategicSpells++;
            if (WorldTurnManager.currentFaction.castedStrategicSpells > 2 && WorldTurnManager.turnCounter == 1)
            {
                StatsAndAchievements.UnlockAchievement("FAST_CAST");
            }
        }
        yield break;
    }

	public IEnumerator Cast(WorldUnitData unit)
    {
       
        if (!CanTarget(unit, WorldTurnManager.currentFaction))
        {
            yield break;
        }
        Logger.Log("spellcasting: " + spellName, WorldGlobal.ai);
        
        List<WorldUnitData> units = new List<WorldUnitData>();
        units.Add(unit);
        if (infinite)
        {

            GlobalUnitEnchantmentContainer guec = new GlobalUnitEnchantmentContainer(units, this, false);
            guec.FirstCast();
        }
        else
        {
            GlobalUnitEnchantmentContainer guec = new GlobalUnitEnchantmentContainer(units, this);
            guec.FirstCast();
        }
        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            if (id < 9000)
            {
                StatsAndAchievements.UnlockAchievement("CAST_SPELL");
                StatsAndAchievements.UpdateStat("SPELLS", 1, id, false, StatsAndAchievements.GetAchievement("SPELLS_ALL", StatsAndAchievements.allSpellsMask));
                if (unit.id == 153 && id == 288)
                {
                    StatsAndAchievements.UnlockAchievement("HOLY_ELEMENTAL");
                }
            }
            WorldTurnManager.currentFaction.castAnySpell = true;
            WorldTurnManager.currentFaction.castedStrategicSpells++;
            if (id < 9000)
            {
                if (WorldTurnManager.currentFaction.castedStrategicSpells > 2 && WorldTurnManager.turnCounter == 1)
                {
                    StatsAndAchievements.UnlockAchievement("FAST_CAST");
                }
                if (unit.defaultStrategicSpells.Count(sp => sp.descriptors.Contains(descriptorType.Enchant)) >= 5)
                {
                    StatsAndAchievements.UnlockAchievement("PIMP_UNIT");
                }
            }
        }
		
		if (WorldGUI.armyInfo.selectedMainUnit != null && WorldGUI.armyInfo.selectedMainUnit.unit != null)
		{
			WorldGUI.armyInfo.ShowArmyInfo(WorldGUI.armyInfo.selectedMainUnit.unit.army);
		}
	
        yield break;
	}
	
	public IEnumerator Cast(WorldSorcererLord targetLord)
    {
        Logger.Log("spellcasting: " + spellName, WorldGlobal.ai);

            List<WorldSorcererLord> lords = new List<WorldSorcererLord>();
            lords.Add(targetLord);
            if (infinite)
            {

                GlobalPlayerEnchantmentContainer gpec = new GlobalPlayerEnchantmentContainer(lords, this, false);
                gpec.FirstCast();
            }
            else
            {
                GlobalPlayerEnchantmentContainer gpec = new GlobalPlayerEnchantmentContainer(lords, this);
                gpec.FirstCast();
            }
        
        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            StatsAndAchievements.UnlockAchievement("CAST_SPELL");
            StatsAndAchievements.UpdateStat("SPELLS", 1, id, false, StatsAndAchievements.GetAchievement("SPELLS_ALL", StatsAndAchievements.allSpellsMask));
            WorldTurnManager.currentFaction.castAnySpell = true;
            WorldTurnManager.currentFaction.castedStrategicSpells++;
            if (WorldTurnManager.currentFaction.castedStrategicSpells > 2 && WorldTurnManager.turnCounter == 1)
            {
                StatsAndAchievements.UnlockAchievement("FAST_CAST");
            }
        }
        yield break;
	}
	

	public IEnumerator Cast(WFCity targetCity)
    {
        if (targetCity == null || (targetCity != null && targetCity.tile == null))
            yield break;


        if (!GetTargetLegality(targetCity.tile))
        {
            yield break;
        }
        Logger.Log("spellcasting: " + spellName, WorldGlobal.ai);
        List<WFCity> towns = new List<WFCity>();
        towns.Add(targetCity);
        if(targetCity.localFlags[8] > 0 && character < 0 && targetCity.CapturedBy.IsSorcerer)
        {
            GlobalCityEnchantmentContainer container = ((WorldSorcererLord)targetCity.CapturedBy).globalCityEnchantments.Find(a => a.managedSpells.ContainsKey(targetCity) && a.managedSpells[targetCity].id == 293);
            ConsecrationEffect effec = container == null ? null : (ConsecrationEffect)container.managedSpells[targetCity].effects.Find(a => a.GetType() == typeof(ConsecrationEffect));
            if(effec != null && !effec.Counterspell(this, container))
            {
                towns.Remove(targetCity);
            }
        }
        if (infinite)
        {

            GlobalCityEnchantmentContainer gcec = new GlobalCityEnchantmentContainer(towns, this, false);
            gcec.FirstCast();
        }
        else
        {
            GlobalCityEnchantmentContainer gcec = new GlobalCityEnchantmentContainer(towns, this);
            gcec.FirstCast();
        }
        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            StatsAndAchievements.UnlockAchievement("CAST_SPELL");
            StatsAndAchievements.UpdateStat("SPELLS", 1, id, false, StatsAndAchievements.GetAchievement("SPELLS_ALL", StatsAndAchievements.allSpellsMask));
            WorldTurnManager.currentFaction.castAnySpell = true;
            WorldTurnManager.currentFaction.castedStrategicSpells++;
            if (WorldTurnManager.currentFaction.castedStrategicSpells > 2 && WorldTurnManager.turnCounter == 1)
            {
                StatsAndAchievements.UnlockAchievement("FAST_CAST");
            }
        }

        yield break;
	}

    public IEnumerator Cast(WFNode targetNode)
    {


        Logger.Log("spellcasting: " + spellName, WorldGlobal.ai);
        List<WFNode> nodes = new List<WFNode>();
        nodes.Add(targetNode);
        if (infinite)
        {

            GlobalNodeEnchantmentContainer gcec = new GlobalNodeEnchantmentContainer(nodes, this, false);
            gcec.FirstCast();
        }
        else
        {
            GlobalNodeEnchantmentContainer gcec = new GlobalNodeEnchantmentContainer(nodes, this);
            gcec.FirstCast();
        }
        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            StatsAndAchievements.UnlockAchievement("CAST_SPELL");
            StatsAndAchievements.UpdateStat("SPELLS", 1, id, false, StatsAndAchievements.GetAchievement("SPELLS_ALL", StatsAndAchievements.allSpellsMask));
            WorldTurnManager.currentFaction.castAnySpell = true;
            WorldTurnManager.currentFaction.castedStrategicSpells++;
            if (WorldTurnManager.currentFaction.castedStrategicSpells > 2 && WorldTurnManager.turnCounter == 1)
            {
                StatsAndAchievements.UnlockAchievement("FAST_CAST");
            }
        }
        yield break;
    }

    public int CalculateSpellDC()
    {
        int resultDC = 10;// (10 + spell-level + spellcaster’s relevant ability modifier
        resultDC += tier;
        resultDC += dcBonus;
        resultDC += ((WorldTurnManager.currentFaction as WorldSorcererLord).spellcraft) / Constants.Other.spellcraftDCModifier;
        return resultDC;
    }

    public SpellResolutionInformation PrepareSpellInformation()
    {
        SpellResolutionInformation spellInformation = new SpellResolutionInformation();
        spellInformation.SpellName = this.spellName;
        spellInformation.CasterLevel = 1;
        spellInformation.ResistanceAllowed = allowsSpellResistance;
        spellInformation.SavingThrowAllowed = allowsSavingThrow;
        spellInformation.ApplicableSavingThrow = savingThrowTypes;
        if (WorldGlobal.abilityCaster == null)
        {
            if (BattleGlobal.isBattleNow)
            {
                if (BattleTurnControl.currentFaction.IsSorcerer)
                {
                    spellInformation.SpellDC = 10 + (BattleTurnControl.currentFaction as WorldSorcererLord).spellcraft / 100 + tier;//calculation of spell DC
                    foreach (SpellCircle spellSchool in spellCircles)
                    {
                        if ((BattleTurnControl.currentFaction as WorldSorcererLord).masteries[(int)(spellSchool)])
                        {
                            spellInformation.SpellDC += 1;
                        }
                    }
                }
                else
                {
                    spellInformation.SpellDC = 10;
                }

                if (descriptors.Contains(descriptorType.MindAffecting) && BattleTurnControl.currentFaction.IsSorcerer && (BattleTurnControl.currentFaction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Hypnotist))
                {
                    spellInformation.SpellDC += Constants.DisciplineConsts.disciplineHypnotistDCBonus;
                }
            }
            else
            {
                if (WorldTurnManager.currentFaction.IsSorcerer)
                {
                    spellInformation.SpellDC = SpellManager.GetStrategicSpellDC(this, WorldTurnManager.currentFaction as WorldSorcererLord);
                }
                else
                {
                    spellInformation.SpellDC = 10;
                }
            }

        }
        else
        {
            spellInformation.SpellDC = 10 + WorldGlobal.abilityCaster.stats.CalculateUnitSpellDC(WorldGlobal.abilityCaster.stats) + tier;//if it is ability we use its CL as mod for spellDC
        }
        spellInformation.SpellDC += dcBonus;
        spellInformation.SpellDC += spellDC;
        spellInformation.Negates = false;
        spellInformation.descriptors = this.descriptors;


        return spellInformation;
    }

    public void RemoveSpell(WorldUnitData unit)
    {
        foreach (var effect in effects)
        {
            effect.Remove(unit);
        }
        killMe = true;
    }
    public StrategicSpell Clone()
    {
        StrategicSpell spell = new StrategicSpell();
        spell.effects = new List<SpellEffect>(this.effects);
        for (int i = 0; i < effects.Count; i++)
        {
            spell.effects[i] = this.effects[i].Clone();
            spell.effects[i].added = this.effects[i].added;
        }
        spell.isBeingCast = false;
        spell.allowsSavingThrow = allowsSavingThrow;
        spell.manaCastCost = manaCastCost;
        spell.totalCastCost = totalCastCost;
        if (descriptors != null)
        {
            spell.descriptors = this.descriptors;
        }
        else
        {
            spell.descriptors = new descriptorType[] { };
        }

        spell.duration = duration;
        spell.icon = icon;
        spell.customAtlasNumber = customAtlasNumber;
        spell.increaseManaCost = increaseManaCost;
        spell.manaResearchCost = manaResearchCost;
        spell.manaUpkeepCost = manaUpkeepCost;
        spell.overloadCount = overloadCount;
        spell.overloadEffect = overloadEffect;
        spell.savingThrowTypes = savingThrowTypes;
        spell.totalCastCost = totalCastCost;
        spell.spellCircles = spellCircles;
        spell.spellDC = spellDC;
        spell.spellName = spellName;
        spell.spellVisualID = spellVisualID;
        spell.spellVisualType = spellVisualType;
        spell.tier = tier;
        spell.target = target;
        spell.overloadCount = overloadCount;
        spell.DC = DC;
        spell.infinite = infinite;
        spell.abilityRestriction = this.abilityRestriction;
        spell.spellAOE = this.spellAOE;
        spell.container = this.container;
        spell.id = id;
        spell.hidden = this.hidden;
        spell.isGlobal = this.isGlobal;
        spell.character = this.character;
        spell.diplomacyModifier = this.diplomacyModifier;
        spell.dcBonus = this.dcBonus;
        spell.requiredTileType = this.requiredTileType;
        spell.cityFoodEffectiveness = this.cityFoodEffectiveness;
        spell.cityGoldEffectiveness = this.cityGoldEffectiveness;
        spell.cityNEEffectiveness = this.cityNEEffectiveness;
        spell.cityPopulationEffectiveness = this.cityPopulationEffectiveness;
        spell.cityProductionEffectiveness = this.cityProductionEffectiveness;
        spell.cityReligiousEffectiveness = this.cityReligiousEffectiveness;
        spell.cityResearchEffectiveness = this.cityResearchEffectiveness;
        spell.cityResourceEffectiveness = this.cityResourceEffectiveness;
        spell.cityUnrestEffectiveness = this.cityUnrestEffectiveness;
        spell.waitForRemoval = this.waitForRemoval;
        return spell;
    }

    public StrategicSpell EmptyClone()
    {
        StrategicSpell spell = new StrategicSpell();
        spell.effects = new List<SpellEffect>();
        spell.allowsSavingThrow = allowsSavingThrow;
        spell.manaCastCost = manaCastCost;
        spell.totalCastCost = totalCastCost;
        if (descriptors != null)
        {
            spell.descriptors = this.descriptors;
        }
        else
        {
            spell.descriptors = new descriptorType[] { };
        }

        spell.duration = duration;
        spell.icon = icon;
        spell.customAtlasNumber = customAtlasNumber;
        spell.increaseManaCost = increaseManaCost;
        spell.manaResearchCost = manaResearchCost;
        spell.manaUpkeepCost = manaUpkeepCost;
        spell.overloadCount = overloadCount;
        spell.overloadEffect = overloadEffect;
        spell.savingThrowTypes = savingThrowTypes;
        spell.spellCircles = this.spellCircles;
        spell.spellDC = spellDC;
        spell.spellName = spellName;
        spell.totalCastCost = totalCastCost;
        spell.spellVisualID = this.spellVisualID;
        spell.spellVisualType = this.spellVisualType;
        spell.tier = tier;
        spell.DC = DC;
        spell.infinite = infinite;
        spell.abilityRestriction = this.abilityRestriction;
        spell.container = this.container;
        spell.id = id;
        spell.hidden = this.hidden;
        spell.isGlobal = this.isGlobal;
        spell.target = this.target;
        spell.character = this.character;
        spell.diplomacyModifier = this.diplomacyModifier;
        spell.dcBonus = this.dcBonus;
        spell.requiredTileType = this.requiredTileType;
        spell.cityFoodEffectiveness = this.cityFoodEffectiveness;
        spell.cityGoldEffectiveness = this.cityGoldEffectiveness;
        spell.cityNEEffectiveness = this.cityNEEffectiveness;
        spell.cityPopulationEffectiveness = this.cityPopulationEffectiveness;
        spell.cityProductionEffectiveness = this.cityProductionEffectiveness;
        spell.cityReligiousEffectiveness = this.cityReligiousEffectiveness;
        spell.cityResearchEffectiveness = this.cityResearchEffectiveness;
        spell.cityResourceEffectiveness = this.cityResourceEffectiveness;
        spell.cityUnrestEffectiveness = this.cityUnrestEffectiveness;
        spell.waitForRemoval = this.waitForRemoval;
        return spell;
    }

    public void ApplyEffects(WorldUnitData data)
    {
        for (int i = effects.Count; i > 0; i--)
        {
            WorldArmyManager.Me.StartCoroutine(effects[i - 1].Apply(data, D20SpellEngine.ResolveSpell(data.stats, PrepareSpellInformation())));
        }
    }
    public void ApplyEffects(WorldTileData data)
    {
        foreach (var item in effects)
        {
            WorldArmyManager.Me.StartCoroutine(item.Apply(data));
        }
    }
    public void ApplyEffects(WorldSorcererLord data)
    {
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            WorldArmyManager.Me.StartCoroutine(effects[i].Apply(data));
        }
    }
    public void ApplyEffects(WFCity data)
    {
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            WorldArmyManager.Me.StartCoroutine(effects[i].Apply(data, new SpellResolutionResults()));
        }
    }

    public override void RemoveSpell(WorldTileData tile)
    {
        foreach (var effect in effects)
        {
            effect.Remove(tile);
        }
        killMe = true;
    }
    public void DisableSpell()
    {
        foreach (var effect in effects)
        {
            effect.Disable(effect.worldUnitTarget);
        }
        isDisabled = true;
    }
    public void RestoreSpell()
    {
        foreach (var effect in effects)
        {
            effect.Restore(effect.worldUnitTarget);
        }
        isDisabled = false;
    }

    public override void GetSpellDescription(SpellDescription desc, bool isCasting, bool isAbility = false)
    {
        if (!isCasting)
        {
            desc.castingCostText.transform.parent.gameObject.SetActive(true);
            desc.castingCostText.key = "spellDescription_castingCost";
            desc.castingCostText.Localize();
            desc.castingCostValue.text = ModifiedCastingCost.ToString();
            FitThreeLabels(desc.castingCostText, desc.castingCostSeparator, desc.castingCostValue);
        }
        else
        {
            desc.castingCostText.transform.parent.gameObject.SetActive(false);
        }
        if (overloadEffect != null)
        {
            if (overloadEffect.Length > 0 && increaseManaCost > 0)
            {
                desc.infuseCostText.transform.parent.gameObject.SetActive(true);
                desc.infuseCostText.key = "spellDescription_infusionCost";
                desc.infuseCostText.Localize();
                desc.infuseCostValue.text = (increaseManaCost).ToString();
                FitThreeLabels(desc.infuseCostText, desc.infuseEffectSeparator, desc.infuseCostValue);
                desc.infuseEffectText.key = "spellDescription_infusionEffect";
                desc.infuseEffectText.Localize();
                bool flag = true;
                string infuseString = string.Empty;
                foreach (var infuse in this.overloadEffect)
                {
                    if (!flag)
                    {
                        infuseString += ", ";
                    }
                    infuseString += infuse.ToString();
                    flag = false;
                }
                desc.infuseEffectValue.text = infuseString;
                FitThreeLabels(desc.infuseEffectText, desc.infuseEffectSeparator, desc.infuseEffectValue);
            }
            else
            {
                desc.infuseCostText.transform.parent.gameObject.SetActive(false);
                desc.infuseEffectValue.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            desc.infuseCostText.transform.parent.gameObject.SetActive(false);
            desc.infuseEffectValue.transform.parent.gameObject.SetActive(false);
        }

        if (duration > 0 && !infinite)
        {
            desc.durationText.transform.parent.gameObject.SetActive(true);
            desc.durationText.key = "spellDescription_duration";
            desc.durationText.Localize();
            desc.durationValue.text = duration.ToString();
            FitThreeLabels(desc.durationText, desc.durationSeparator, desc.durationValue);
        }
        else
        {
            desc.durationText.transform.parent.gameObject.SetActive(false);
        }

        desc.spellResistanceText.transform.parent.gameObject.SetActive(true);
        desc.spellResistanceText.key = "spellDescription_resistance";
        desc.spellResistanceText.Localize();
        desc.spellResistanceValue.key = (allowsSpellResistance ? "spellDescription_resistanceAllow" : "spellDescription_resistanceForbid");
        desc.spellResistanceValue.Localize();

        FitThreeLabels(desc.spellResistanceText, desc.spellResistanceSeparator, desc.spellResistanceValue);

        desc.savingTypeText.gameObject.SetActive(true);
        if (allowsSavingThrow)
        {
            desc.savingTypeValue.translate = true;
            desc.savingTypeValue.key = savingThrowTypes.ToString();
            desc.savingTypeValue.Localize();
        }
        else
        {
            desc.savingTypeValue.translate = false;
            desc.savingTypeValue.text = "-";
            desc.savingEffectText.transform.parent.gameObject.SetActive(false);

        }

        desc.savingTypeText.Localize();
        FitThreeLabels(desc.savingTypeText, desc.savingTypeSeparator, desc.savingTypeValue);

        if (infinite)
        {
            desc.upkeepValue.transform.parent.gameObject.SetActive(true);
            desc.upkeepText.key = "spellDescription_upkeep";
            desc.upkeepText.Localize();
            desc.upkeepValue.text = manaUpkeepCost.ToString();
            FitThreeLabels(desc.upkeepText, desc.upkeepSeparator, desc.upkeepValue);
        }
        else
        {
            desc.upkeepValue.transform.parent.gameObject.SetActive(false);
        }

        string targetString = string.Empty;
        targetString += Localization.Localize("targetRestriction_" + (target.ToString()));
        desc.targetText.transform.parent.gameObject.SetActive(true);
        desc.targetText.key = "spellDescription_targetRestriction";
        desc.targetText.Localize();
        UILabel temp = null;
        temp = desc.targetValue;
        if (this.abilityRestriction != null)
        {
            List<abilityRestriction> included = this.abilityRestriction.Where(a => a.option == specialRestrictionSwitch.Include).ToList();
            List<abilityRestriction> excludes = this.abilityRestriction.Where(a => a.option == specialRestrictionSwitch.Exclude).ToList();
            if (included.Count > 0)
            {
                targetString += " " + Localization.Localize("targetRestriction_include");
                foreach (var item in included)
                {
                    foreach (var conditions in item.condition)
                    {
                        targetString += " " + Localization.Localize(conditions.ToString());
                    }
                }
            }
            if (excludes.Count > 0)
            {
                targetString += " " + Localization.Localize("targetRestriction_exclude");

                foreach (var item in excludes)
                {
                    foreach (var conditions in item.condition)
                    {
                        targetString += " " + Localization.Localize(conditions.ToString());
                    }
                }
            }
        }
        desc.targetValue.text = targetString;

        if (allowsSavingThrow || allowsSpellResistance)
        {
            if (desc.dcText != null)
            {
                if (SpellManager.strategicSpellDictionary.ContainsKey(id))
                {
                    desc.dcValue.text = SpellManager.GetStrategicSpellDC(this, WorldTurnManager.currentFaction as WorldSorcererLord).ToString();
                }
                else
                {
                    desc.dcText.transform.parent.gameObject.SetActive(true);
                    if (isAbility)
                    {
                        desc.dcValue.text = SpellManager.GetTacticalSpellDC(this, null, BattleUnitsMenager.selectedUnit.Stats).ToString();
                    }
                    else if (BattleGlobal.isBattleNow)
                    {
                        desc.dcValue.text = SpellManager.GetTacticalSpellDC(this, BattleTurnControl.currentFaction as WorldSorcererLord).ToString();
                    }
                    else
                    {
                        desc.dcValue.text = SpellManager.GetTacticalSpellDC(this, WorldTurnManager.currentFaction as WorldSorcererLord).ToString();
                    }
                }
                FitThreeLabels(desc.dcText, desc.dcSeparator, desc.dcValue);
            }
        }
        else
        {
            if (desc.dcText != null)
            {
                desc.dcText.transform.parent.gameObject.SetActive(false);
            }
        }
        if (isGlobal)
        {
            desc.aoeSeparator.transform.parent.gameObject.SetActive(true);
            desc.aoeValue.text = Localization.Localize("aoe_" + spellAOE.ToString());
            desc.aoeText.key = Localization.Localize("spellDescription_aoe");
            FitThreeLabels(desc.aoeText, desc.aoeSeparator, desc.aoeValue);
        }
        else
        {
            desc.aoeSeparator.transform.parent.gameObject.SetActive(false);
        }
        desc.effectText.text = Localization.Localize("spellDescription_effect");
        desc.effectValue.text = DefaultSpellEffects();
        desc.gameObject.GetComponent<UIGrid>().Reposition();
        if (temp != null)
        {
            desc.effectLabelOffset.transform.localPosition = new Vector3(0, -temp.relativeSize.y * temp.transform.localScale.y, 0);
        }
        else
        {
            desc.effectLabelOffset.transform.localPosition = Vector3.zero;
        }
    }

    public void RemoveFromLord()
    {
        if (SpellManager.skipRemoval)
        {
            SpellManager.skipRemoval = false;
            return;
        }
        StrategicSpell spellR = ( WorldTurnManager.currentFaction as WorldSorcererLord).storedSpells.Find(a => a.id == this.id && a.overloadCount == this.overloadCount);
        (WorldTurnManager.currentFaction as WorldSorcererLord).storedSpells.Remove(spellR);
    }

    public bool CanTarget(WorldUnitData targetUnit, WorldFaction spellFaction, bool ignoreActive = false)
    {
       

        if(targetUnit.stats.localFlags[11] > 0 && descriptors.Contains(descriptorType.DirectDamage))
        {
            return false;
        }

        if (!ignoreActive) {
            if (targetUnit.defaultStrategicSpells.Any(a => a.id == this.id))
            {
                return false;
            }
        }

        bool unitRestriction = SpellManager.GetSpecialRestriction(abilityRestriction, targetUnit.stats);

        switch (target)
        {
            case worldTargetEnum.AllMyUnits:
                if (targetUnit.army.faction == spellFaction)
                {
                    return unitRestriction ? true : false;
                }
                break;
            case worldTargetEnum.AllOtherUnits:
                if (targetUnit.army.faction == spellFaction || targetUnit.army.faction == WorldGlobal.guardiansFaction)
                {
                    return false;
                }
                return unitRestriction ? true : false;
            case worldTargetEnum.AllUnits:
                if (targetUnit.army.faction == spellFaction || targetUnit.army.faction == WorldGlobal.guardiansFaction)
                {
                    return false;
                }
                return unitRestriction ? true : false;

            case worldTargetEnum.AllUnitsOnPlane:
                    if (targetUnit.army.faction == spellFaction || targetUnit.army.faction == WorldGlobal.guardiansFaction)
                    {
                        return false;
                }
                return unitRestriction ? true : false;

            case worldTargetEnum.Unit:
                return unitRestriction ? true : false;
            case worldTargetEnum.FriendlyUnit:
                return unitRestriction && targetUnit.army.faction == WorldTurnManager.currentFaction;
            case worldTargetEnum.EnemyUnit:
                return unitRestriction && targetUnit.army.faction != WorldTurnManager.currentFaction;
            case worldTargetEnum.MyArmy:
            case worldTargetEnum.OtherArmy:
            case worldTargetEnum.Army:
                return unitRestriction ? true : false;
            case worldTargetEnum.AOEArmies:
                return unitRestriction;
            case worldTargetEnum.FriendlyUnitNotHero:
                return !targetUnit.stats.IsHero && (targetUnit.army.faction == WorldTurnManager.currentFaction) && unitRestriction;
            case worldTargetEnum.EnemyUnitNotHero:
                return !targetUnit.stats.IsHero && (targetUnit.army.faction != WorldTurnManager.currentFaction) && unitRestriction;
            case worldTargetEnum.UnitNotHero:
                return !targetUnit.stats.IsHero && unitRestriction;
            case worldTargetEnum.FriendlyShip:
                return targetUnit.stats.type == UnitType.SHIP && (targetUnit.army.faction == WorldTurnManager.currentFaction) && unitRestriction;
            case worldTargetEnum.EnemyShip:
                return targetUnit.stats.type == UnitType.SHIP && (targetUnit.army.faction != WorldTurnManager.currentFaction) && unitRestriction;
            case worldTargetEnum.FriendlyHero:
                return targetUnit.stats.IsHero &&  (targetUnit.army.faction == WorldTurnManager.currentFaction) && unitRestriction ;
        }
        return false;
    }

    public bool CanTarget(WFCity targetCity, WorldFaction spellFaction)
    {
        if (targetCity == null)
            return false;
        if(targetCity.activeSpells.Any(a => a.id == id))
        {//caster cant apply same spell twice
            return false;
        }
        switch (target)
        {
            case worldTargetEnum.AllMyCities:
                if (targetCity.CapturedBy == spellFaction)
                {
                    return true;
                }
                break;
            case worldTargetEnum.AllOtherCities:
                if (targetCity.CapturedBy == spellFaction)
                {
                    return false;
                }
                return true;
            case worldTargetEnum.City:
            case worldTargetEnum.AllCities:
            case worldTargetEnum.AllCitiesOnPlane:
                return true;
            case worldTargetEnum.FriendlyCity:
                if (targetCity.CapturedBy == spellFaction)
                {
                    return true;
                }
                break;
            case worldTargetEnum.EnemyCity:
                if (targetCity.CapturedBy != spellFaction)
                {
                    return true;
                }
                break;
            case worldTargetEnum.EnemyCityNotCapital:
                if (targetCity.CapturedBy != spellFaction && !targetCity.IsCapital)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public IEnumerator OnTurnStart(WFCity city)
    {
        foreach (SpellEffect ef in effects)
        {
            SpellManager.Me.StartCoroutine(ef.OnTurnStart(city));
        }
        yield break;
    }
    public IEnumerator OnTurnStart(WorldTileData tile)
    {
        foreach (SpellEffect ef in effects)
        {
            SpellManager.Me.StartCoroutine(ef.OnTurnStart(tile));
        }
        yield break;
    }

    public bool GetTargetLegality(WorldTileData tile)
    {
        if (WorldGlobal.currentSpell == null) // some special spell casing
            return true;
        if (requiredTileType != null && requiredTileType.Length > 0)
        {
            if (!requiredTileType.Contains(tile.Type))
            {
                return false;
            }
        }

        switch (WorldGlobal.currentSpell.target)
        {
            case worldTargetEnum.Army:
                if (tile.army != null)
                {
                    if (!tile.army.units.Any(a => GetTargetLegality(a)))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            case worldTargetEnum.MyArmy:
                if (tile.army != null && WorldTurnManager.currentFaction.armies.Contains(tile.army))
                {
                    if (tile.army.units.Any(a=> a.defaultStrategicSpells.Any(b=> b.id == this.id)))
                    {
                        return false;
                    }
                    return true;
                }

                return false;
            case worldTargetEnum.OtherArmy:
                if (tile.army != null && !WorldTurnManager.currentFaction.armies.Contains(tile.army))
                {
                    if (tile.army.units.Any(a => a.defaultStrategicSpells.Any(b => b.id == this.id)))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            case worldTargetEnum.City:
                if (tile.worldFeature == null ||
                   tile.worldFeature != null && tile.worldFeature.GetType() != typeof(WFCity))
                {
                    return false;
                }
                if ((tile.worldFeature as WFCity).activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                return true;
            case worldTargetEnum.EnemyCity:
                if (tile.worldFeature == null ||
                  (tile.worldFeature != null && tile.worldFeature.GetType() != typeof(WFCity)) ||
                  WorldTurnManager.currentFaction.cities.Contains(tile.worldFeature as WFCity))
                {
                    return false;
                }
                if ((tile.worldFeature as WFCity).activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                return true;
            case worldTargetEnum.EnemyCityNotCapital:
                if (tile.worldFeature == null ||
                  (tile.worldFeature != null && tile.worldFeature.GetType() != typeof(WFCity)) ||
                  WorldTurnManager.currentFaction.cities.Contains(tile.worldFeature as WFCity))
                {
                    return false;
                }
                if ((tile.worldFeature as WFCity).activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                if ((tile.worldFeature as WFCity).IsCapital)
                {
                    return false;
                }
                return true;
            case worldTargetEnum.FriendlyCity:
                if (tile.worldFeature == null ||
                  (tile.worldFeature != null && tile.worldFeature.GetType() != typeof(WFCity)) ||
                  !WorldTurnManager.currentFaction.cities.Contains(tile.worldFeature as WFCity))
                {
                    return false;
                }
                if ((tile.worldFeature as WFCity).activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                return true;
            case worldTargetEnum.Node:
                if (tile.worldFeature == null ||
                 (tile.worldFeature != null && tile.worldFeature.GetType() != typeof(WFNode)))
                {
                    return false;
                }
                if ((tile.worldFeature as WFNode).activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                return true;
            case worldTargetEnum.Gateway:
                if (tile.worldFeature == null ||
                 (tile.worldFeature != null && tile.worldFeature.GetType() != typeof(WFGateway)))
                {
                    return false;
                }
                if ((tile.worldFeature as WFGateway).activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                return true;
            case worldTargetEnum.Tile:
                if (tile.activeSpells.Any(a => a.id == this.id))
                {
                    return false;
                }
                return true;
            case worldTargetEnum.FriendlyUnitNotHero:
            case worldTargetEnum.EnemyUnitNotHero:
            case worldTargetEnum.UnitNotHero:
            case worldTargetEnum.Unit:
            case worldTargetEnum.FriendlyUnit:
            case worldTargetEnum.EnemyUnit:
                if (tile.army == null)
                {
                    return false;
                }
                if(tile.army.units.Any(a=>GetTargetLegality(a)))
                {
                    return true;
                }
                return false;
        }

        return true;
    }

    public bool GetTargetLegality(WorldUnitData unit)
    {
        if(unit.stats.HasAbility(SpecialAbility.CharmImmunity) && descriptors.Contains(descriptorType.MindControl))
        {
            return false;
        }
        if (unit.stats.localFlags[11] > 0 && descriptors.Contains(descriptorType.DirectDamage))
        {
            return false;
        }
        if (unit.defaultStrategicSpells.Any(a => a.id == this.id))
        {
            return false;
        }
        if(unit.stats.localFlags[10] > 0 || !SpellManager.GetSpecialRestriction(this.abilityRestriction, unit.stats))
        {
            return false;
        }
        switch (target)
        {
            case worldTargetEnum.Unit:
                return true;
            case worldTargetEnum.FriendlyUnit:
                return unit.army.faction == WorldTurnManager.currentFaction;
            case worldTargetEnum.EnemyUnit:
                return unit.army.faction != WorldTurnManager.currentFaction;
        }
        return true;
    }

    public bool PassedCountermagic()
    {
        int roll = UnityEngine.Random.Range(1,21);
        if(roll > (WorldTurnManager.currentFaction as WorldSorcererLord).flags[7])
        {
            return true;
        }
        WorldGlobal.currentSpell = null;
        return false;
    }
}
