using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class SpellbindingEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(SpellBindingPanel.ShowGEDispelWindow());
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectSpellbinding";
        effectDescription.args.Clear();
        return effectDescription;
    }
}
