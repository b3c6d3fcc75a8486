using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class OnCreateBuffEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!added)
        {
            city.onCreateBuffs.AddRange(buff.ToList());
            added = true;
            AddItself(city);
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(WFCity city)
    {
        if (added)
        {
            city.onCreateBuffs = city.onCreateBuffs.Except(buff.ToList()).ToList();
        }
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectOnCreateBuff";
        effectDescription.args.Clear();
        string text = string.Empty;
        bool flag = true;
        foreach (OnCreateBuff onCreateBuff in buff)
        {
            if (flag)
            {
                flag = false;
                text += onCreateBuff.GetDescription();
            }
            else
            {
                text = text + ", " + onCreateBuff.GetDescription();
            }
        }
        effectDescription.args.Add(text);
        return effectDescription;
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        AddItself(targetCity);
        added = true;
        targetCity.onCreateBuffs.AddRange(buff.ToList());
    }

    [XmlElement("buff")]
    public OnCreateBuff[] buff;
}
