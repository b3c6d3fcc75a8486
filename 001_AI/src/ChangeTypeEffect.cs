[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class ChangeTypeEffect : SpellEffect
{
    public CreatureType newType;
}
