using System.Collections;
using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnCity))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnRift))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddCity))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddPopulation))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddPopulationGrowthMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddUnrest))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddReligiousBuildingMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddPowerMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddGoldMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddFoodProductionMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddProductionMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddResearchMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddGold))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddHealingRate))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddItem))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(KillCitizens))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(KillPopulation))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DestroyBuilding))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DestroyBuildings))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(MountainToVolcano))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Eruption))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(TileCorruption))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddNodePowerIncomeMultiplier))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DepleteResources))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GiveRandomItem))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpellResearched))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(CityJoinsYou))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NeutralCityJoins))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SummonHero))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnUnits))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SummonHeroPreparations))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitRecruited))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitsMovementRange))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(AddFame))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtraEvent))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageNavalUnit))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageNavalArmy))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnFlora))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnFauna))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnMineral))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnResources))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DamageUnitsInCity))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DispelEnchantment))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(EmptyEventEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherEffect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LocalFlagSetValue))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(LocalFlagChangeValue))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalFlagSetValue))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalFlagChangeValue))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(DispelGE))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(PurifyTile))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnRandomFeatureEvent))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnFeature))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(SpawnUnitsMulti))]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BaseEventEffect {

    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public System.Nullable<int> ignoreMe;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool ignoreMeSpecified;

	public virtual IEnumerator Apply(WFCity city)
	{
		yield break;
	}

	public virtual void Load(string[] saveData,WFCity target)
	{
	}

	public virtual void GlobalLoad(string[] saveData)
	{
	}

	public virtual void Remove(WFCity target)
	{
	}

	public virtual void GlobalRemove()
	{
	}

	public virtual void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
	{

	}

	public virtual IEnumerator GlobalApply()
	{
		yield break;
	}

	public virtual string EffectInfo()
	{
		return string.Empty;
	}

	public virtual string Save()
	{
		return string.Empty;
	}
}
