using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class HypnoticFlameEffect : OngoingEffect
{
	public int SecondaryVisualEffect;
	[XmlIgnore]
	public SpellResolutionResults res;
	[XmlIgnore]
	public EffectTargetEnum effectTarget;
	[XmlIgnore]
	private SpellAreaOfEffect aoe;
	public override IEnumerator Apply(BattleTile target)
	{
		if (!added)
		{
			target.currentTacticalSpells[target.currentTacticalSpells.Count - 1].effects.Add(this);
			originalTarget = target;
		}
		IEnumerator applying = ApplyEffect();
		while (applying.MoveNext())
		{
			yield return applying.Current;
		}
		if (duration-- <= 0)
		{
			Remove(target);
		}
		FinishApplying();
		yield break;
	}
	public override IEnumerator ApplyEffect()
	{
		foreach (BattleTile spellTarget in SpellManager.GetSpellTargets(originalTarget, aoe))
		{
			if (originalTarget.unit != null && spellTarget.unit != null)
			{
				res = D20SpellEngine.ResolveSpell(spellTarget.unit.Stats, spellToResolveForLater);
				if (SpellManager.CheckResolution(originalTarget.unit, res, savedBehaviour))
				{
					BattleGlobal.combatLog.LogNewUnitEffect("is dazzled", spellTarget);
					spellTarget.unit.CurrentMovementPoints = 0;
				}
			}
		}
		yield break;
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectHypnoticFlame";
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectHypnoticFlame";
		return effectDescription;
	}
}
