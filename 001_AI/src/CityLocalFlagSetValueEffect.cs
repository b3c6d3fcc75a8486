using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class CityLocalFlagSetValueEffect : SpellEffect
{
    public int flagID;
    public int flagValue;
    public bool resetWhenEnds;

    [XmlIgnore]
    public bool appliedOnce;

    public CityLocalFlagSetValueEffect()
    {
        resetWhenEnds = false;
    }

    public override IEnumerator Apply(WFCity target, SpellResolutionResults res)
    {
        if (!appliedOnce)
        {
            target.localFlags[flagID] = flagValue;
            appliedOnce = true;
            added = true;
            target.activeSpells[target.activeSpells.Count - 1].effects.Add(this);
        }
            
        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (resetWhenEnds && appliedOnce)
        {
            target.localFlags[flagID] = 0;
        }
        appliedOnce = false;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.args.Clear();
            switch ((CityLocalFlagsEnum)System.Enum.Parse(typeof(CityLocalFlagsEnum), flagID.ToString()))
            {
                case CityLocalFlagsEnum.ALTAR_OF_BATTLE:
                    effectDescription.key = "effectALTAR_OF_BATTLE";
                    effectDescription.args.Add(flagValue.ToString());
                    break;
                default:
                    effectDescription.key = "effect" + ((CityLocalFlagsEnum)System.Enum.Parse(typeof(CityLocalFlagsEnum), flagID.ToString())).ToString();
                    break;
            }
            
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
        switch ((CityLocalFlagsEnum)System.Enum.Parse(typeof(CityLocalFlagsEnum), flagID.ToString()))
        {
            case CityLocalFlagsEnum.ALTAR_OF_BATTLE:
                effectDescription.key = "effectALTAR_OF_BATTLE";
                effectDescription.args.Add(flagValue.ToString());
                break;
            default:
                effectDescription.key = "effect" + ((CityLocalFlagsEnum)System.Enum.Parse(typeof(CityLocalFlagsEnum), flagID.ToString())).ToString();
                break;
        }
        return effectDescription;
    }

    public override string Save()
    {
        string text = string.Empty;
        text += flagID.ToString() + " " + flagValue.ToString() + " " + resetWhenEnds.ToString();
        return text;
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        AddItself(targetCity);
        added = true;
        flagID = System.Convert.ToInt32(saveData[0]);
        flagValue = System.Convert.ToInt32(saveData[1]);
        resetWhenEnds = System.Convert.ToBoolean(saveData[2]);
        targetCity.localFlags[flagID] = flagValue;
        appliedOnce = true;
    }
}
