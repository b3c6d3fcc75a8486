using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MajestyEffect : SpellEffect
{
	public float power;

	public MajestyEffect()
    {
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!this.added)
		{
			foreach (WorldSorcererLord current in WorldTurnManager.Sorcerers)
			{
				if (current == lord)
				{
                    continue;
				}
				current.AIStats.diplomacyStats[lord].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].value += power;
			}
			AddItself(lord);
			this.added = true;
		}
		FinishApplying();
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.args.Clear();
		this.effectDescription.key = "effectMajesty";
		this.effectDescription.args.Add(power.ToString());
		return this.effectDescription;
	}

	public override bool AppliedEffectInfo()
	{
		this.effectDescription.args.Clear();
		this.effectDescription.key = "effectMajesty";
		this.effectDescription.args.Add(power.ToString());
		return true;
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		AddItself(targetLord);
	}
}
