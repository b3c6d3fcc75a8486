using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class ClearFOWEffect : SpellEffect
{
    public int range;
    [XmlIgnore]
    public List<WorldTileData> revealedTiles;
    [XmlIgnore]
    public WorldSorcererLord owner;

    public ClearFOWEffect() { }

    public override IEnumerator Apply(WorldTileData targetTile)
    {
        if (!added)
        {
            revealedTiles = targetTile.NeighboursXbyX(range);
            targetTile.activeSpells[targetTile.activeSpells.Count - 1].effects.Add(this);
            foreach (WorldTileData item in revealedTiles)
            {
                item.SetVisibleBy(WorldTurnManager.currentFaction, true, true);
            }
            owner = WorldTurnManager.currentFaction as WorldSorcererLord;
            WorldGlobal.mapControl.RefreshVisibilityPlanes();
            added = true;
        }
        yield break;
    }

    public override void Remove(WorldTileData targetTile)
    {
        if (added)
        {
            added = false;
            foreach (WorldTileData item in revealedTiles)
            {
                item.SetVisibleBy(owner, false, true);
            }
            WorldGlobal.mapControl.RefreshVisibilityPlanes();
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectClearFOW";
            effectDescription.args.Clear();
            effectDescription.args.Add(range.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectClearFOW";
        effectDescription.args.Clear();
        effectDescription.args.Add(range.ToString());
        return effectDescription;
    }

    public override string Save()
    {
        return owner.factionID.ToString();
    }

    public override void Load(WorldTileData targetTile, List<string> saveData)
    {
        owner = WorldTurnManager.Sorcerers.Find(a => a.factionID == System.Convert.ToInt32(saveData[0]));
        revealedTiles = targetTile.NeighboursXbyX(range);
        targetTile.activeSpells[targetTile.activeSpells.Count - 1].effects.Add(this);
        foreach (WorldTileData item in revealedTiles)
        {
            item.SetVisibleBy(owner, true, true);
        }
        WorldGlobal.mapControl.RefreshVisibilityPlanes();
        added = true;
    }
}
