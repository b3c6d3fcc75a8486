using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
public class SpawnUnits : BaseEventEffect
{
    [XmlIgnore]
    public int finalBonus;
    public ValueRandomness power;
    public int id;
    public bool friendly;

    public SpawnUnits()
    {
        this.friendly = false;
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (target == null)
        {
            yield break;
        }
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        var tiles = target.tile.NeighboursRadiusX(WorldGlobal.eventManager.currentEvent.maxRange);
        tiles.Shuffle();
        WorldFaction faction;
        if (this.friendly)
        {
            faction = WorldTurnManager.currentFaction;
        }
        else
        {
            faction = WorldGlobal.roamingsFaction;
        }
        bool found = false;
        while (!found)
        {
            WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
            tiles.Remove(tempTile);
            if (tempTile.army == null && tempTile.IsLand && tempTile.worldFeature == null && tempTile.plane.Distance(target.tile, tempTile, false) >= WorldGlobal.eventManager.currentEvent.minRange)
            {
                for (int i = 0; i < finalBonus; i++)
                {
                    Singleton<WorldArmyManager>.Me.CreateUnit(this.id, tempTile, faction, false, -1, AIArmyType.EMPTY, true);
                }
                found = true;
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
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + this.ToString() + "_desc";
        container.args.Add(this.finalBonus.ToString());
        container.args.Add("unit_" + this.id.ToString());
        manager.descriptions.Add(container);
    }
}
