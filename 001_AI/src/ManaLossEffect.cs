using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ManaLossEffect : SpellEffect
{
	public int min;
	public int max;
	public bool percentage;

	public ManaLossEffect()
	{
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!added)
		{
			if (this.percentage)
			{
				lord.manaCrystals = lord.manaCrystals * (1f - GetFinalPower() / 100f);
			}
			else
			{
				lord.manaCrystals -= GetFinalPower();
			}
            if (lord.manaCrystals < 0.0f)
            {
                lord.manaCrystals = 0.0f;
            }
		}

		FinishApplying();

		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectManaLoss" + ((!this.percentage) ? string.Empty : "_percentage");
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(this.min.ToString());
		this.effectDescription.args.Add(this.max.ToString());
		return effectDescription;
	}

	public int GetFinalPower()
	{
		return UnityEngine.Random.Range(min, max);
	}
}
