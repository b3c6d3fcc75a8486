using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class ShatterEnchEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord targetLord)
    {
        DispelAreaEffect d = new DispelAreaEffect();
        d.force = force;
        d.dispelModifier = dispelModifier;
        foreach (WorldTileData tile in WorldMapControl.controledPlane.tiles)
        {
            yield return Singleton<WorldCombatManager>.Me.StartCoroutine(d.Apply(tile));
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
        if (force)
        {
            effectDescription.key = "effectShatterEnch_forced";
        }
        else
        {
            effectDescription.key = "effectShatterEnch";
            effectDescription.args.Add(dispelModifier.ToString());
        }
        return effectDescription;
    }

    public float dispelModifier;

    public bool force;
}
