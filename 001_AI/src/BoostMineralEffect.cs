using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
public class BoostMineralEffect : SpellEffect
{
    public BoostMineralEffect() { }

    public override IEnumerator Apply(WorldTileData targetTile)
    {
        if (!added)
        {
            if (targetTile.resource == WorldTileResources.COAL)
            {
                 this.AddItself(targetTile);
                 added = true;
                targetTile.resource = WorldTileResources.IRON;
            }
            else if (targetTile.resource == WorldTileResources.IRON)
            {
                 this.AddItself(targetTile);
                added = true;
                targetTile.resource = WorldTileResources.MITHRIL;
            }
            else if (targetTile.resource == WorldTileResources.MITHRIL)
            {
                 this.AddItself(targetTile);
                added = true;
                targetTile.resource = WorldTileResources.ADAMANTINE;
            }
            if (targetTile.tileGO != null)
                targetTile.tileGO.Refresh();
        }

        yield break;
    }

    public override void Remove(WorldTileData targetTile)
    {
        if (this.added)
        {
            if (targetTile.resource == WorldTileResources.IRON)
            {                
                targetTile.resource = WorldTileResources.COAL;                
            }
            else if (targetTile.resource == WorldTileResources.MITHRIL)
            {                
                targetTile.resource = WorldTileResources.IRON;               
            }
            else if (targetTile.resource == WorldTileResources.ADAMANTINE)
            {
                targetTile.resource = WorldTileResources.MITHRIL;
            }
            if (targetTile.tileGO != null)
                targetTile.tileGO.Refresh();
        }
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectBoostMineral";
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectBoostMineral";
            return true;
        }

        return false;
    }

    public override void Load(WorldTileData targetTile, List<string> saveData) 
    {
        if (targetTile.resource == WorldTileResources.COAL)
        {
            this.AddItself(targetTile);
            added = true;
            targetTile.resource = WorldTileResources.IRON;
        }
        else if (targetTile.resource == WorldTileResources.IRON)
        {
            this.AddItself(targetTile);
            added = true;
            targetTile.resource = WorldTileResources.MITHRIL;
        }
        else if (targetTile.resource == WorldTileResources.MITHRIL)
        {
            this.AddItself(targetTile);
            added = true;
            targetTile.resource = WorldTileResources.ADAMANTINE;
        }
        if (targetTile.tileGO != null)
            targetTile.tileGO.Refresh();
    }
}
