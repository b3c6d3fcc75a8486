using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using UnityEngine;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class TerrorEffect : SpellEffect {

    public TerrorEffect() {
    }

    public override IEnumerator CEApply(TacticalSpell originalSpell)
    {
        foreach (BattleUnit u in BattleUnitsMenager.AllAliveUnits)
        {
            SpellResolutionInformation sri = originalSpell.PrepareSpellInformation();
            SpellResolutionResults res = D20SpellEngine.ResolveSpell(u.Stats, sri);

            if (SpellManager.CheckResolution(u, res, savedBehaviour))
            {
                u.CurrentMovementPoints = 0;
            }
        }
        yield break;
    }


    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectTerror";
        effectDescription.args.Clear();

        return true;
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {

        if (added && targetTile.unit != null)
        {
            if (D20Utils.MakeSaveRoll(SavingThrowEnum.Will, targetTile.unit.Stats) >= 10)
            {
                targetTile.unit.CurrentMovementPoints = 0;
            }
        }
        else if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
        {
            if (!added)
            {
                added = true;
                AddItself(targetTile.unit);
                targetTile.unit.CurrentMovementPoints = 0;
            }
        }
        FinishApplying();

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectTerror";
        effectDescription.args.Clear();

        return effectDescription;
    }
}
