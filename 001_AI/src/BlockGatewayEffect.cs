using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class BlockGatewayEffect : SpellEffect
{
    public BlockGatewayEffect() { }

    public override IEnumerator Apply(WorldTileData targetTile)
    {
        FinishApplying();

        if (targetTile.worldFeature == null)
            yield break;

        if (targetTile.worldFeature.GetType() == typeof(WFGateway))
        {            
            AddItself(targetTile);
            (targetTile.worldFeature as WFGateway).blocked = true;
            ((targetTile.worldFeature as WFGateway).connectedWorldFeature as WFGateway).blocked = true;
        }
        yield break;
    }

    public override void Remove(WorldTileData targetTile)
    {
        (targetTile.worldFeature as WFGateway).blocked = false;
        ((targetTile.worldFeature as WFGateway).connectedWorldFeature as WFGateway).blocked = false;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectBlockGateway";
        effectDescription.args.Clear();
        return true;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectBlockGateway";
        effectDescription.args.Clear();
        return effectDescription;
    }

    public override void Load(WorldTileData targetTile, List<string> saveData)
    {
        (targetTile.worldFeature as WFGateway).blocked = true;
        ((targetTile.worldFeature as WFGateway).connectedWorldFeature as WFGateway).blocked = true;
    }
}
