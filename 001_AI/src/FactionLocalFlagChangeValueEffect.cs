using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ComponentModel;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[DesignerCategoryAttribute("code")]
public class FactionLocalFlagChangeValueEffect : SpellEffect
{
    public int flagID;
    public int flagValue;
    public bool resetWhenEnds;

    public FactionLocalFlagChangeValueEffect()
    {
        this.resetWhenEnds = false;
    }

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            lord.flags[flagID] += flagValue;
            added = true;
            AddItself(lord);
        }
        yield break;
    }

    public override void Remove(WorldSorcererLord lord)
    {
        if (resetWhenEnds && added)
        {
            lord.flags[flagID] -= flagValue;
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            LocalFlagsEnum flag = (LocalFlagsEnum)Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
            effectDescription.key = "effect"+flag.ToString();
            effectDescription.args.Clear();
            switch (flag)
            {
                case LocalFlagsEnum.WELL_OF_MISERY:
                    effectDescription.args.Add(flagValue.ToString());
                    break;
                case LocalFlagsEnum.REWARD_EXP_BONUS:
                    effectDescription.args.Add(Utils.SignAndValue(flagValue));
                    break;
                case LocalFlagsEnum.MANA_SHORT:
                    effectDescription.args.Add(flagValue);
                    break;
                default:
                    break;
            }
            effectDescription.key = "effect" + Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        LocalFlagsEnum flag = (LocalFlagsEnum)Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
        effectDescription.key = "effect" + flag.ToString();
        effectDescription.args.Clear();
        switch (flag)
        {
            case LocalFlagsEnum.WELL_OF_MISERY:
                effectDescription.args.Add(flagValue.ToString());
                break;
            case LocalFlagsEnum.REWARD_EXP_BONUS:
                effectDescription.args.Add(Utils.SignAndValue(flagValue));
                break;
            case LocalFlagsEnum.MANA_SHORT:
                effectDescription.args.Add(flagValue);
                break;
            default:
                break;
        }
        effectDescription.key = "effect" + Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
        return effectDescription;
    }
    public override string Save()
    {
        string _final = string.Empty;
        _final += flagID.ToString() + " " + flagValue.ToString() + " "+resetWhenEnds.ToString();
        return _final;
    }
    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        added = true;
        AddItself(targetLord);
        this.flagID = Convert.ToInt32(saveData[0]);
        this.flagValue = Convert.ToInt32(saveData[1]);
        this.resetWhenEnds = Convert.ToBoolean(saveData[2]);
        targetLord.flags[flagID] += flagValue;
    }
}
