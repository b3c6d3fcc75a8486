[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class TerramorfingChanceEffect : SpellEffect
{
	public int chance = 100;

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectTerramorfingChance";
        effectDescription.args.Clear();
        effectDescription.args.Add(chance.ToString());
        return effectDescription;        
    }

}
