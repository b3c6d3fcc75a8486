using System.Collections;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class SpellcraftLossEffect : SpellEffect {
	public int min;
	public int max;
	public bool percentage;
    public override IEnumerator Apply(WorldSorcererLord lord)
    {

        if (!added)
        {
            if (percentage)
            {
                lord.spellcraftTotalExpenditure = (int)(lord.spellcraftTotalExpenditure * (1f - GetFinalPower() / 100f));
            }
            else
            {
                lord.spellcraftTotalExpenditure -= GetFinalPower();
            }
            int remainingSpellcraft = lord.spellcraftTotalExpenditure;
            int finalSpellcraft = 1;
            while (remainingSpellcraft >= finalSpellcraft * 2)
            {
                remainingSpellcraft -= finalSpellcraft * 2;
                finalSpellcraft++;
            }
            lord.spellcraft = finalSpellcraft;
        }
        FinishApplying();
        yield break;
    }
    public override MultiKeyContainer DefaultEffectInfo()
    {
		effectDescription.key = "effectSpellcraftLoss" + (percentage ? "_percentage" : string.Empty);
        effectDescription.args.Clear();
		effectDescription.args.Add(min.ToString());
		effectDescription.args.Add(max.ToString());
        return effectDescription;        
    }
    public int GetFinalPower()
    {
		return UnityEngine.Random.Range(min, max);
    }
}
