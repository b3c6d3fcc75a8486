using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
public class SpawnRandomFeatureEvent : BaseEventEffect
{
    [XmlIgnore]
    public WorldFeature spawnedFeature;

    public override IEnumerator Apply(WFCity target)
    {
        int chances = 3;
        var tiles = target.tile.NeighboursRadiusX(WorldGlobal.eventManager.currentEvent.maxRange).Where(a => a.worldFeature == null &&  a.army == null && a.resource == WorldTileResources.NONE).ToList();
        var tempFeatures = new List<WorldFeature>();
        bool found = false;        
        while (!found)
        {
            if (tiles.Count == 0 && chances > 0)
            {
                WorldGlobal.eventManager.currentEvent.maxRange++;
                tiles = target.tile.NeighboursRadiusX(WorldGlobal.eventManager.currentEvent.maxRange).Where(a => a.worldFeature == null && a.army == null && a.resource == WorldTileResources.NONE).ToList();
                chances--;
            }
            if (tiles.Count == 0)
            {
                break;
            }
            WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
            tiles.Remove(tempTile);
            tempFeatures = Singleton<WorldFeaturesManager>.Me.featuresOO.Where(a => a.planes.Contains(tempTile.plane.type) && a.rarity > 0 && a.tiles.Contains(tempTile.Type)).ToList();
            if (tempFeatures.Count > 0)
            {
                tempFeatures.Shuffle();
                this.spawnedFeature = tempFeatures[0];
                found = true;
                Singleton<WorldFeaturesManager>.Me.CreateFeature(tempTile, spawnedFeature, true);
                Singleton<WorldFeaturesManager>.Me.AdjustPlacement(tempTile, tempTile.worldFeature);
                break;
            }
        }
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (spawnedFeature == null)
        {
            return;
        }
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_SpawnRandomFeature_desc";
        container.args.Clear();
        container.args.Add(Localization.Localize(spawnedFeature.GetType().ToString()));
        manager.descriptions.Add(container);
    }
}
