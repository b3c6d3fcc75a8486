using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class BonusPerUniqueTerrainEffect : SpellEffect
{
    public CityResourceBonusEnum targetBonus;
    public int power;
    [XmlIgnore]
    public int tilePower;

    public BonusPerUniqueTerrainEffect() { }

    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {

            AddItself(city);
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override void CityResourceBonus(WFCity city)
    {
        bool[] uniqueTiles = new bool[System.Enum.GetValues(typeof(WorldTileType)).Length];
        for (int i = 0; i < city.AdjacentTileList.Count; i++)
        {
            uniqueTiles[(int)city.AdjacentTileList[i].Type] = true;
        }
        tilePower = 0;
        for (int i = 0; i < uniqueTiles.Length; i++)
        {
            if (uniqueTiles[i])
                tilePower++;
        }
        switch (this.targetBonus)
        {
            case CityResourceBonusEnum.Food:
                city.foodIncomeFromSpells += power * tilePower;
                break;
            case CityResourceBonusEnum.Gold:
                city.goldIncomeFromSpells += power * tilePower;
                break;
            case CityResourceBonusEnum.Power:
                city.powerFromSpells += power * tilePower;
                break;
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectBonusPerUniqueTerrain_applied";
            this.effectDescription.args.Clear();
            if (this.power > 0)
                effectDescription.args.Add("+" + this.power);
            else
                effectDescription.args.Add("-" + this.power);
            effectDescription.args.Add(Localization.Localize("generic" + targetBonus.ToString()));

            if (this.power > 0)
                effectDescription.args.Add(Localization.Localize("+" + (this.power*this.tilePower).ToString()));
            else
                effectDescription.args.Add(Localization.Localize("-" + (this.power * this.tilePower).ToString()));
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectBonusPerUniqueTerrain";
        this.effectDescription.args.Clear();
        if(this.power > 0)
            effectDescription.args.Add("+" + this.power);
        else
            effectDescription.args.Add("-" + this.power);
        effectDescription.args.Add(Localization.Localize("generic" + targetBonus.ToString()));
        return effectDescription;
    }

    public override string Save()
    {
        string next = string.Empty;
        next = next + ((int)targetBonus).ToString() + " " + power.ToString();
        return next;
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        targetBonus = (CityResourceBonusEnum)Convert.ToInt32(saveData[0]);
        power = Convert.ToInt32(saveData[1]);
        AddItself(targetCity);
        added = true;
    }
}
