using System.Xml.Serialization;

using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class CounterspellEffect : SpellEffect {
    
    public int baseAmount;
    
    public int decreaseAmount;
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int remaining;
    
    public CounterspellEffect() {
    }
    
    public override System.Collections.IEnumerator CEApply(TacticalSpell originalSpell) {
        this.remaining = this.baseAmount;
        this.FinishApplying();
        yield break;
    }
    
    public override bool AppliedEffectInfo() {
        this.effectDescription.args.Clear();
        this.effectDescription.key = "effectCounterspellDecreasing_applied";
        this.effectDescription.args.Add(this.remaining.ToString());
        this.effectDescription.args.Add(this.decreaseAmount.ToString());
        return true;
    }
    
    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.args.Clear();
        this.effectDescription.key = "effectCounterspellDecreasing";
        this.effectDescription.args.Add(this.baseAmount.ToString());
        this.effectDescription.args.Add(this.decreaseAmount.ToString());
        return this.effectDescription;
    }

    public bool Counterspell(TacticalSpell targetSpell, CombatEnchantmentContainer counterspellContainer) {
        int spellCost = targetSpell.manaCastCost + targetSpell.increaseManaCost * targetSpell.overloadCount;
        int chanceToCounter = (int)((float)this.remaining / (float)(this.remaining + spellCost) * 100f);
        this.remaining -= this.decreaseAmount;
        if (this.remaining <= 0) {
            counterspellContainer.Remove();
            BattleGlobal.combatEnchantments.Remove(counterspellContainer);
        }
        if (UnityEngine.Random.Range(1, 101) >= chanceToCounter) {
            return true;
        }
        return false;
    }
}
