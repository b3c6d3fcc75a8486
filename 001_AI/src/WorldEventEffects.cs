using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class DestroyBuildings : BaseEventEffect
{

    [System.Xml.Serialization.XmlIgnore()]
    public int finalBonus;
    [System.Xml.Serialization.XmlIgnore()]
    public List<WFCityBuilding> destroyedBuildings;

    public ValueRandomness power;

    public override IEnumerator Apply(WFCity target)
    {
        destroyedBuildings = new List<WFCityBuilding>();
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        List<WFCityBuilding> destroyableBuildings = target.buildings.Where(a => !a.underConstruction).ToList();
        int loopCounter = finalBonus;
        while (loopCounter > 0 && destroyableBuildings.Count > 0)
        {
            WFCityBuilding building = destroyableBuildings.GetRandom<WFCityBuilding>();
            destroyableBuildings.Remove(building);
            destroyedBuildings.Add(building);
            loopCounter--;
        }
        foreach (WFCityBuilding building in destroyedBuildings)
        {
            target.RemoveBuilding(building, true);
        }


        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override void Remove(WFCity target)
    {
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.args.Clear();
        if (destroyedBuildings.Count == 0)
        {
            mkc.key = "event_DestroyBuildings_desc_empty";
        }
        else
        {
            mkc.key = "event_" + this.ToString() + "_desc";
            string buildingName = string.Empty;
            for (int i = 0; i < destroyedBuildings.Count; i++)
            {
                if (i > 0)
                {
                    buildingName += ", ";
                }
                buildingName += Localization.Localize("building_" + (destroyedBuildings[i].template.buildingID).ToString());
            }
            mkc.args.Add(buildingName);
        }
        if (ev.affectedCities.Count == 1)
        {
            mkc.args.Add(ev.affectedCities[0].name);
        }
        manager.descriptions.Add(mkc);
    }
}


[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class DispelEnchantment : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    public int finalBonus;

    public ValueRandomness power;


    public override IEnumerator Apply(WFCity target)
    {
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        WorldGlobal.eventManager.currentLord.Gold += finalBonus;
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override void Remove(WFCity target)
    {
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.key = "event_" + this.ToString() + "_desc";
        mkc.args.Add(finalBonus.ToString());
        manager.descriptions.Add(mkc);
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class DispelGE : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    public bool appliedOnce;
    [System.Xml.Serialization.XmlIgnore()]
    string dispelledSpell = string.Empty;

    public override IEnumerator Apply(WFCity target)
    {
        if(!appliedOnce)
        {
            WorldSorcererLord lord = target.CapturedBy as WorldSorcererLord;
            StartDispel(lord);
        }
      
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.args.Clear();
        mkc.key = "event_DispelGE";
        mkc.args.Add(Localization.Localize(dispelledSpell));
        manager.descriptions.Add(mkc);
    }

    public override string EffectInfo()
    {
        return Localization.Localize("event_DispelGE");
    }

    public void StartDispel(WorldSorcererLord lord)
    {
        List<int> list = new List<int>() { 0, 1, 2, 3 };
        bool found = false;
        //make sure one of the four types of GE exists to be dispelled
        while (!found && list.Count > 0)
        {
            int temp = list.GetRandom();
            list.Remove(temp);
            switch (temp)
            {
                case 0:
                    if (lord.globalCityEnchantments.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        GlobalCityEnchantmentContainer gce = lord.globalCityEnchantments.GetRandom();
                        dispelledSpell = gce.spell.spellName;
                        gce.Remove();
                        lord.globalCityEnchantments.Remove(gce);
                        found = true;
                    }
                    break;
                case 1:
                    if (lord.globalUnitEnchantments.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        GlobalUnitEnchantmentContainer gue = lord.globalUnitEnchantments.GetRandom();
                        dispelledSpell = gue.spell.spellName;
                        gue.Remove();
                        lord.globalUnitEnchantments.Remove(gue);
                        found = true;
                    }
                    break;
                case 2:
                    if (lord.globalTileEnchantments.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        GlobalTileEnchantmentContainer gte = lord.globalTileEnchantments.GetRandom();
                        dispelledSpell = gte.spell.spellName;
                        gte.Remove();
                        lord.globalTileEnchantments.Remove(gte);
                        found = true;
                    }
                    break;
                case 3:
                    if (lord.globalPlayerEnchantments.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        GlobalPlayerEnchantmentContainer gpe = lord.globalPlayerEnchantments.GetRandom();
                        dispelledSpell = gpe.spell.spellName;
                        gpe.Remove();
                        lord.globalPlayerEnchantments.Remove(gpe);
                        found = true;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class EmptyEventEffect : BaseEventEffect
{
    public override IEnumerator Apply(WFCity target)
    {
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class Eruption : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    bool created;

    public override IEnumerator Apply(WFCity target)
    {
        created = false;
        bool found = false;
        int range = WorldGlobal.eventManager.currentEvent.maxRange;
        List<WorldTileData> tiles = target.tile.NeighboursXbyX(WorldGlobal.eventManager.currentEvent.maxRange).ToList();
        while (!found && tiles.Count > 0)
        {
            WorldTileData tempTile = tiles.GetRandom();
            tiles.Remove(tempTile);
            if (tempTile.worldFeature == null && tempTile.army == null && tempTile.Type == WorldTileType.MOUNTAIN)
            {
                created = true;
                found = true;
                WorldGlobal.mapGenerator.ChangeTileType(tempTile, WorldTileType.PLAIN, true, false);
                Singleton<WorldFeaturesManager>.Me.CreateFeature(tempTile, typeof(WFVolcano), false);
                Singleton<WorldFeaturesManager>.Me.AdjustPlacement(tempTile, tempTile.worldFeature);
                WorldGlobal.mapControl.RefreshPatchesGO(true);
                tempTile.resource = WorldTileResources.NONE;
                break;
            }
        }
        yield break;
    }


    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.key = "event_" + this.ToString() + "_desc";
        manager.descriptions.Add(mkc);
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class GiveRandomItem : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    public bool appliedOnce;
    [System.Xml.Serialization.XmlIgnore()]
    Item it;
    public override IEnumerator Apply(WFCity target)
    {
        if (!appliedOnce)
        {
            it = ItemManager.CreateRandomItem();
            (target.CapturedBy as WorldSorcererLord).items.Add(it);
            appliedOnce = true;
        }
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.args.Clear();
        mkc.key = "event_GiveRandomItem";
        mkc.args.Add(it.itemName);
        manager.descriptions.Add(mkc);
    }

    public override string EffectInfo()
    {
        return Localization.Localize("event_GiveRandomItem");
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class GlobalFlagChangeValue : BaseEventEffect
{
    public int flagID;
    public int flagValue;
    //if this event is revertable
    public bool revertable;
    [System.Xml.Serialization.XmlIgnore()]
    public bool appliedOnce;

    public GlobalFlagChangeValue()
    {
        this.revertable = false;
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (!appliedOnce)
        {
            WorldGlobal.flags[this.flagID] += this.flagValue;
            WorldGlobal.eventManager.canContinue = true;
            this.appliedOnce = true;
        }
        yield break;
    }

    public override IEnumerator GlobalApply()
    {
        if (!appliedOnce)
        {
            WorldGlobal.flags[this.flagID] += this.flagValue;
            WorldGlobal.eventManager.canContinue = true;
            this.appliedOnce = true;
        }
        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (this.revertable && this.appliedOnce)
        {
            WorldGlobal.flags[this.flagID] -= this.flagValue;
        }
        this.appliedOnce = false;
    }

    public override void GlobalRemove()
    {
        if (this.revertable && this.appliedOnce)
        {
            WorldGlobal.flags[this.flagID] -= this.flagValue;
        }
        this.appliedOnce = false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.args.Clear();
        mkc.key = "event_" + ((GlobalFlagsEnum)flagID).ToString();
        switch ((GlobalFlagsEnum)flagID)
        {
            case GlobalFlagsEnum.HARVEST_MOON:
                mkc.args.Add("10");
                break;
            case GlobalFlagsEnum.GLOBAL_UNREST:
                mkc.args.Add(Utils.SignAndValue(flagValue));
                break;
            case GlobalFlagsEnum.GREAT_INFUSION:
                mkc.args.Add(Utils.SignAndValue(flagValue));
                break;
            default:
                break;
        }
        manager.descriptions.Add(mkc);
    }

    public override string EffectInfo()
    {
        List<string> effects = new List<string>();
        switch ((GlobalFlagsEnum)flagID)
        {
            case GlobalFlagsEnum.HARVEST_MOON:
                effects.Add("10");
                break;
            case GlobalFlagsEnum.GLOBAL_UNREST:
                effects.Add(Utils.SignAndValue(flagValue));
                break;
            case GlobalFlagsEnum.GREAT_INFUSION:
                effects.Add(Utils.SignAndValue(flagValue));
                break;
            default:
                break;
        }
        return string.Format(Localization.Localize("event_" + ((GlobalFlagsEnum)flagID).ToString()), effects.ToArray());
    }

    public override void Load(string[] saveData, WFCity target)
    {
        if (!this.appliedOnce)
        {
            WorldGlobal.flags[this.flagID] += this.flagValue;
            this.appliedOnce = true;
        }
    }

    public override void GlobalLoad(string[] saveData)
    {
        if (!this.appliedOnce)
        {
            WorldGlobal.flags[this.flagID] += this.flagValue;
            this.appliedOnce = true;
        }
    }

    public override string Save()
    {
        return "0";
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class GlobalFlagSetValue : BaseEventEffect
{
    public int flagID;
    public int flagValue;
    [System.Xml.Serialization.XmlIgnore()]
    public bool appliedOnce;
    public bool resetWhenEventEnds;

    public GlobalFlagSetValue()
    {
        this.resetWhenEventEnds = false;
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (!appliedOnce)
        {
            WorldGlobal.flags[this.flagID] = this.flagValue;
            WorldGlobal.eventManager.canContinue = true;
            this.appliedOnce = true;
        }
        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (this.resetWhenEventEnds && this.appliedOnce)
        {
            WorldGlobal.flags[this.flagID] = 0;
        }
        this.appliedOnce = false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
    }

    public override void Load(string[] saveData, WFCity target)
    {
        WorldGlobal.flags[this.flagID] = this.flagValue;
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class KillPopulation : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    public int finalBonus;

    public ValueRandomness power;

    public override IEnumerator Apply(WFCity target)
    {
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        this.finalBonus = (int)(target.currentPopulation * (finalBonus / 100f));
        target.CurrentPopulation -= this.finalBonus;
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.args.Clear();
        if (finalBonus < 0)
        {
            mkc.key = "event_AddPopulation_desc_pos";
        }
        else
        {
            mkc.key = "event_AddPopulation_desc_neg";
        }
        if (ev.affectedCities.Count > 1)
        {
            mkc.key += "_all";
        }
        mkc.args.Add(Mathf.Abs(finalBonus).ToString());

        if (ev.affectedCities.Count == 1)
        {
            mkc.args.Add(ev.affectedCities[0].name);
        }
        manager.descriptions.Add(mkc);
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class LocalFlagChangeValue : BaseEventEffect
{
    public int flagID;
    public int flagValue;
    //if this event is revertable
    public bool revertable;
    [System.Xml.Serialization.XmlIgnore()]
    public bool appliedOnce;

    public LocalFlagChangeValue()
    {
        this.revertable = false;
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (!appliedOnce && WorldTurnManager.currentFaction.IsSorcerer)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).flags[flagID] += flagValue;
            WorldGlobal.eventManager.canContinue = true;
            this.appliedOnce = true;
        }
        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (this.revertable && this.appliedOnce && WorldTurnManager.currentFaction.IsSorcerer)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).flags[this.flagID] -= this.flagValue;
        }
        this.appliedOnce = false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
    }

    public override void Load(string[] saveData, WFCity target)
    {
        (WorldTurnManager.currentFaction as WorldSorcererLord).flags[flagID] += flagValue;
        this.appliedOnce = true;
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class LocalFlagSetValue : BaseEventEffect
{
    public int flagID;
    public int flagValue;
    [System.Xml.Serialization.XmlIgnore()]
    public bool appliedOnce;
    public bool resetWhenEventEnds;

    public LocalFlagSetValue()
    {
        this.resetWhenEventEnds = false;
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (!appliedOnce)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).flags[this.flagID] = this.flagValue;
            WorldGlobal.eventManager.canContinue = true;
            this.appliedOnce = true;
        }
        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (this.resetWhenEventEnds && this.appliedOnce)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).flags[this.flagID] = 0;
        }
        this.appliedOnce = false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
    }

    public override void Load(string[] saveData, WFCity target)
    {
        (WorldTurnManager.currentFaction as WorldSorcererLord).flags[flagID] = flagValue;
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class NeutralCityJoins : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    WorldTileResources spawnedRes;

    public override IEnumerator Apply(WFCity target)
    {
        bool found = false;
        int range = WorldGlobal.eventManager.currentEvent.maxRange;
        List<WorldTileData> tiles = target.tile.NeighboursXbyX(WorldGlobal.eventManager.currentEvent.maxRange).Where(a => a.worldFeature != null && a.worldFeature.GetType() == typeof(WFCity) && !(a.worldFeature as WFCity).CapturedBy.IsSorcerer).OrderBy(b => WorldTileData.Distance(b, target.tile)).ToList();

        while (!found && tiles.Count > 0)
        {
            WorldTileData tempTile = tiles[0];
            tiles.Remove(tempTile);
            found = true;
            WorldFaction oldOwner = (tempTile.worldFeature as WFCity).CapturedBy;
            Singleton<WorldFeaturesManager>.Me.GiveCity(tempTile.worldFeature as WFCity, WorldTurnManager.currentFaction);
            yield return Singleton<WorldCombatManager>.Me.StartCoroutine(Singleton<WorldCombatManager>.Me.CheckBanishmentAndDeactivate(oldOwner, WorldTurnManager.currentFaction));
            if (tempTile.army != null)
            {
                Singleton<WorldArmyManager>.Me.Transfer(tempTile.army, WorldTurnManager.currentFaction, tempTile, true);
            }
        }

        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.key = "event_" + this.ToString() + "_desc";
        manager.descriptions.Add(mkc);
    }
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategory("code")]
public class PurifyTile : BaseEventEffect
{
    [System.Xml.Serialization.XmlIgnore()]
    int maxTiles;
    [System.Xml.Serialization.XmlIgnore()]
    int corruptedTiles;
    bool refreshRequired;

    public ValueRandomness power;

    public override IEnumerator Apply(WFCity target)
    {
        maxTiles = 0;
        corruptedTiles = 0;
        refreshRequired = false;
        int range = WorldGlobal.eventManager.currentEvent.maxRange;
        List<WorldTileData> tiles = target.tile.NeighboursRadiusX(range).Where(a => a.Corrupted && a.CanBePurify).ToList();
        int chances = 3;
        maxTiles = WorldRandomEventManager.GetEventPower(power);
        while (corruptedTiles < maxTiles)
        {
            while (tiles.Count == 0)
            {
                if (chances >= 0)
                {
                    chances--;
                    range++;
                    tiles = target.tile.NeighboursRadiusX(range).Where(a => a.Corrupted && a.CanBePurify).ToList();
                }
                else
                {
                    break;
                }
            }
            if (tiles.Count == 0)
            {
                break;
            }
            WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
            tiles.Remove(tempTile);
            if (tempTile.IsVisibleByCurrentPlayer)
            {
                refreshRequired = true;
            }
            tempTile.Corrupted = false;
            corruptedTiles++;
        }

        if (refreshRequired)
        {
            WorldGlobal.mapControl.RefreshPatchesGO(false);
        }
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }
        MultiKeyContainer mkc = new MultiKeyContainer();
        mkc.key = "event_" + this.ToString() + "_desc";
        mkc.args.Add(corruptedTiles.ToString());
        if (ev.affectedCities.Count == 1)
        {
            mkc.args.Add(ev.affectedCities[0].name);
        }
        manager.descriptions.Add(mkc);
    }
}
