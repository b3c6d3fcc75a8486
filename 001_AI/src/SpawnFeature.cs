using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class SpawnFeature : BaseEventEffect 
{
    public int id;
    public override IEnumerator Apply(WFCity target)
    {
        List<WorldTileData> tiles = target.AdjacentTileList;
        bool found = false;
        while (!found)
        {
            WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
            tiles.Remove(tempTile);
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
        container.args.Add(id.ToString());       
        manager.descriptions.Add(container);
    }
}
