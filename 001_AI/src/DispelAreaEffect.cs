using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DispelAreaEffect : SpellEffect
{
	public float dispelModifier;
	public bool force;

	public override System.Collections.IEnumerator Apply(WorldTileData targetTile)
	{
		// remove tile enc.
		if (targetTile.worldFeature != null && targetTile.worldFeature.GetType() == typeof(WFCity))
		{
			WFCity tempCity = targetTile.worldFeature as WFCity;

			for (int i = tempCity.activeSpells.Count - 1; i >= 0; --i)
			{
				if (tempCity.activeSpells[i].isGlobal)
					continue; // considering CE only

				if (force)
				{
					tempCity.activeSpells[i].container.Remove();
				}
				else if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(targetTile.activeSpells[targetTile.activeSpells.Count - 1].manaCastCost, tempCity.activeSpells[i].manaCastCost, dispelModifier, WorldTurnManager.currentFaction as WorldSorcererLord))
				{
					tempCity.activeSpells[i].container.Remove();
					tempCity.activeSpells[i].container.owner.globalCityEnchantments.Remove(tempCity.activeSpells[i].container as GlobalCityEnchantmentContainer);
				}
			}
		}
		if(targetTile.army != null)
		{

			foreach(WorldUnitData unit in targetTile.army.units)
			{
				StrategicSpell lockSpell = unit.defaultStrategicSpells.Find(a => a.effects.Find(b=> b.GetType() == typeof(SpellLockEffect)) != null);

				if(lockSpell != null)
				{
					if (force)
					{
						lockSpell.container.Remove();
					}
					else if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(targetTile.activeSpells[targetTile.activeSpells.Count - 1].manaCastCost, lockSpell.manaCastCost, dispelModifier, WorldTurnManager.currentFaction as WorldSorcererLord))
					{
						lockSpell.container.Remove();
					}
				}
				else
				{
					for (int i = unit.defaultStrategicSpells.Count; i > 0; --i)
					{
						StrategicSpell spell = unit.defaultStrategicSpells[i - 1];
						if (spell.isGlobal)
							continue; // considering local buffs only

						if (force)
						{
							spell.container.Remove();
						}
						else if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(targetTile.activeSpells[targetTile.activeSpells.Count - 1].manaCastCost, spell.manaCastCost, dispelModifier, WorldTurnManager.currentFaction as WorldSorcererLord))
						{
							spell.container.Remove();
							spell.container.owner.globalUnitEnchantments.Remove(spell.container as GlobalUnitEnchantmentContainer);
						}
					}
				}
			}

			Singleton<WorldArmyManager>.Me.CheckArmyWalkable(targetTile.army, true);
		}
		// remove strategic buffs
		for (int i = targetTile.activeSpells.Count; i > 0; --i)
		{
			StrategicSpell spell = targetTile.activeSpells[i - 1];
			if (spell.isGlobal)
				continue; // considering CE only

			if (force)
			{
				spell.container.Remove();
			}
			else if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(targetTile.activeSpells[targetTile.activeSpells.Count - 1].manaCastCost, spell.manaCastCost, dispelModifier, WorldTurnManager.currentFaction as WorldSorcererLord))
			{
				spell.container.Remove();
				spell.container.owner.globalTileEnchantments.Remove(spell.container as GlobalTileEnchantmentContainer);
			}
		}

		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		if (force)
		{
			effectDescription.key = "effectDispelArea_forced";
		}
		else
		{
			effectDescription.key = "effectDispelArea";
			effectDescription.args.Clear();
			effectDescription.args.Add(dispelModifier.ToString());
		}

		return effectDescription;
	}
}
