using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class ArmageddonEffect : SpellEffect
{
    public int min;
    public int max;
    [XmlIgnore]
	public int selectedPlaneID;

    public ArmageddonEffect() { }

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            added = true;
            selectedPlaneID = WorldMapControl.controledPlane.id;
            AddItself(lord);
            Armageddon(WorldUniverse.planes.Find(a => a.id == selectedPlaneID));
        }
        else
        {
            Armageddon(WorldUniverse.planes.Find(a => a.id == selectedPlaneID));
        }
        FinishApplying();
        yield break;
    }

    public void Armageddon(WorldPlaneData plane)
    {
        int numberOfVolcanos = UnityEngine.Random.Range(min, max + 1);
        List<WorldTileData> landTiles = new List<WorldTileData>();
        WorldTileData tile;
        WorldTileData[,] tiles = plane.tiles;
        int i;
        int length = tiles.GetLength(0);
        int j;
        int height = tiles.GetLength(1);
        for (i = 0; i < length; i++)
        {
            for (j = 0; j < height; j++)
            {
                tile = tiles[i, j];
                if (tile.IsSolid)
                {
                    landTiles.Add(tile);
                }
            }
        }
        while (numberOfVolcanos > 0 && landTiles.Count > 0)
        {
            landTiles.Shuffle();
            WorldTileData volcanoTile = landTiles[0];
            WorldGlobal.mapGenerator.ChangeTileType(volcanoTile, WorldTileType.PLAIN, true, false);
            Singleton<WorldFeaturesManager>.Me.CreateFeature(volcanoTile, typeof(WFVolcano), false);
            Singleton<WorldFeaturesManager>.Me.AdjustPlacement(volcanoTile, volcanoTile.worldFeature);
            volcanoTile.resource = WorldTileResources.NONE;
            numberOfVolcanos -= 1;
            landTiles.Remove(volcanoTile);
        }
    }

    public override void Remove(WorldSorcererLord lord) {  }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectArmageddon";
            this.effectDescription.args.Clear();
            effectDescription.args.Add(min.ToString());
            effectDescription.args.Add(max.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectArmageddon";
        this.effectDescription.args.Clear();
        effectDescription.args.Add(min.ToString());
        effectDescription.args.Add(max.ToString());
        return effectDescription;
    }

    public override string Save()
    {
        return selectedPlaneID.ToString();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        selectedPlaneID = Convert.ToInt32(saveData[0]);
        this.AddItself(targetLord);
        this.strategicSpellParent = targetLord.spellsAffectingLord[targetLord.spellsAffectingLord.Count - 1];
        added = true;
    }
}
