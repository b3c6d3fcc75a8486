using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
public class SpawnFlora : BaseEventEffect
{
    [XmlIgnore]
    private WorldTileResources spawnedRes;

    public override IEnumerator Apply(WFCity target)
    {
        bool found = false;
        int range = WorldGlobal.eventManager.currentEvent.maxRange;
        var tiles = target.AdjacentTileList.Where(a => a.resource == WorldTileResources.NONE && a.worldFeature == null).ToList();
        while (!found)
        {
            if (tiles.Count == 0) { break; }
            WorldTileData tempTile = tiles.GetRandom();
            tiles.Remove(tempTile);
            if (target.tile.plane.type == PlaneType.AIR)
            {
                switch (tempTile.Type)
                {
                    case WorldTileType.FOREST:
                        
                        CreateResource(tempTile, WorldTileResources.DARKWOOD);
                        found = true;
                        break;                                    
                    default:
                        break;
                }

            }
            if (target.tile.plane.type == PlaneType.WATER)
            {
                switch (tempTile.Type)
                {
                    case WorldTileType.FOREST:

                        CreateResource(tempTile, WorldTileResources.DARKWOOD);
                        found = true;
                        break;
                    case WorldTileType.PLAIN:

                        CreateResource(tempTile, WorldTileResources.FERTILESOIL);
                        found = true;
                        break;
                    case WorldTileType.SWAMP:

                        CreateResource(tempTile, WorldTileResources.NIGHTSHADE);
                        found = true;
                        break;
                    default:
                        break;
                }

            }
            else if (target.tile.plane.type == PlaneType.PARADISE)
            {
                switch (tempTile.Type)
                {
                    case WorldTileType.FOREST:

                        CreateResource(tempTile, WorldTileResources.DARKWOOD);
                        found = true;
                        break;
                    case WorldTileType.PLAIN:

                        CreateResource(tempTile, WorldTileResources.FERTILESOIL);
                        found = true;
                        break;
                    default:
                        break;
                }

            }
            else if (target.tile.plane.type == PlaneType.LAND)
            {
                switch (tempTile.Type)
                {
                    case WorldTileType.PLAIN:

                        CreateResource(tempTile, WorldTileResources.FERTILESOIL);
                        found = true;
                        break;
                    case WorldTileType.SWAMP:

                        CreateResource(tempTile, WorldTileResources.NIGHTSHADE);
                        found = true;
                        break;
                    default:
                        break;
                }

            }
            else if (target.tile.plane.type == PlaneType.SHADOW)
            {
                switch (tempTile.Type)
                {
                    case WorldTileType.SWAMP:

                        CreateResource(tempTile, WorldTileResources.NIGHTSHADE);
                        found = true;
                        break;
                    default:
                        break;
                }

            }


        }
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + this.ToString() + "_desc";
        container.args.Add(Localization.Localize("resource" + spawnedRes.ToString()));
        manager.descriptions.Add(container);
    }

    public void CreateResource(WorldTileData t, WorldTileResources res)
    {
        t.modified = true;
        spawnedRes = res;
        t.resource = res;
        WorldResource pref = WorldGlobal.mapGenerator.resources.ToList().Find(a => a.resource == res);
        GameObject go = UnityEngine.Object.Instantiate(pref.gameObject);
        go.transform.parent = t.GetTilePatch().patchDetailsParent.transform;
        UnityEngine.Vector3 p = UnityEngine.Vector3.zero;
        if (pref.randomXZPos)
        {
            UnityEngine.Vector2 v = UnityEngine.Random.insideUnitCircle * 0.5f;
            p.x += v.x;
            p.z += v.y;
        }
        if (pref.testHeight)
        {
            p = new UnityEngine.Vector3(p.x, t.GetHeight(p, pref.forceSetCollidersForHeightTests) + p.y, p.z);
        }
        else if (pref.placeOnSwampHeight)
        {
            p = new UnityEngine.Vector3(p.x, t.plane.generatorInfo.swampHeight + t.plane.generatorInfo.swampWaterHeightOffset + p.y, p.z);
        }
        if (pref.randomYRot)
        {
            go.transform.localRotation = UnityEngine.Quaternion.Euler(pref.transform.localRotation.eulerAngles.x, (float)UnityEngine.Random.Range(0, 360), pref.transform.localRotation.eulerAngles.z);
        }
        go.transform.localPosition = new UnityEngine.Vector3((float)t.LocalX, 0, (float)t.LocalY) + p;
        go.name = pref.name;
        if (t.tileGO != null)
        {
            if (t.IsVisibleByCurrentPlayer)
            {
                WorldGlobal.mapControl.RefreshPatchesGO(false);
            }
        }
    }

}
