using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class TendrilsofDespairEffect : SpellEffect {
	public int growthPenalty;
	public int productionPenalty;

	public override void Remove(WFCity targetCity)
	{
		if(added)
		{
			Tendrils(targetCity, true);
		}
	}
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!added)
        {
            added = true;
			AddItself(city);
			Tendrils(city, false);
        }
        yield break;
    }

	public void Tendrils(WFCity city, bool positive)
	{
		if(city.CapturedBy == strategicSpellParent.container.owner)
		{
			city.populationGrowthMultiplier += positive ? growthPenalty : -growthPenalty;
		}
		else
		{
			city.productionMultiplierSpells += positive ? productionPenalty / 100f : -productionPenalty / 100f;
		}
	}
		
	public override bool AppliedEffectInfo ()
	{
		if(added)
		{
			effectDescription.key = "effectTendrilsofDespair";
			effectDescription.args.Clear();
			effectDescription.args.Add((-growthPenalty).ToString());
			effectDescription.args.Add((-productionPenalty).ToString());
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo ()
	{
		effectDescription.key = "effectTendrilsofDespair";
		effectDescription.args.Clear();
		effectDescription.args.Add((-growthPenalty).ToString());
		effectDescription.args.Add((-productionPenalty).ToString());
		return effectDescription;
	}

	public override string Save ()
	{
		string result = string.Empty;
		result += growthPenalty.ToString() + " " + 
			productionPenalty.ToString();

		return result;
	}

	public override void Load (WFCity targetCity, List<string> saveData)
	{
		added = true;
		AddItself(targetCity);
		growthPenalty = System.Convert.ToInt32 (saveData[0]);
		productionPenalty = System.Convert.ToInt32 (saveData[1]);
		Tendrils(targetCity, false);
	}
}
