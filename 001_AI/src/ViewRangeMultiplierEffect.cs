using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class ViewRangeMultiplierEffect : SpellEffect {
    
    public float power;
    
    public ViewRangeMultiplierEffect() {
    }
    
    public override System.Collections.IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
        if ((resResults.Successful || (resResults.Resisted && this.savedBehaviour == SpellBehaviourSave.stayAfterResist))) {
            if (!this.added) {
                this.added = true;
                this.AddItself(targetUnit);
                targetUnit.army.UpdateVisibleTilesBeforeChange(-1);
                targetUnit.viewDistanceMultipliers.Add(this.power);
                targetUnit.army.UpdateVisibleTilesAfterChange(-1);
            }
        }
        yield break;
    }
    
    public override void Remove(WorldUnitData targetUnit) {
        if (this.added) {
            targetUnit.army.UpdateVisibleTilesBeforeChange(-1);
            targetUnit.viewDistanceMultipliers.Remove(this.power);
            targetUnit.army.UpdateVisibleTilesAfterChange(-1);
        }
    }
    
    public override bool AppliedEffectInfo() {
        if (this.added) {
            this.effectDescription.key = "effectViewRangeMultiplier";
            this.effectDescription.args.Add(this.power.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectViewRangeMultiplier";
        this.effectDescription.args.Add(this.power.ToString());
        return this.effectDescription;
    }

    public override string Save() {
        string result = string.Empty;
        result += power.ToString();
        return result;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData) {
        power = Convert.ToSingle(saveData[0]);
        added = true;
        AddItself(targetUnit);
        targetUnit.viewDistanceMultipliers.Add(power);
        targetUnit.army.UpdateVisibleTiles();
    }
}
