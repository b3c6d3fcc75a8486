using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ViewRangeBonusEffect : SpellEffect {
    
    public int power;

    public ViewRangeBonusEffect() {
    }
    
    public override System.Collections.IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
        if (SpellManager.CheckResolution(targetUnit, resResults, this.savedBehaviour) && !this.added) {
            this.added = true;
            this.AddItself(targetUnit);
            targetUnit.army.UpdateVisibleTilesBeforeChange(-1);
            targetUnit.viewDistanceBonuses.Add(this.power);
            targetUnit.army.UpdateVisibleTilesAfterChange(-1);
        }
        yield break;
    }
    
    public override void Remove(WorldUnitData targetUnit) {
        if (this.added) {
            targetUnit.army.UpdateVisibleTilesBeforeChange(-1);
            targetUnit.viewDistanceBonuses.Remove(this.power);
            targetUnit.army.UpdateVisibleTilesAfterChange(-1);
        }
    }
    
    public override bool AppliedEffectInfo() {
        if (this.added) {
            this.effectDescription.key = "effectViewRangeBonus";
            this.effectDescription.args.Add(this.power.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectViewRangeBonus";
        this.effectDescription.args.Clear();
        this.effectDescription.args.Add(this.power.ToString());
        return this.effectDescription;
    }

    public override string Save() {
        string result = string.Empty;
        result += power.ToString();
        return result;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData) {
        power = Convert.ToInt32(saveData[0]);
        added = true;
        AddItself(targetUnit);
        targetUnit.army.UpdateVisibleTilesBeforeChange(-1);
        targetUnit.viewDistanceBonuses.Add(power);
        targetUnit.army.UpdateVisibleTilesAfterChange(-1);
    }
}
