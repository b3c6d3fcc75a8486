using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class RerollResearchEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (lord.currentlyResearchedSpell != null)
        {
            lord.potentialSpells[lord.currentlyResearchedSpell.id].currentResearchCost = 0;
            lord.currentlyResearchedSpell = null;
        }
        lord.spellsToResearch.Clear();
        lord.ReloadSpellsToResearch();
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
        effectDescription.key = "effectRerollResearch";
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        return false;
    }

    [XmlIgnore]
    private BattleUnit tempBattleUnit;

    [XmlIgnore]
    public EffectTargetEnum effectTarget;
}
