using System.Xml.Serialization;

using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class AnimateDeadEffect : SpellEffect {
    
    public AnimateDeadEffect() {
    }
    
    public override System.Collections.IEnumerator CEApply(TacticalSpell originalSpell) {
        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(AnimateDeadPanel.ShowGEDispelWindow());
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectAnimateDead";
        this.effectDescription.args.Clear();
        return this.effectDescription;
    }
}
