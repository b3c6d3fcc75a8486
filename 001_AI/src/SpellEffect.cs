using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageBonusEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChangeLuckEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RecallToSummoningCircleEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitUpkeepModifierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CleanseEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GreatUnsummoningEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RegenerationEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(IncineratingCloudEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FireCleanseEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CorruptTileAbilityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ConfusionEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MinefieldEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PurifyTileAbilityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NatureAwarenessEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateResourceEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(EarthquakeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TendrilsofDespairEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(WalkingBombEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChaosChannelsEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MeteorStormEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CallLightningEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DestroyRoadEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ManaLeakEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BasicUnitForPoulationEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LifeTapEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ElementalReflectDamageEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(VortexEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddActiveAbilityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(WallScalingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TornadoEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ManaLossEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ResearchLossEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpellcraftLossEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(WrackCEEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FoundCityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TerrorEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CloneUnitEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MaxLevelEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SavageWeatherEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ReflectDamageEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TransformationEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SummonHeroEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SummonChampionEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MoveCapitalEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MoveSummoningCircleEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AttackNearestEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SwapEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(OnCreateBuffEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TeleportEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtraAttackEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DestroySiphonEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DrainManaEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(IncreaseSpellcraftEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FullHealEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ClearGlobalFOWEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RerollResearchEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpellofReturnEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ResetLevelEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DispelEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChangeCityRangeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DispelAreaEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ShatterEnchEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GatesofNullEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BonusPerUniqueTerrainEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BonusPerVolcanoEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DispelGEEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpellofDominationEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MakeInvisibleEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MoveBackEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnholySacrificeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CleanNegativeSpellsEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DomainofStormsEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DestroyBuildingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ActAsDifferentSpellEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(WindsofTerrorEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PlaneLocalFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PermanentCombatEnchantmentEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PermanentCityCombatEnchantmentEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SacrificePopulationAndBoostProductionEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ResetProductionEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AttackItselfEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SneakAbilityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(StunEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DazeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CorruptPlaneEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SummoningEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MovementPointsMultiplierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(EnchantRoadEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LordResearchMultiplierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChainDamageEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LordGoldMultiplierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(VengefulWrathEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MagicTaintEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(KillEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(KillPopulationMinMaxEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddFameEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageStrategicAOEEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(KillPopulationEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RandomBuffEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateUnitOnKillEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TerraformingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageMultiplierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DisableAbilityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddBleedingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DrainLifeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChangeTypeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ViewRangeBonusEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CityGuardianEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(OngoingAreaDamageEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageOverTimeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ViewRangeMultiplierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NodePowerModifierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CombatFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BuffAttributesEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DisableResourceEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CEGeneric))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BlinkEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CleanAllSpellsEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BoostMineralEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(InterruptCastingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ConquerCityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ArcaneParasiteEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RestoreLifeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PortalEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BrainwashEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SlowTimeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ScryingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NodePowerOverrideEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ImmobilizeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(OngoingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(HypnoticFlameEffect))]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BuildRoadEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BuildSiphonEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitLocalFlagSetValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitLocalFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CityLocalFlagSetValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NaturalHealingModifierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CityLocalFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PurifyTileEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BlockGatewayEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(HolySmiteEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpellLockEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CorruptTileEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ResurrectHeroEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateVolcanoEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(HauntEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LordLocalFlagSetValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ArmageddonEffect))]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MajestyEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TerramorfingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TerramorfingChanceEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LowerRaiseTerrainEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ShacklesofIceEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LordLocalFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FactionLocalFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddAbilityEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MovementPointSetEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ClearFOWEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MovementPointModifierEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TileIncomeBuffEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(EnchantedWeaponEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FarSightEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CharmPersonEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DoubleCriticalChanceEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddDeathGazeEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AnimateDeadEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpellbindingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DroughtEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CorruptAtmosphereEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ObstacleEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ChaosMasteryEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LevelUpEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ConsecrationEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BuffWallsEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(FactionFlagChangeValueEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CounterspellEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GaiasBlessingEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(RealmofChaosEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DisableTileEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CombatMovementPenaltyEffect))]
public class SpellEffect {
    public SavingThrowEffect savedBehaviour;

    [System.ComponentModel.DefaultValueAttribute(0)]
    public int localID;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool appliedOnce;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public float waitIfProjectile;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public VisualType visualType;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool delayed;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    private BattleTile[] targets;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    private WorldTileData[] worldTargets;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool added;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool applied;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public SpellResolutionInformation spellToResolveForLater;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public SpellAreaOfEffect aoe;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public EffectTargetEnum effectTarget;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool isOneTime;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool applyOnce;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public bool alreadyAdded;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public WorldUnitData worldUnitTarget;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public SpellResolutionResults resResults;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public StrategicSpell strategicSpellParent;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public MultiKeyContainer effectDescription = new MultiKeyContainer();

    public SpellEffect() {
        savedBehaviour = SavingThrowEffect.None;
        localID = 0;
    }

    public void StartApplying() {
        SpellManager.activeEffectCounter++;
    }

    public virtual void AutoApply(BattleTile targetTile) {
    }

    public void FinishApplying() {
        SpellManager.activeEffectCounter--;
    }

    public virtual IEnumerator CEApply(TacticalSpell originalSpell) {
        yield break;
    }

    public virtual IEnumerator CEApply(BattleTile targetTIle, TacticalSpell originalSpell) {
        yield break;
    }

    public virtual IEnumerator Apply(BattleTile targetTile) {
        yield break;
    }

    public virtual IEnumerator Apply(WFNode targetNode) {
        yield break;
    }

    public virtual IEnumerator Apply(WorldTileData targetTile) {
        yield break;
    }

    public virtual IEnumerator Apply(WFCity targetCity, SpellResolutionResults resResults) {
        yield break;
    }

    public virtual IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
        yield break;
    }

    public virtual IEnumerator Apply(WorldSorcererLord lord) {
        yield break;
    }

    public virtual IEnumerator OnTurnStart(WFCity city) {
        yield break;
    }

    public virtual IEnumerator OnTurnStart(WorldTileData tile) {
        yield break;
    }

    public virtual void Remove(BattleTile targetTile, bool unitDied = false) {
    }

    public virtual void Remove(WFNode targetNode) {
    }

    public virtual void Remove(WorldTileData targetTile) {
    }

    public virtual void Remove(WorldSorcererLord lord) {
    }

    public virtual void Remove(WorldUnitData targetUnit) {
    }

    public virtual void Remove(WFCity target) {
    }

    public virtual void Disable(WorldUnitData target) {
    }

    public virtual void Restore(WorldUnitData target) {
    }

    public virtual void CityResourceBonus(WFCity city) {
    }

    public virtual void AuraApply(BattleUnit unit) {
    }

    public virtual void AuraRemove(BattleUnit unit) {
    }

    public virtual bool AppliedEffectInfo() {
        return false;
    }

    public virtual bool AuraInfo() {
        return false;
    }

    public virtual MultiKeyContainer DefaultEffectInfo() {
        return new MultiKeyContainer();
    }

    public SpellEffect Clone() {
        SpellEffect effect = (SpellEffect)base.MemberwiseClone();
        effect.added = false;
        effect.applied = false;
        return effect;
    }

    public void AddItself(BattleUnit unit) {
        unit.currentTacticalSpells[unit.currentTacticalSpells.Count - 1].effects.Add(this);
    }

    public void AddItself(BattleTile tile) {
        tile.currentTacticalSpells[tile.currentTacticalSpells.Count - 1].effects.Add(this);
    }

    public void AddItself(WorldUnitData unit) {
        unit.defaultStrategicSpells[unit.defaultStrategicSpells.Count - 1].effects.Add(this);
    }

    public void AddItself(WFCity city) {
        city.activeSpells[city.activeSpells.Count - 1].effects.Add(this);
    }

    public void AddItself(WFNode node) {
        node.activeSpells[node.activeSpells.Count - 1].effects.Add(this);
    }

    public void AddItself(WorldSorcererLord lord) {
        lord.spellsAffectingLord[lord.spellsAffectingLord.Count - 1].effects.Add(this);
    }

    public void AddItself(WorldTileData tile) {
        tile.activeSpells[tile.activeSpells.Count - 1].effects.Add(this);
        added = true;
    }

    public virtual string GetSavingInfo() {
        return string.Empty;
    }

    public virtual string Save() {
        return string.Empty;
    }

    public virtual void Load(WorldUnitData targetUnit, List<string> saveData) {
    }

    public virtual void Load(WFCity targetCity, List<string> saveData) {
    }

    public virtual void Load(WorldSorcererLord targetLord, List<string> saveData) {
    }

    public virtual void Load(WFNode targetNode, List<string> saveData) {
    }

    public virtual void Load(WorldTileData targetTile, List<string> saveData) {
    }

    public virtual System.Collections.IEnumerator RemoveC(BattleTile targetTile, bool unitDied = false) {
        yield break;
    }
}
