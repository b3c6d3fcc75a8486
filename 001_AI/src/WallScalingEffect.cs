using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class WallScalingEffect : SpellEffect {

    public WallScalingEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile) {
        if (targetTile.unit != null) {
            if (BattleUnitsMenager.AttackerAliveUnits.Contains(targetTile.unit)) {
                if (targetTile.up != null && targetTile.up.unit != null && targetTile.up.unit.IsWall && targetTile.up.up.unit == null) {
                    targetTile.unit.transform.position = targetTile.up.up.transform.position;
                    targetTile.unit.position.SetPosition(targetTile.up.up, false);
                    targetTile.up.up.unit.RefreshGOs();
                }
            } else {
                if (targetTile.down != null && targetTile.down.unit != null && targetTile.down.unit.IsWall && targetTile.down.down.unit == null) {
                    targetTile.unit.transform.position = targetTile.down.down.transform.position;
                    targetTile.unit.position.SetPosition(targetTile.down.down, false);
                    targetTile.down.down.unit.RefreshGOs();

                }
            }
        }
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        effectDescription.key = "effectWallScaling";
        effectDescription.args.Clear();
        return effectDescription;
    }
}
