using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

[Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MeteorStormEffect : SpellEffect
{
	[XmlElement("damageDies")]
	public DamageDie[] damageDies;
	public int destructionChance;

	[XmlIgnore]
	public int selectedPlaneID;

	public MeteorStormEffect()
	{
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!this.added)
		{
			this.added = true;
			this.selectedPlaneID = WorldMapControl.controledPlane.id;
			AddItself(lord);
			MeteorStorm(lord);
		}
		else
		{
			MeteorStorm(lord);
		}
		FinishApplying();
		yield break;
	}

	public void MeteorStorm(WorldSorcererLord lord)
	{
		foreach (WorldFaction currentFaction in WorldTurnManager.ActiveFactions)
		{
			if (currentFaction == WorldGlobal.guardiansFaction) { continue; }

			if (currentFaction != strategicSpellParent.container.owner)
			{
				foreach (WFCity fCity in currentFaction.cities)
				{
					if (fCity.tile.plane.id != selectedPlaneID)
					{
						continue;
					}

					if (fCity.tile.IsVisibleByCurrentPlayer)
					{
						Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(strategicSpellParent.spellVisualType, fCity.tile, strategicSpellParent));
					}

					for (int w = fCity.buildings.Count; w > 0; w--)
					{
						if (!fCity.buildings[w - 1].underConstruction)
						{
							if (destructionChance < 100)
							{
								if (UnityEngine.Random.Range(0, 100) <= destructionChance)
								{
									if (fCity.CapturedBy.isControledByPlayer)
									{
										WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(fCity, fCity.buildings[w - 1], null);
									}
									fCity.RemoveBuilding(fCity.buildings[w - 1], true);
								}
							}
							else
							{
								if (fCity.CapturedBy.isControledByPlayer)
								{
									WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(fCity, fCity.buildings[w - 1], null);
								}
								fCity.RemoveBuilding(fCity.buildings[w - 1], true);
							}
						}
					}

				}
			}
			for (int i = currentFaction.armies.Count - 1; i >= 0; i--)
			{
				if (currentFaction.armies[i].Tile.plane.id != selectedPlaneID)
				{
					continue;
				}

				if (currentFaction.armies[i].Tile.worldFeature != null && currentFaction.armies[i].Tile.worldFeature.GetType() == typeof(WFCity))
				{
					continue;
				}

				SpellResolutionInformation sInformation = strategicSpellParent.PrepareSpellInformation();

				if (currentFaction.armies[i].Tile.IsVisibleByCurrentPlayer)
				{
					Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(this.strategicSpellParent.spellVisualType, currentFaction.armies[i].Tile, this.strategicSpellParent));
				}
				for (int k = currentFaction.armies[i].units.Count - 1; k >= 0; k--)
				{
					SpellResolutionResults sResult = D20SpellEngine.ResolveSpell(currentFaction.armies[i].units[k].stats, sInformation);
					if (SpellManager.CheckResolution(currentFaction.armies[i].units[k], sResult, this.savedBehaviour))
					{
						AttackResults attackResults = D20SpellEngine.CalculateSpellDamage(currentFaction.armies[i].units[k].stats, SpellManager.DieConverter(this.damageDies), sResult);
						currentFaction.armies[i].units[k].stats.WorldSpellDamage(attackResults);
						if (currentFaction.armies[i].units[k].stats.hitPoints <= 0)
						{
							Singleton<WorldArmyManager>.Me.RemoveUnit(currentFaction.armies[i].units[k], UnitRemoveCause.DAMAGE, true);
						}
					}
				}
			}
		}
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
		this.effectDescription.key = "effectMeteorStorm";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(this.destructionChance.ToString());
		this.effectDescription.args.Add(D20Utils.DiceToString(Enumerable.ToList<DamageDie>(this.damageDies)));
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectMeteorStorm";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(this.destructionChance.ToString());
		this.effectDescription.args.Add(D20Utils.DiceToString(Enumerable.ToList<DamageDie>(this.damageDies)));
		return this.effectDescription;
	}

	public override string Save()
	{
		return selectedPlaneID.ToString();
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		selectedPlaneID = Convert.ToInt32(saveData[0]);
		AddItself(targetLord);
		added = true;
	}
}
