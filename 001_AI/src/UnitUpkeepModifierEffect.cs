using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class UnitUpkeepModifierEffect : SpellEffect {
    
    public int power;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = (EffectTargetEnum)Enum.Parse(typeof(EffectTargetEnum), "unit");

    public UnitUpkeepModifierEffect() {
    }
    
    public override void Remove(WorldUnitData targetUnit) {
        if (this.added) {
            targetUnit.upkeepModifier += (float)this.power / 100f;
        }
    }
    
    public override System.Collections.IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
        if (!this.added) {
            targetUnit.upkeepModifier -= (float)this.power / 100f;
            this.added = true;
            this.AddItself(targetUnit);
        }
        yield break;
    }
    
    public override bool AppliedEffectInfo() {
        if (this.added) {
            this.effectDescription.key = "effectUnitUpkeepModifier";
            this.effectDescription.args.Clear();
            this.effectDescription.args.Add(this.power.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectUnitUpkeepModifier";
        this.effectDescription.args.Clear();
        this.effectDescription.args.Add(this.power.ToString());
        return this.effectDescription;
    }

    public override string Save() {
        return power.ToString();
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData) {
        power = Convert.ToInt32(saveData[0]);
        added = true;
        targetUnit.upkeepModifier -= (float)this.power / 100f;
        this.AddItself(targetUnit);
    }
}
