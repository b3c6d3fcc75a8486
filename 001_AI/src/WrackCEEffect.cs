using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class WrackCEEffect : SpellEffect {

    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool perFigure = false;

    [System.Xml.Serialization.XmlElementAttribute("damageDies")]
    public DamageDie[] damageDies;

    public WrackCEEffect() {
    }

    public override IEnumerator CEApply(TacticalSpell originalSpell) {
		Debug.Log ("wrack ce");
        foreach (BattleUnit u in BattleUnitsMenager.AllAliveUnits) {
            SpellResolutionInformation sri = originalSpell.PrepareSpellInformation();
            SpellResolutionResults res = D20SpellEngine.ResolveSpell(u.Stats, sri);
            BattleGlobal.unitsMenager.StartCoroutine(SpellManager.ApplyVisual(VisualType.Instant, u.position.tiles[0], originalSpell, false));
            if (SpellManager.CheckResolution(u, res, savedBehaviour)) {
                AttackResults dmg = D20SpellEngine.CalculateSpellDamagePerFigure(u.Stats, SpellManager.DieConverter(damageDies), res);
                BattleGlobal.unitsMenager.StartCoroutine(u.SpellDamage(dmg));
            }
        }
        yield break;
    }

    public override bool AppliedEffectInfo() {
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        effectDescription.key = "effectWrack";
        effectDescription.args.Clear();
        effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));
        return effectDescription;
    }
}
