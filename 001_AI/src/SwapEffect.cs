using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class SwapEffect : SpellEffect {

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private BattleUnit unitA;

    public SwapEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile) {
        if (targetTile.unit != null) {
            if (targetTile.unit.Stats.size == UnitSize.S2x2) {
                FinishApplying();
                yield break;
            }
            unitA = targetTile.unit;
            SpellManager.lastClickedBattleUnit = null;
            yield return BattleGlobal.me.StartCoroutine(Swapper());
        }
        yield break;
    }

    public IEnumerator Swapper() {
        bool ok = false;
        BattleUnit unitB = null;
        while (!ok) {
            SpellManager.lastClickedBattleUnit = null;
            while (SpellManager.lastClickedBattleUnit == null) {
                yield return new WaitForSeconds(0.1f);
            }
            if (SpellManager.lastClickedBattleUnit != unitA && SpellManager.lastClickedBattleUnit.Stats.size == UnitSize.M) {
                unitB = SpellManager.lastClickedBattleUnit;
                if ((BattleUnitsMenager.AttackerAliveUnits.Contains(unitA) && BattleUnitsMenager.AttackerAliveUnits.Contains(unitB))
                    || (BattleUnitsMenager.DefenderAliveUnits.Contains(unitA) && BattleUnitsMenager.DefenderAliveUnits.Contains(unitB)))
                    ok = true;
            }
        }
        BattleGlobal.unitsMenager.DeselectUnit();
        BattleTile tile = BattleGlobal.tiles[unitA.position.tiles[0].x, unitA.position.tiles[0].y];
        unitA.position.SetPosition(unitB.position.tiles[0], false);
        unitB.position.SetPosition(tile, false);
        unitA.transform.position = unitA.position.tiles[0].LogicPosition;
        unitB.transform.position = unitB.position.tiles[0].LogicPosition;
        unitA.RefreshGOs();
        unitB.RefreshGOs();
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        effectDescription.key = "effectSwap";
        return effectDescription;
    }
}
