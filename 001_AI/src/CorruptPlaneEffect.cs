using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
public class CorruptPlaneEffect : SpellEffect
{
    public bool corrupt;
    public int maxDieType;
    public int maxDieCount;

    [XmlIgnore]
    public int selectedPlaneID;

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            added = true;
            selectedPlaneID = WorldMapControl.controledPlane.id;
            AddItself(lord);
            CorruptPlane();
        }
        else CorruptPlane();
        FinishApplying();
        yield break;
    }
    public void CorruptPlane()
    {
        int totalCount = 0;

        for (int i = 0; i < maxDieCount; i++)
        {
            totalCount += UnityEngine.Random.Range(1, maxDieType + 1);
        }
        List<WorldTileData> selectedTiles = WorldUniverse.planes.Find(a => a.id == selectedPlaneID).tiles.Cast<WorldTileData>()
                                            .Where(a => a.Corrupted != corrupt && (corrupt ? a.CanBeCorrupted : a.CanBePurify)).ToList();

        while (selectedTiles.Count > 0 && totalCount > 0)
        {
            selectedTiles.Shuffle();
            WorldTileData tile = selectedTiles[0];
            selectedTiles[0].Corrupted = corrupt;

            selectedTiles.Remove(tile);
            totalCount--;
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            if (corrupt)
            {
                effectDescription.key = "effectCorruptPlane";
            }
            else
            {
                effectDescription.key = "effectPurifyPlane";
            }
            effectDescription.args.Clear();
            effectDescription.args.Add(maxDieCount.ToString() + "d" + maxDieType.ToString());
            
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        if (corrupt)
        {
            effectDescription.key = "effectCorruptPlane";
        }
        else
        {
            effectDescription.key = "effectPurifyPlane";
        }
        effectDescription.args.Clear();
        effectDescription.args.Add(maxDieCount.ToString() + "d" + maxDieType.ToString());
        return effectDescription;
    }

    public override string Save()
    {
        return selectedPlaneID.ToString();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        AddItself(targetLord);
        selectedPlaneID = System.Convert.ToInt32(saveData[0]);
        added = true;
    }
}
