using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategory("code")]
[System.Diagnostics.DebuggerStepThrough]
public class SpawnRift : BaseEventEffect
{
    public override IEnumerator Apply(WFCity target)
    {
        if (WorldUniverse.planes.Count == 1) { yield break; }
        var planes = WorldUniverse.planes.Where(p => p != target.tile.plane).ToList();
        if (planes.Count == 0) { yield break; }
        var tiles = target.tile.NeighboursRadiusX(WorldGlobal.eventManager.currentEvent.maxRange);
        tiles.Shuffle();
        bool found = false;
        while (!found)
        {
            WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count - 1)];
            tiles.Remove(tempTile);
            if (tempTile.worldFeature == null && tempTile.army == null && tempTile.resource == WorldTileResources.NONE && tempTile.IsLand && tempTile.plane.Distance(target.tile, tempTile, false) >= WorldGlobal.eventManager.currentEvent.minRange)
            {
                var exitTile = Singleton<WorldFeaturesManager>.Me.FindTileForFeature(planes[UnityEngine.Random.Range(0, planes.Count)], typeof(WFRift));
                if (exitTile != null)
                {
                    Singleton<WorldFeaturesManager>.Me.CreateRift(tempTile, exitTile, 5, true);
                    Singleton<WorldFeaturesManager>.Me.AdjustPlacement(tempTile, tempTile.worldFeature);
                    found = true;
                }
            }
            if (tiles.Count == 0)
            {
                break;
            }
        }
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {

    }
}
