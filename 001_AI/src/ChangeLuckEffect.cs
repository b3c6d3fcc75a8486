using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategory("code")]
public class ChangeLuckEffect : SpellEffect
{
    public int power;

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            AddItself(lord);
            lord.PositiveEventChance += power / 100f;

            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(WorldSorcererLord lord)
    {
        if (added)
        {
            lord.PositiveEventChance -= (float)power / 100f;
        }
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectChangeLuck";
        effectDescription.args.Clear();
        effectDescription.args.Add(power.ToString());
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectChangeLuck";
            effectDescription.args.Clear();
            effectDescription.args.Add(power.ToString());
            return true;
        }
        return false;
    }

    public override string Save()
    {
        return base.Save();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        added = true;
        AddItself(targetLord);
        targetLord.PositiveEventChance += power / 100f;
    }
}
