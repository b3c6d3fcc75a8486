/*
 * Runs on every affected city: Apply rolls the power and takes the resources of randomly picked
 * tiles next to the city, recording each lost resource in depletedResources. EventInfo then lists
 * those resources. The list is cleared at each Apply, so after several cities it holds only the
 * last city's resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Exhausts as many resources on the tiles around each affected city as the rolled power: the
/// tiles lose their resource for good.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class DepleteResources : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public List<WorldTileResources> depletedResources = new List<WorldTileResources>();

    public DepleteResources()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        depletedResources.Clear();
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        List<WorldTileData> tiles = target.AdjacentTileList.Where(a => a.resource != WorldTileResources.NONE).ToList();
        int loopCounter = finalBonus;
        // Each picked tile leaves the candidate list, so no tile is hit twice. The loop ends when
        // the power is spent or no resource tile is left; for example, power 3 with two resource
        // tiles depletes two, and power 0 depletes none.
        while (loopCounter > 0 && tiles.Count > 0)
        {
            WorldTileData tile = tiles.GetRandom();
            tiles.Remove(tile);
            depletedResources.Add(tile.resource);
            tile.resource = WorldTileResources.NONE;
            // A tile without a game object only changes its data.
            if (tile.tileGO != null)
                tile.tileGO.Refresh(false);
            loopCounter--;
        }

        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }
        MultiKeyContainer container = new MultiKeyContainer();
        if (depletedResources.Count == 0)
        {
            container.key = "event_" + ToString() + "_desc_empty";
        }
        else
        {
            container.key = "event_" + ToString() + "_desc";
            string resources = string.Empty;
            for (int i = 0; i < depletedResources.Count; i++)
            {
                if (i > 0)
                {
                    resources += ", ";
                }
                resources += Localization.Localize(depletedResources[i].ToString());
            }
            container.args.Add(resources);
        }
        // The city name is added as the last argument only when the event affects a single city.
        if (ev.affectedCities.Count == 1)
        {
            container.args.Add(ev.affectedCities[0].name);
        }
        manager.descriptions.Add(container);
    }
}
