using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Random = UnityEngine.Random;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DomainofStormsEffect : SpellEffect
{
	[XmlElement("damageDies", typeof(DamageDie))]
	public DamageDie[] damageDies;
	public int maxDieType;
	public int maxDieCount;

	[XmlIgnore]
	public int selectedPlaneID;

	public override System.Collections.IEnumerator Apply(WorldSorcererLord lord)
	{
		if(added == false)
		{
			added = true;

			selectedPlaneID = WorldMapControl.controledPlane.id;
			WorldMapControl.controledPlane.planeFlags[(int)PlaneFlags.Flags.DomainofStorms]++;

			foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
			{
				if(f.factionID != lord.factionID)
				{
					f.factionFlags[(int)FactionFlags.Flags.DomainofStorms]++;
				}
			}

			AddItself(lord);
			DomainofStorms(lord);
		}
		else
			DomainofStorms(lord);

		FinishApplying();
		yield break;
	}

	public void DomainofStorms(WorldSorcererLord lord)
	{
		List<WorldUnitData> allValidUnits = new List<WorldUnitData>();

		foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
		{
			if (f == lord)
				continue;

			for (int i = f.armies.Count - 1; i >= 0; --i)
			{
				if (f.armies[i].Tile.plane.id != selectedPlaneID)
					continue;

				allValidUnits.AddRange(f.armies[i].units);

				SpellResolutionInformation resInfo = strategicSpellParent.PrepareSpellInformation();
				if (f.armies[i].Tile.IsVisibleByCurrentPlayer)
					Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(strategicSpellParent.spellVisualType, f.armies[i].Tile, strategicSpellParent));
				
				for (int j = f.armies[i].units.Count - 1; j >= 0; --j)
				{
					WorldUnitData unit = f.armies[i].units[j];
					if (unit.HasFlying)
						continue;

					SpellResolutionResults resResults = D20SpellEngine.ResolveSpell(unit.stats, resInfo);

					if (SpellManager.CheckResolution(unit, resResults, savedBehaviour))
					{
						AttackResults dmg = D20SpellEngine.CalculateSpellDamage(unit.stats, SpellManager.DieConverter(damageDies), resResults);
						unit.stats.WorldSpellDamage(dmg);

						if (unit.stats.hitPoints <= 0)
						{
							Singleton<WorldArmyManager>.Me.RemoveUnit(unit, UnitRemoveCause.DAMAGE, true);
							allValidUnits.Remove(unit);
						}
					}
				}
			}
		}

		int rolled = 0;

		for (int i = 0; i < maxDieCount; ++i)
		{
			rolled += Random.Range(1, maxDieType + 1);
		}

		for (int i = 0; i < rolled; ++i)
		{
			if (allValidUnits.Count == 0)
				return;

			WorldUnitData unit = allValidUnits[Random.Range(0, allValidUnits.Count)];
			SpellResolutionInformation resInfo = strategicSpellParent.PrepareSpellInformation();

			Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(strategicSpellParent.spellVisualType, unit.army.Tile, strategicSpellParent));

			SpellResolutionResults resResults = D20SpellEngine.ResolveSpell(unit.stats, resInfo);

			if (SpellManager.CheckResolution(unit, resResults, savedBehaviour))
			{
				AttackResults dmg = D20SpellEngine.CalculateSpellDamage(unit.stats, SpellManager.DieConverter(damageDies), resResults);
				unit.stats.WorldSpellDamage(dmg);

				if (unit.stats.hitPoints <= 0)
				{
					Singleton<WorldArmyManager>.Me.RemoveUnit(unit, UnitRemoveCause.DAMAGE, true);
					allValidUnits.Remove(unit);
				}
			}
		}
	}

	public override void Remove(WorldSorcererLord lord)
	{
		WorldUniverse.planes.Find(a => a.id == selectedPlaneID).planeFlags[(int)PlaneFlags.Flags.DomainofStorms]--;

		foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
		{
			if (f.factionID != lord.factionID)
			{
				f.factionFlags[(int)FactionFlags.Flags.DomainofStorms]--;
			}
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectDomainofStorms";
			effectDescription.args.Clear();
			effectDescription.args.Clear();
			effectDescription.args.Add(maxDieCount + "d" + maxDieType);
			effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));
			effectDescription.args.Add("-2");
			effectDescription.args.Add("-1");

			return true;
		}

		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDomainofStorms";
		effectDescription.args.Clear();
		effectDescription.args.Add(maxDieCount + "d" + maxDieType);
		effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));
		effectDescription.args.Add("-2");
		effectDescription.args.Add("-1");

		return effectDescription;
	}

	public override string Save()
	{
		return selectedPlaneID.ToString();
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		selectedPlaneID = Convert.ToInt32(saveData[0]);
		WorldUniverse.planes.Find(a => a.id == selectedPlaneID).planeFlags[(int)PlaneFlags.Flags.DomainofStorms]++;

		foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
		{
			if (f.factionID != targetLord.factionID)
			{
				f.factionFlags[(int)FactionFlags.Flags.DomainofStorms]++;
			}
		}

		AddItself(targetLord);
		strategicSpellParent = targetLord.spellsAffectingLord[targetLord.spellsAffectingLord.Count - 1];
		added = true;
	}
}
