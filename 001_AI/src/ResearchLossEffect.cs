using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class ResearchLossEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added && lord.currentlyResearchedSpell != null)
        {
            if (percentage)
            {
                lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost = (int)(lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost * (1f - GetFinalPower() / 100f));
            }
            else
            {
                lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost -= GetFinalPower();
            }
            if (lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost < 0)
            {
                lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost = 0;
            }
        }
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectResearchLoss" + ((!percentage) ? string.Empty : "_percentage");
        effectDescription.args.Clear();
        effectDescription.args.Add(min.ToString());
        effectDescription.args.Add(max.ToString());
        return effectDescription;
    }

    public int GetFinalPower()
    {
        return UnityEngine.Random.Range(min, max);
    }

    public int min;

    public int max;

    public bool percentage;
}
