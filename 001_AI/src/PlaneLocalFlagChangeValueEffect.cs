using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class PlaneLocalFlagChangeValueEffect : SpellEffect
{
    public PlaneLocalFlagChangeValueEffect()
    {
        resetWhenEnds = false;
    }

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            added = true;
            selectedPlaneID = WorldMapControl.controledPlane.id;
            WorldMapControl.controledPlane.planeFlags[flagID] += flagValue;
            AddItself(lord);
        }
        yield break;
    }

    public override void Remove(WorldSorcererLord lord)
    {
        if (resetWhenEnds && added)
        {
            WorldUniverse.planes.Find((WorldPlaneData a) => a.id == selectedPlaneID).planeFlags[flagID] -= flagValue;
        }
        added = false;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effect" + Enum.Parse(typeof(PlaneFlagEnum), flagID.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
        effectDescription.key = "effect" + Enum.Parse(typeof(PlaneFlagEnum), flagID.ToString());
        return effectDescription;
    }

    public override string Save()
    {
        string text = string.Empty;
        string text2 = text;
        return text2 + flagID.ToString() + " " + flagValue.ToString() + " " + resetWhenEnds.ToString() + " " + selectedPlaneID.ToString();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        AddItself(targetLord);
        selectedPlaneID = Convert.ToInt32(saveData[3]);
        flagID = Convert.ToInt32(saveData[0]);
        flagValue = Convert.ToInt32(saveData[1]);
        resetWhenEnds = Convert.ToBoolean(saveData[2]);
        added = true;
    }

    public int flagID;

    public int flagValue;

    public bool resetWhenEnds;

    [XmlIgnore]
    public int selectedPlaneID;
}
