using System.Collections;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class CleanNegativeSpellsEffect : SpellEffect
{
    public override IEnumerator Apply(WorldTileData targetTile)
    {
        for (int i = targetTile.activeSpells.Count - 1; i >= 0; i--)
        {
            if (targetTile.activeSpells[i].character < 0)
            {
                targetTile.activeSpells[i].container.Remove();
            }
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCleanNegativeSpells";
        return effectDescription;
    }
}
