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
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class CEGeneric : SpellEffect
{
    public int power;
    public cityAttribute targetAttribute;
    public IncreaseDecrease increase;
    [XmlIgnore]
    public int duration;
    
    public CEGeneric() {  }

    #region City

    public void ModifyCityAttribute(WFCity targetCity, float temp)
    {
        if (this.increase == IncreaseDecrease.Decrease)
            temp = -temp;

        switch (this.targetAttribute)
        {
            case cityAttribute.FoodIncomeMultiplier:
                targetCity.foodMultiplierFromSpells += temp;
                break;
            case cityAttribute.GoldIncomeMultiplier:
                targetCity.goldIncomeMultiplierFromSpells += temp;
                break;
            case cityAttribute.PopulationGrowthMultiplier:
                targetCity.populationGrowthMultiplier += temp;
                break;
            case cityAttribute.PowerIncomeMultiplier:
                targetCity.powerIncomeMultiplier += temp;
                break;
            case cityAttribute.ProductionIncomeMultiplier:
                targetCity.productionMultiplierSpells += temp;
                break;
            case cityAttribute.ResearchIncomeMultiplier:
                targetCity.researchMultiplierSpells += temp;
                break;
            case cityAttribute.Unrest:
                targetCity.unrest += temp;
                break;
            case cityAttribute.PopulationGrowth:
                targetCity.populationFlatIncome += temp*100;
                break;
            case cityAttribute.ViewRangeBonus:               
                targetCity.viewDistanceBonusFromSpells += 
                    (int)temp;
                targetCity.UpdateVisibleTiles(targetCity.tile, targetCity.tile, false, false, CityGlobal.showedCity == null);
                break;
            case cityAttribute.ReligiousPower:
                targetCity.religiousBuildingMultiplier += temp;
                break;
            case cityAttribute.MaxPopulation:
                targetCity.maxPopulationBonus += Mathf.RoundToInt(temp * 100);
                break;
        }
    }

    public override void Remove(WFCity targetCity)
    {
        ModifyCityAttribute(targetCity, -((float)power / 100.0f));
    }


    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if(!added)

        {
            added = true;
            city.activeSpells[city.activeSpells.Count-1].effects.Add(this);
            ModifyCityAttribute(city, (float)power / 100.0f);        
        }
        yield break;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effect" + targetAttribute.ToString();
            int temp = power;
            if (targetAttribute == cityAttribute.ViewRangeBonus)
            {
                temp = power/100;
            }
            if (this.increase == IncreaseDecrease.Increase)
                effectDescription.args.Add("+" + temp.ToString());
            else
                effectDescription.args.Add("-" + temp.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effect" + targetAttribute.ToString();
        int temp = power;
        if (targetAttribute == cityAttribute.ViewRangeBonus)
        {
            temp = power / 100;
        }

        if (this.increase == IncreaseDecrease.Increase)
            effectDescription.args.Add("+" + temp.ToString());
        else
            effectDescription.args.Add("-" + temp.ToString());
        return effectDescription;
    }

    public override string Save()
    {
        string next = string.Empty;
        next += ((int)targetAttribute).ToString() + " " + ((int)increase).ToString() + " " + power.ToString();
        return next;
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        added = true;
        AddItself(targetCity);
        targetAttribute = (cityAttribute)Convert.ToInt32(saveData[0]);
        increase = (IncreaseDecrease)Convert.ToInt32(saveData[1]);
        power = Convert.ToInt32(saveData[2]);
        ModifyCityAttribute(targetCity, (float)power / 100.0f);
    }

    #endregion
}
