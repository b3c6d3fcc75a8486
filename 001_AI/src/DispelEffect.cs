using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DispelEffect : SpellEffect
{
	public float dispelModifier;
	public bool force;

	public override System.Collections.IEnumerator Apply(BattleTile targetTile)
	{

		if (targetTile.unit != null)
		{
			// start the spell window, wait for the result and remove the spell
			yield return Singleton<WorldCombatManager>.Me.StartCoroutine(DispelPanel.ShowDispelWindow(targetTile.unit,
				dispelModifier, targetTile.currentTacticalSpells[targetTile.currentTacticalSpells.Count - 1].manaCastCost, targetTile.unit, force));
			FinishApplying();
			BattleGlobal.unitsMenager.CheckArmyWalkable(targetTile.unit, true);
		}

	}
	public override IEnumerator CEApply(TacticalSpell originalSpell)
	{
		foreach (BattleUnit u in BattleUnitsMenager.AllAliveUnits)
		{
			if(originalSpell.spellOwner == u.worldUnit.army.faction)
				continue;

			int dispellerCost = originalSpell.manaCastCost;
			if (u.Stats.localFlags[(int)UnitEnchantmentFlags.Flags.ImmunityToDispelsAgainstUnit] > 0)
			{
				//only remove SpellLockEffect
				StrategicSpell spell = u.currentStrategicSpells.Find(a => a.effects.Find(b => b.GetType() == typeof(SpellLockEffect)) != null);
				if (force)
				{
					GlobalEnchantmentContainer gec = spell.container;
					gec.Remove();
					for (int i = gec.owner.globalUnitEnchantments.Count; i > 0; --i)
					{
						if (gec.owner.globalUnitEnchantments[i - 1].killMe)
							gec.owner.globalUnitEnchantments.RemoveAt(i - 1);
					}

					for (int i = gec.owner.temporaryUnitEnchantments.Count; i > 0; --i)
					{
						if (gec.owner.temporaryUnitEnchantments[i - 1].killMe)
							gec.owner.temporaryUnitEnchantments.RemoveAt(i - 1);
					}
				}
				else if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier,
					BattleTurnControl.currentFaction as WorldSorcererLord, spell.container.owner))
				{
					GlobalEnchantmentContainer gec = spell.container;
					gec.Remove();
					for (int i = gec.owner.globalUnitEnchantments.Count; i > 0; --i)
					{
						if (gec.owner.globalUnitEnchantments[i - 1].killMe)
							gec.owner.globalUnitEnchantments.RemoveAt(i - 1);
					}

					for (int i = gec.owner.temporaryUnitEnchantments.Count; i > 0; --i)
					{
						if (gec.owner.temporaryUnitEnchantments[i - 1].killMe)
							gec.owner.temporaryUnitEnchantments.RemoveAt(i - 1);
					}
				}
				continue;
			}

			//remove tactical enchantments
			for (int i = u.currentTacticalSpells.Count; i > 0; --i)
			{
				TacticalSpell lastSpell = u.currentTacticalSpells[i - 1];

				if (lastSpell.isCE)
				{
					continue;
				}

				if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(dispellerCost, u.currentTacticalSpells[i - 1].manaCastCost, dispelModifier,
					BattleTurnControl.currentFaction as WorldSorcererLord, u.currentTacticalSpells[i - 1].spellOwner))
				{
					lastSpell.RemoveSpell(u);
					u.currentTacticalSpells.Remove(lastSpell);
				}
			}

			//remove strategic buffs
			for (int i = u.worldUnit.defaultStrategicSpells.Count; i > 0; --i)
			{
				StrategicSpell lastSpell = u.worldUnit.defaultStrategicSpells[i - 1];

				// remove local buffs only
				if (lastSpell.isGlobal)
				{
					continue;
				}

				if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(dispellerCost, lastSpell.manaCastCost, dispelModifier,
					BattleTurnControl.currentFaction as WorldSorcererLord, lastSpell.container.owner))
				{
					lastSpell.container.Remove();
					for (int j = lastSpell.container.owner.globalUnitEnchantments.Count; j > 0; --j)
					{
						if (lastSpell.container.owner.globalUnitEnchantments[j - 1].killMe)
						{
							lastSpell.container.owner.globalUnitEnchantments.RemoveAt(j - 1);
						}
					}

					for (int j = lastSpell.container.owner.temporaryUnitEnchantments.Count; j > 0; --j)
					{
						if (lastSpell.container.owner.temporaryUnitEnchantments[j - 1].killMe)
							lastSpell.container.owner.temporaryUnitEnchantments.RemoveAt(j - 1);
					}
				}
			}
		}

		FinishApplying();

		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		if (force)
		{
			effectDescription.key = "effectDispel_forced";
		}
		else
		{
			effectDescription.key = "effectDispel";
			effectDescription.args.Clear();
			effectDescription.args.Add(dispelModifier.ToString());
		}

		return effectDescription;
	}
}
