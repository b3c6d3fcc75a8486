using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class ResurrectHeroEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        WorldGUI.foLifePanel.PresentHeroes(lord);
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectResurrectHero";
        effectDescription.args.Clear();
        return effectDescription;
    }
}
