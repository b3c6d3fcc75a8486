using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;


[Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class LifeTapEffect : SpellEffect
{
	public int power;

	public LifeTapEffect()
	{
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!this.added)
		{
			this.added = true;
			AddItself(lord);
			LifeTap(lord);
		}
		else
		{
			LifeTap(lord);
		}
		FinishApplying();
		yield break;
	}

	public void LifeTap(WorldSorcererLord lord)
	{
		int gainedMana = 0;
		foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
		{
			foreach (WorldArmyData army in faction.armies)
			{
				foreach (WorldUnitData unit in army.units)
				{
					if (!unit.stats.HasAbility(SpecialAbility.Undead) && !unit.stats.HasAbility(SpecialAbility.Construct))
					{
						gainedMana += power;
					}
				}
			}
		}
		lord.manaCrystals += (float)gainedMana;
	}

	public override void Remove(WorldSorcererLord lord)
	{
	}

	public override bool AppliedEffectInfo()
	{
		if (!this.added)
		{
			return false;
		}
		this.effectDescription.key = "effectLifeTap";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(power.ToString());
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectLifeTap";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(power.ToString());
		return this.effectDescription;
	}

	public override string Save()
	{
		string empty = string.Empty;
		return empty + power.ToString();
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		AddItself(targetLord);
		power = Convert.ToInt32(saveData[0]);
		added = true;
	}
}
