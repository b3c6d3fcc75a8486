[System.Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategory("code")]
[System.Diagnostics.DebuggerStepThrough]
public class ChaosMasteryEffect : SpellEffect
{
}
