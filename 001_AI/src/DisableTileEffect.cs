using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DisableTileEffect : SpellEffect {
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = (EffectTargetEnum)Enum.Parse(typeof(EffectTargetEnum), "unit");
    
    public DisableTileEffect() {
    }
    
    public override System.Collections.IEnumerator Apply(BattleTile targetTile) {
        if (!this.added) {
            this.AddItself(targetTile);
            this.added = true;
            targetTile.disabled = true;
        }
        this.FinishApplying();
        yield break;
    }
    
    public override void Remove(BattleTile targetTile, bool unitDied = false) {
        targetTile.disabled = false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectDisableTile";
        return this.effectDescription;
    }
}
