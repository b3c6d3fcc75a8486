using System.Collections;
using UnityEngine;

[System.Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class CorruptTileEffect : SpellEffect
{
    public override IEnumerator Apply(WorldTileData targetTile)
    {
        added = true;
        if (targetTile.CanBeCorrupted)
        {
            targetTile.Corrupted = true;
            if (targetTile.IsVisibleByCurrentPlayer)
            {
                WorldGlobal.mapControl.RefreshPatchesGO(false);
            }
        }

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCorruptTile";
        return effectDescription;
    }
}
