using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
public class PurifyTileEffect : SpellEffect
{
    public override IEnumerator Apply(WorldTileData targetTile)
    {
        if (targetTile.CanBePurify)
        {
            targetTile.Corrupted = false;
            if (targetTile.IsVisibleByCurrentPlayer)
            {
                WorldGlobal.mapControl.RefreshPatchesGO(false);
            }
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectPurifyTile";
        return effectDescription;
    }
}
