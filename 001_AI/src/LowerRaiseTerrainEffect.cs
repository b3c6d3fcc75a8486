using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;

using UnityEngine;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class LowerRaiseTerrainEffect : SpellEffect
{
    public LowerRaiseTerrainEffect()
    {
    }

	public override IEnumerator Apply(WorldTileData targetTile)
    {
		if (targetTile.Type == WorldTileType.MOUNTAIN)
        {
			if (targetTile.resource != WorldTileResources.NONE && WorldMapGenerator.resourcesDictionary[targetTile.plane.type][WorldTileType.HILL].Find(worldResource => worldResource.resource == targetTile.resource) == null)
            {
				targetTile.resource = WorldTileResources.NONE;
            }
			WorldGlobal.mapGenerator.ChangeTileType(targetTile, WorldTileType.HILL);

        }
		else if (targetTile.Type == WorldTileType.PLAIN)
        {
            if (targetTile.resource != WorldTileResources.NONE && WorldMapGenerator.resourcesDictionary[targetTile.plane.type][WorldTileType.HILL].Find(worldResource => worldResource.resource == targetTile.resource) == null)
            {
                targetTile.resource = WorldTileResources.NONE;
            }
			WorldGlobal.mapGenerator.ChangeTileType(targetTile, WorldTileType.HILL);
        }
		else if (targetTile.Type == WorldTileType.HILL)
        {
			yield return Singleton<WorldCombatManager>.Me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "lowerOrRaise", null, "lowerRaise_lower", "lowerRaise_raise", null));
			if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
            {
                if (targetTile.resource != WorldTileResources.NONE && WorldMapGenerator.resourcesDictionary[targetTile.plane.type][WorldTileType.MOUNTAIN].Find(worldResource => worldResource.resource == targetTile.resource) == null)
                {
                    targetTile.resource = WorldTileResources.NONE;
                }
				WorldGlobal.mapGenerator.ChangeTileType(targetTile, WorldTileType.MOUNTAIN);
            }
			else
            {
                if (targetTile.resource != WorldTileResources.NONE && WorldMapGenerator.resourcesDictionary[targetTile.plane.type][WorldTileType.PLAIN].Find(worldResource => worldResource.resource == targetTile.resource) == null)
                {
                    targetTile.resource = WorldTileResources.NONE;
                }
				WorldGlobal.mapGenerator.ChangeTileType(targetTile, WorldTileType.PLAIN);
            }
        }
		foreach (WorldTileData current in targetTile.Neighbours8AndI)
		{
			current.GetTilePatch().meshHolder.Refresh = true;
		}
		WorldGlobal.mapControl.RefreshPatchesGO(true);
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectLowerRaiseTerrain";
		effectDescription.args.Clear();
		return effectDescription;
	}
}
