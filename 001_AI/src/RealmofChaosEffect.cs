using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class RealmofChaosEffect : SpellEffect {
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public DamageDie[] defaultDamageDies = new DamageDie[0];
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = (EffectTargetEnum)Enum.Parse(typeof(EffectTargetEnum), "unit");
    
    public RealmofChaosEffect() {
    }
    
    public override System.Collections.IEnumerator Apply(BattleTile targetTile) {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, this.savedBehaviour) && !this.added) {
            this.added = true;
            bool mine = targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count- 1].spellOwner == targetTile.unit.worldUnit.army.faction;
            List<TacticalSpell> potentialSpells = new List<TacticalSpell>();
            if (mine)
                potentialSpells.AddRange(SpellManager.tacticalSpellDictionary.Values.Where(a => a.character > 0 && a.tacticalSpellAOE == SpellAreaOfEffect.SINGLE && a.spellCircles.Contains(SpellCircle.FIRE) 
                    && a.descriptors.Contains(descriptorType.Enchant)).ToList());
            else
                potentialSpells.AddRange(SpellManager.tacticalSpellDictionary.Values.Where(a => a.character < 0 && a.tacticalSpellAOE == SpellAreaOfEffect.SINGLE && a.spellCircles.Contains(SpellCircle.FIRE)
                    && a.descriptors.Contains(descriptorType.Enchant)));
            if (potentialSpells.Count > 0) {
                potentialSpells = potentialSpells.Where(a => a.GetSingleTargetLegality(targetTile.unit)).ToList();
                if(potentialSpells.Count > 0) {
                    TacticalSpell sp = potentialSpells.GetRandom().Clone();
                    Singleton<WorldCombatManager>.Me.StartCoroutine(sp.Cast(targetTile, targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].spellOwner, true));
                }
            }
        }
        this.FinishApplying();
        yield break;
    }
    
    public override bool AppliedEffectInfo() {
        this.effectDescription.key = "effectRealmofChaos";
        return true;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectRealmofChaos";
        this.effectDescription.args.Clear();
        return this.effectDescription;
    }

}
