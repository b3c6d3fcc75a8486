using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class OngoingAreaDamageEffect : SpellEffect
{
	[XmlIgnore]
	public DamageDie[] defaultDamageDies = new DamageDie[0];
	[XmlIgnore]
	public EffectTargetEnum effectTarget;
	public int SecondaryVisualEffect;
	[XmlIgnore]
	public SpellResolutionResults res;
	[XmlElement("damageDies")]
	public DamageDie[] damageDies;
	public override IEnumerator CEApply(BattleTile targetTile, TacticalSpell originalSpell)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			targetTile.resolutionResults = D20SpellEngine.ResolveSpell(targetTile.unit.Stats, originalSpell.PrepareSpellInformation());
			AttackResults res = D20SpellEngine.CalculateSpellDamage(targetTile.unit.Stats, SpellManager.DieConverter(damageDies), targetTile.resolutionResults);
			BattleGlobal.unitsMenager.StartCoroutine(targetTile.unit.SpellDamage(res));
		}
		FinishApplying();
		yield break;
	}
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			AddItself(targetTile);
			AttackResults res = D20SpellEngine.CalculateSpellDamage(targetTile.unit.Stats, SpellManager.DieConverter(damageDies), targetTile.resolutionResults);
			BattleGlobal.unitsMenager.StartCoroutine(targetTile.unit.SpellDamage(res));
		}
		yield break;
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectOngoingAreaDamage";
			string text = string.Empty;
			effectDescription.args.Clear();
			DamageDie[] array = damageDies;
			foreach (DamageDie damageDie in array)
			{
				text = text + "\n" + damageDie.count + "d" + damageDie.dieType + " " + Localization.instance.Get(damageDie.damageType.ToString());
			}
			effectDescription.args.Add(text);
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectOngoingAreaDamage";
		string text = string.Empty;
		effectDescription.args.Clear();
		DamageDie[] array = damageDies;
		foreach (DamageDie damageDie in array)
		{
			text = text + "\n" + damageDie.count + "d" + damageDie.dieType + " " + Localization.instance.Get(damageDie.damageType.ToString());
		}
		effectDescription.args.Add(text);
		return effectDescription;
	}
}
