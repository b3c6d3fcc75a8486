/// <summary>
/// The effects of one event action (eventAction.actionEffects), in the order the events file lists
/// them; each element is named after its effect class.
/// </summary>
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public partial class eventActionActionEffects {
    
    /// <summary>
    /// Starts as an empty array rather than null, so a new instance has no effects instead of a
    /// null Items. Each XmlElementAttribute on Items maps one element name to one BaseEventEffect
    /// subclass. When reading the events file, XmlSerializer builds that subclass for an element of
    /// that name, so an AddGold element becomes an AddGold object in Items. A new effect class
    /// needs its own attribute here to be read from the file.
    /// </summary>
    private BaseEventEffect[] itemsField = new BaseEventEffect[0];
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("SpawnCity", typeof(SpawnCity))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnRift", typeof(SpawnRift))]
    [System.Xml.Serialization.XmlElementAttribute("AddCity", typeof(AddCity))]
    [System.Xml.Serialization.XmlElementAttribute("AddPopulation", typeof(AddPopulation))]
    [System.Xml.Serialization.XmlElementAttribute("AddPopulationGrowthMultiplier", typeof(AddPopulationGrowthMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddUnrest", typeof(AddUnrest))]
    [System.Xml.Serialization.XmlElementAttribute("AddReligiousBuildingMultiplier", typeof(AddReligiousBuildingMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddPowerMultiplier", typeof(AddPowerMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddGoldMultiplier", typeof(AddGoldMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddFoodProductionMultiplier", typeof(AddFoodProductionMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddProductionMultiplier", typeof(AddProductionMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddResearchMultiplier", typeof(AddResearchMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("AddGold", typeof(AddGold))]
    [System.Xml.Serialization.XmlElementAttribute("AddHealingRate", typeof(AddHealingRate))]
    [System.Xml.Serialization.XmlElementAttribute("AddItem", typeof(AddItem))]
    [System.Xml.Serialization.XmlElementAttribute("KillCitizens", typeof(KillCitizens))]
    [System.Xml.Serialization.XmlElementAttribute("KillPopulation", typeof(KillPopulation))]
    [System.Xml.Serialization.XmlElementAttribute("DestroyBuilding", typeof(DestroyBuilding))]
    [System.Xml.Serialization.XmlElementAttribute("DestroyBuildings", typeof(DestroyBuildings))]
    [System.Xml.Serialization.XmlElementAttribute("MountainToVolcano", typeof(MountainToVolcano))]
    [System.Xml.Serialization.XmlElementAttribute("Eruption", typeof(Eruption))]
    [System.Xml.Serialization.XmlElementAttribute("TileCorruption", typeof(TileCorruption))]
    [System.Xml.Serialization.XmlElementAttribute("AddNodePowerIncomeMultiplier", typeof(AddNodePowerIncomeMultiplier))]
    [System.Xml.Serialization.XmlElementAttribute("DepleteResources", typeof(DepleteResources))]
    [System.Xml.Serialization.XmlElementAttribute("GiveRandomItem", typeof(GiveRandomItem))]
    [System.Xml.Serialization.XmlElementAttribute("SpellResearched", typeof(SpellResearched))]
    [System.Xml.Serialization.XmlElementAttribute("CityJoinsYou", typeof(CityJoinsYou))]
    [System.Xml.Serialization.XmlElementAttribute("NeutralCityJoins", typeof(NeutralCityJoins))]
    [System.Xml.Serialization.XmlElementAttribute("SummonHero", typeof(SummonHero))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnUnits", typeof(SpawnUnits))]
    [System.Xml.Serialization.XmlElementAttribute("SummonHeroPreparations", typeof(SummonHeroPreparations))]
    [System.Xml.Serialization.XmlElementAttribute("UnitRecruited", typeof(UnitRecruited))]
    [System.Xml.Serialization.XmlElementAttribute("UnitsMovementRange", typeof(UnitsMovementRange))]
    [System.Xml.Serialization.XmlElementAttribute("AddFame", typeof(AddFame))]
    [System.Xml.Serialization.XmlElementAttribute("ExtraEvent", typeof(ExtraEvent))]
    [System.Xml.Serialization.XmlElementAttribute("DamageNavalUnit", typeof(DamageNavalUnit))]
    [System.Xml.Serialization.XmlElementAttribute("DamageNavalArmy", typeof(DamageNavalArmy))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnFlora", typeof(SpawnFlora))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnFauna", typeof(SpawnFauna))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnMineral", typeof(SpawnMineral))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnResources", typeof(SpawnResources))]
    [System.Xml.Serialization.XmlElementAttribute("DamageUnitsInCity", typeof(DamageUnitsInCity))]
    [System.Xml.Serialization.XmlElementAttribute("DispelEnchantment", typeof(DispelEnchantment))]
    [System.Xml.Serialization.XmlElementAttribute("EmptyEventEffect", typeof(EmptyEventEffect))]
    [System.Xml.Serialization.XmlElementAttribute("OtherEffect", typeof(OtherEffect))]
    [System.Xml.Serialization.XmlElementAttribute("LocalFlagSetValue", typeof(LocalFlagSetValue))]
    [System.Xml.Serialization.XmlElementAttribute("LocalFlagChangeValue", typeof(LocalFlagChangeValue))]
    [System.Xml.Serialization.XmlElementAttribute("GlobalFlagSetValue", typeof(GlobalFlagSetValue))]
    [System.Xml.Serialization.XmlElementAttribute("GlobalFlagChangeValue", typeof(GlobalFlagChangeValue))]
    [System.Xml.Serialization.XmlElementAttribute("DispelGE", typeof(DispelGE))]
    [System.Xml.Serialization.XmlElementAttribute("PurifyTile", typeof(PurifyTile))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnRandomFeatureEvent", typeof(SpawnRandomFeatureEvent))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnFeature", typeof(SpawnFeature))]
    [System.Xml.Serialization.XmlElementAttribute("SpawnUnitsMulti", typeof(SpawnUnitsMulti))]
    public BaseEventEffect[] Items {
        get {
            // Returns the stored array itself, not a copy, so changing an element through it
            // changes the effects every holder of this object sees.
            return this.itemsField;
        }
        set {
            // Keeps the given array as it is, with no copy and no check, so a null value makes
            // Items null.
            this.itemsField = value;
        }
    }
}
