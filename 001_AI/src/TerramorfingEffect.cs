using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class TerramorfingEffect : SpellEffect
{
	[XmlElement("from")]
	public WorldTileType[] from;
	public WorldTileType to;
	[System.ComponentModel.DefaultValueAttribute(100)]
	public int chance = 100;

	public override IEnumerator Apply (WorldTileData targetTile)
	{
		if (!from.Contains(targetTile.Type)) yield break;
		if (chance < 100 && UnityEngine.Random.Range(1, 101) >= chance) yield break;

		if (targetTile.resource != WorldTileResources.NONE && WorldMapGenerator.resourcesDictionary[targetTile.plane.type][to].Find((WorldResource a) => { return a.resource == targetTile.resource; }) == null)
		{
			targetTile.resource = WorldTileResources.NONE;
		}
		WorldGlobal.mapGenerator.ChangeTileType(targetTile, to, true, false);
		foreach (WorldTileData t in targetTile.Neighbours24AndI)
		{
			t.GetTilePatch().meshHolder.Refresh = true;
		}
		WorldGlobal.mapControl.RefreshPatchesGO(true);
		yield break;
	}
	
	public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults resResults)
    {
        if (!added)
        {
            added = true;
			AddItself(targetCity);
			FinishApplying();
			foreach (WorldTileData t in targetCity.AdjacentTileList)
			{
				if (!from.Contains(t.Type)) continue;
				if (chance < 100 && UnityEngine.Random.Range(1, 101) >= chance) continue;

				if (t.resource != WorldTileResources.NONE && WorldMapGenerator.resourcesDictionary[t.plane.type][to].Find((WorldResource a) => { return a.resource == t.resource; }) == null)
				{
					t.resource = WorldTileResources.NONE;
				}
				WorldGlobal.mapGenerator.ChangeTileType(t, to, true, false);
				foreach (WorldTileData u in t.Neighbours24AndI)
				{
					u.GetTilePatch().meshHolder.Refresh = true;
				}
			}
			WorldGlobal.mapControl.RefreshPatchesGO(true);
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectTerramorfing";
		string fromString = string.Empty;
		for (int i = 0; i < from.Length; i++)
		{
			if (i > 0)
				fromString += " .";
			fromString += Localization.Localize("terrainType" + from[i].ToString());
		}
        effectDescription.args.Clear();
		effectDescription.args.Add(fromString);
		effectDescription.args.Add(Localization.Localize("terrainType" + to.ToString()));
        return effectDescription;
    }

	public override void Load (WFCity targetCity, List<string> saveData)
	{
		added = true;
		AddItself(targetCity);
	}
}
