using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable]
[DesignerCategory("code")]
public class CleanAllSpellsEffect : SpellEffect
{
  public override IEnumerator Apply(WorldTileData targetTile)
  {
    int index = targetTile.activeSpells.Count - 1;
    while (index >= 0)
    {
      targetTile.activeSpells[index].container.Remove();
      --index;
    }
    yield break;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.key = "effectCleanAllSpells";
    return this.effectDescription;
  }
}
