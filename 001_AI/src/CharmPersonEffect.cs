using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class CharmPersonEffect: SpellEffect
{
	[XmlIgnoreAttribute()]
	public int duration;
	[XmlIgnoreAttribute()]
	public int defaultDuration;
	
	[XmlIgnoreAttribute()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	
	public CharmPersonEffect()
	{
		
	}
	
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (!appliedOnce && targetTile.unit != null)
		{
			if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !appliedOnce)
			{
				AddItself(targetTile.unit);
				
				BattleUnitsMenager.charmedUnits.Add(targetTile.unit);
				if (BattleTurnControl.currentFaction == BattleTurnControl.defenderFaction)
				{
					BattleUnitsMenager.defender.units.Add(targetTile.unit.worldUnit);
					BattleUnitsMenager.defenderUnits.Add(targetTile.unit as BattleUnit);
					BattleUnitsMenager.attacker.units.Remove(targetTile.unit.worldUnit);
					BattleUnitsMenager.attackerUnits.Remove(targetTile.unit as BattleUnit);
					BattleGlobal.battleProjector.MarkTile(targetTile.unit, true);
					FinishApplying();
					if (BattleUnitsMenager.AttackerIsDead)
					{
						yield return WorldCombatManager.Me.StartCoroutine(BattleGlobal.me.EndBattle(false));
					}
				}
				else
				{
					BattleUnitsMenager.attacker.units.Add(targetTile.unit.worldUnit);
					BattleUnitsMenager.attackerUnits.Add(targetTile.unit as BattleUnit);
					BattleUnitsMenager.defender.units.Remove(targetTile.unit.worldUnit);
					BattleUnitsMenager.defenderUnits.Remove(targetTile.unit as BattleUnit);
					BattleGlobal.battleProjector.MarkTile(targetTile.unit, true);
					FinishApplying();
					if (BattleUnitsMenager.DefenderIsDead)
					{
						yield return WorldCombatManager.Me.StartCoroutine(BattleGlobal.me.EndBattle(false));
					}
				}
			}
			else
			{
				FinishApplying();	
			}
		}
		else
		{
			FinishApplying();	
		}
		appliedOnce = true;
	}
	
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (BattleGlobal.battleEnded) return;
		if (BattleUnitsMenager.charmedUnits.Contains(targetTile.unit)) BattleUnitsMenager.charmedUnits.Remove(targetTile.unit);
		if (unitDied)
		{
			return;
		}
		if (BattleUnitsMenager.DefenderAliveUnits.Contains(targetTile.unit))
		{
			BattleUnitsMenager.attacker.units.Add(targetTile.unit.worldUnit);
			BattleUnitsMenager.attackerUnits.Add(targetTile.unit as BattleUnit);
			BattleUnitsMenager.defenderUnits.Remove(targetTile.unit as BattleUnit);
			BattleUnitsMenager.defender.units.Remove(targetTile.unit.worldUnit);
			BattleGlobal.battleProjector.MarkTile(targetTile.unit, true);
		}
		else
		{
			BattleUnitsMenager.defender.units.Add(targetTile.unit.worldUnit);
			BattleUnitsMenager.defenderUnits.Add(targetTile.unit as BattleUnit);
			BattleUnitsMenager.attackerUnits.Remove(targetTile.unit as BattleUnit);
			BattleUnitsMenager.attacker.units.Remove(targetTile.unit.worldUnit);
			BattleGlobal.battleProjector.MarkTile(targetTile.unit, true);
		}
	}
	
	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
		{
			WFCity sCircle = (WorldTurnManager.currentFaction as WorldSorcererLord).summmoningCircle;
			WorldArmyManager.Me.Transfer(targetUnit, WorldTurnManager.currentFaction, sCircle.tile, false);
		}
		FinishApplying();
		yield break;
	}
	
	public override bool AppliedEffectInfo()
	{
		effectDescription.key = "effectCharmPerson";
		return true;
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectCharmPerson";
		return effectDescription;
	}
}
