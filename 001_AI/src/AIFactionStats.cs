/*
 * Holds one AI sorcerer lord's personality and diplomatic state and turns it into the numbers that
 * army, garrison, scouting and diplomacy decisions read. Setup runs through SetDataFromTemplate,
 * which stores the template's sliders and then layers characteristic influences on top. It is
 * followed by SetDiplomacySliders, which builds one AIDiplomacyStats per other sorcerer from start
 * parameters or defaults, then adds racial influences. Most getters either return a tuning
 * constant from AIConstants or scale one by a base slider's clamped or custom-normalized value.
 * Map ranges are the controlled plane's width times a percentage and the orders range multiplier,
 * while relation queries filter diplomacyStats to met factions and count or group them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine;

public class AIFactionStats
{
	/// <summary>
	/// Built lazily by BaseSliders from customSliders and never rebuilt while non-null, so a later
	/// SetBaseSliders call does not change it.
	/// </summary>
	public Dictionary<AIBaseSliderType, AIBaseSlider> baseSliders;
	private List<AIBaseSlider> customSliders = new List<AIBaseSlider>();
	/// <summary>
	/// A negative value means the mood has not been rolled yet.
	/// </summary>
	private float mood = -1.0f;
	public AISorcererStatsTemplate template;
	private WorldSorcererLord owner;
	/// <summary>
	/// Holds one entry per other sorcerer, filled by SetDiplomacySliders.
	/// </summary>
	public Dictionary<WorldFaction, AIDiplomacyStats> diplomacyStats = new Dictionary<WorldFaction, AIDiplomacyStats>();
	public int lastCheckStrengthPosition;
	public List<AICharacteristic> characteristics = new List<AICharacteristic>();
	public List<AIDiplomacyRequestHistory> requestsHistory = new List<AIDiplomacyRequestHistory>();


	public Dictionary<AIBaseSliderType, AIBaseSlider> BaseSliders
	{
		get
		{
			// Each slider is cloned, so characteristic influences added later change this
			// dictionary and not the source list. A type that appears twice is logged, and then
			// Dictionary.Add throws.
			if (baseSliders == null)
			{
				baseSliders = new Dictionary<AIBaseSliderType, AIBaseSlider>();
				foreach (var bs in customSliders)
				{
					if (baseSliders.ContainsKey(bs.type))
						Debug.Log(bs.type);
					baseSliders.Add(bs.type, bs.Clone() as AIBaseSlider);
				}
			}
			return baseSliders;
		}
	}

	public float Mood
	{
		get
		{
			// The first read rolls a random mood in [0,1] and keeps it. Assigning any negative
			// value makes the next read roll again.
			if (mood < 0.0f)
				mood = Random.value;
			return mood;
		}
		set
		{
			mood = value;
		}
	}

	public bool AtWar
	{
		get
		{
			// Only factions already met count toward being at war.
			foreach (var ds in diplomacyStats.Values)
				if (ds.everMet && ds.AtWar)
				{
					return true;
				}
			return false;
		}
	}

	public int AtWarCount
	{
		get
		{
			int count = 0;
			foreach (var ds in diplomacyStats.Values)
				if (ds.everMet && ds.AtWar)
					++count;
			return count;
		}
	}

	/// <summary>
	/// Field armies start from 1.5 and every other type from 1.2, scaled by (QQ_ARMIES + 100) /
	/// 100. If QQ_ARMIES clamps to 50, a field army gets 1.5 × 1.5 = 2.25.
	/// </summary>
	public float GetNewArmyRatio(AIArmyType type)
	{
		float ratio = 1.2f;
		switch (type)
		{
		case AIArmyType.FIELD:
			ratio = 1.5f;
			break;
		}

		return ratio * ((BaseSliders[AIBaseSliderType.QQ_ARMIES].ClampedValue + 100.0f) / 100.0f);
	}

	public void GetNewArmyMeleeRangedRatio(AIArmyType type, out int melee, out int caster, out int ranged)
	{
		AIArmySquadInfo squadInfo = AIConstants.Other.GetBaseArmySquadInfo(type);
		melee = squadInfo.meleeRatio;
		caster = squadInfo.casterRatio;
		ranged = squadInfo.rangedRatio;
	}

	/// <summary>
	/// Only field armies get a nonzero value, half of the clamped QQ_ARMIES, so 40 gives 20.
	/// </summary>
	public float GetNewArmyDropStrengthPercentage(AIArmyType type)
	{
		switch (type)
		{
		case AIArmyType.FIELD:
			return BaseSliders[AIBaseSliderType.QQ_ARMIES].ClampedValue / 2.0f;
		default:
			return 0.0f;
		}
	}

	public float GetGarrisonsCitiesRatio()
	{
		return AIConstants.Other.garrisonCitiesRatio;
	}

	public float GetPatrolGarrisonsRatio()
	{
		return AIConstants.Other.patrolGarrisonRatio;
	}

	/// <summary>
	/// Reverted normalization maps EXPLORATION_ISOLATION at its minimum to a factor of 1.5 and at
	/// its maximum to 0.5, so a higher slider means fewer scouts.
	/// </summary>
	public float GetScoutArmiesRatio()
	{
		return AIConstants.Other.scoutArmiesRatio *
			BaseSliders[AIBaseSliderType.EXPLORATION_ISOLATION].GetCustomNormalizationValue(0.5f, 1.5f, true);
	}

	public float GetFieldArmiesRatio()
	{
		return AIConstants.Other.fieldArmiesRatio;
	}

	public int GetSiegeArmiesMaxCount()
	{
		return AIConstants.Other.siegeMaxCount;
	}

	/// <summary>
	/// The range helpers below share this rule, so a width of 200, a percent of 0.1 and a
	/// multiplier of 1 round to 20 tiles.
	/// </summary>
	public int GetFieldDestRange()
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width * AIConstants.Other.fieldDestRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	/// <summary>
	/// Population is counted in thousands and scaled by the fort or city modifier, so 4,500 people
	/// with a modifier of 2 round to 9.
	/// </summary>
	public int GetGarrisonPopulationCount(WFCity c)
	{
		if (c.isFort)
			return Mathf.RoundToInt((c.CurrentPopulation / 1000.0f) * AIConstants.Other.garrisonPopulationFortMod);

		return Mathf.RoundToInt((c.CurrentPopulation / 1000.0f) * AIConstants.Other.garrisonPopulationCityMod);
	}

	public int GetPatrolCityRange(WFCity c)
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width * AIConstants.Other.patrolCityRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	public int GetWinFeaturesBattlesCityRange()
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width *
								AIConstants.CheatConsts.winFeaturesBattlesCityRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	public int GetScoutUnexploredTiles(WFCity c)
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width * AIConstants.Other.scoutUnexploredTilesRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	public int GetScoutAttackFeaturesRange()
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width * AIConstants.Other.scoutAttackFeaturesRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	public int GetPatrolAttackRoamingsRange()
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width * AIConstants.Other.patrolAttackRoamingsRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	public int GetPatrolAttackFeaturesRange()
	{
		return Mathf.RoundToInt(WorldMapControl.controledPlane.width * AIConstants.Other.patrolAttackFeaturesRangePercent *
								AIConstants.CheatConsts.ordersRangeMult);
	}

	/// <summary>
	/// Sums randomWarChance over all characteristics, skipping any that have no influence data. No
	/// characteristics give 0.
	/// </summary>
	public float GetRandomWarChance()
	{
		float result = 0.0f;
		foreach (var c in characteristics)
		{
			var chi = AIConstants.GetCharacteristicInfluence(c);

			if (chi != null)
				result += chi.randomWarChance;
		}
		return result;
	}

	public float GetTruceAFNSliderValue()
	{
		return AIConstants.Diplomacy.truceAFNBaseValue;
	}

	public float GetPeaceAFSliderValue()
	{
		return AIConstants.Diplomacy.peaceAFNBaseValue;
	}

	public float GetTruceLossesRatio()
	{
		return AIConstants.Diplomacy.truceLossesRatio;
	}

	public float GetPeaceLossesRatio()
	{
		return AIConstants.Diplomacy.peaceLossesRatio;
	}

	/// <summary>
	/// Runs the grouping only for its count and discards the groups.
	/// </summary>
	public int GetWars()
	{
		var sorcerers = new List<List<WorldSorcererLord>>();
		return GetWars(out sorcerers);
	}

	/// <summary>
	/// Groups the sorcerers at war into fronts in one greedy pass. Each one joins the first group
	/// that holds a member whose alliance list includes it, and otherwise starts a new group.
	/// Groups are never merged, so the count depends on list order and on each member's own view of
	/// its alliances.
	/// </summary>
	public int GetWars(out List<List<WorldSorcererLord>> wars)
	{
		var list = GetSorcerersAtWar();
		wars = new List<List<WorldSorcererLord>>();

		foreach (var s in list)
		{
			// With no groups yet, the first sorcerer starts one.
			if (wars.Count == 0)
			{
				var l = new List<WorldSorcererLord>();
				l.Add(s);
				wars.Add(l);
			}
			else
			{
				bool found = false;
				List<WorldSorcererLord> warGroup = null;
				foreach (var l in wars)
				{
					foreach (var ss in l)
					{
						if (ss.AIStats.GetSorcerersWithAlliance().Contains(s))
						{
							found = true;
							warGroup = l;
							break;
						}
					}
					if (found)
						break;
				}
				if (found)
					warGroup.Add(s);
				else
				{
					var ll = new List<WorldSorcererLord>();
					ll.Add(s);
					wars.Add(ll);
				}
			}
		}

		return wars.Count;
	}

	public int GetTrucePeaceWarsCount()
	{
		return AIConstants.Diplomacy.trucePeaceWarsCount;
	}

	public int GetTruceNoAttackTurnCount()
	{
		return AIConstants.Diplomacy.truceNoAttackTurnCount;
	}

	public int GetPeaceNoAttackTurnCount()
	{
		return AIConstants.Diplomacy.peaceNoAttackTurnCount;
	}

	public int GetTrucePeaceHLValue()
	{
		return AIConstants.Diplomacy.trucePeaceHLValue;
	}

	public int GetDefAllianceWarsCount()
	{
		return AIConstants.Diplomacy.defAllianceWarsCount;
	}

	public int GetDefAllianceCityDistance(WFCity c)
	{
		// Uses the city's own plane width rather than the controlled plane's.
		return Mathf.RoundToInt(AIConstants.Diplomacy.defAllianceCityDistance * c.tile.plane.width);
	}

	public int GetAllianceCEMyHLValue()
	{
		return AIConstants.Diplomacy.allianceCEMyHLValue;
	}

	public int GetAllianceCEEnemyHLValue()
	{
		return AIConstants.Diplomacy.allianceCEEnemyHLValue;
	}

	public float GetTBUPChance()
	{
		return AIConstants.Other.tBUPBaseChance;
	}

	public int GetTBUPUnitsCountBias()
	{
		return AIConstants.Other.tBUPUnitsCountBias;
	}

	public float GetMinimumAverageCitiesPopulation()
	{
		// QQ_CITIES scales the base population between 0.5 and 0.8 of itself.
		return AIConstants.Other.baseAverageCitiesPopulation * BaseSliders[AIBaseSliderType.QQ_CITIES].GetCustomNormalizationValue(0.5f, 0.8f, false);
	}

	public float GetCorruptersCountRatio()
	{
		return AIConstants.Other.corruptersCountRatio;
	}

	public float GetPurifiersCountRatio()
	{
		return AIConstants.Other.purifiersCountRatio;
	}

	/// <summary>
	/// Order matters here. SetBaseSliders must fill customSliders before SetCharacteristics first
	/// reads BaseSliders, which builds the dictionary from them.
	/// </summary>
	public void SetDataFromTemplate(AISorcererStatsTemplate template)
	{
		this.template = template;
		this.characteristics = new List<AICharacteristic>(template.characteristics);
		SetBaseSliders(template.baseSlidersList);
		SetCharacteristics(template.characteristics);
	}

	public void SetBaseSliders(List<AIBaseSlider> custom)
	{
		// The list is kept by reference, so the missing types below are appended to the caller's
		// list, such as the template's.
		customSliders = custom;

		// Every enum type gets a zero slider when it is absent, so BaseSliders lookups by any type
		// find a key.
		foreach (AIBaseSliderType type in Enum.GetValues(typeof(AIBaseSliderType)))
		{
			if (customSliders.Count(s => s.type == type) == 0)
			{
				AIBaseSlider s2 = new AIBaseSlider();
				s2.type = type;
				s2.value = 0.0f;
				customSliders.Add(s2);
			}
		}
	}

	public void SetCharacteristics(List<AICharacteristic> custom)
	{
		// Influences are added to the current slider values, so applying the same characteristics
		// twice doubles their effect.
		this.characteristics = new List<AICharacteristic>(custom);
		foreach (var c in custom)
		{
			var influences = AIConstants.GetCharacteristicBaseInfluence(c);
			foreach (var b in influences)
			{
				if (BaseSliders[b.baseSlider] != null)
					BaseSliders[b.baseSlider].value += b.value;
			}
		}
	}

	public void SetDiplomacySliders(WorldSorcererLord owner)
	{
		// GetSorcerersWithState reads owner later when both is true.
		this.owner = owner;
		foreach (WorldSorcererLord s in WorldTurnManager.Sorcerers)
		{
			if (s == owner)
				continue;
			AIDiplomacyStats btemp = null;
			// Start parameters are used only when both lords have templates and the owner's
			// template has an entry whose otherLord matches the other lord's template id.
			// Otherwise the three default sliders are created.
			if (owner.AIStats.template != null && owner.AIStats.template.startParams != null &&
				s.AIStats.template != null && owner.AIStats.template.startParams.Count(sp => sp.otherLord == s.AIStats.template.id) > 0)
				btemp = new AIDiplomacyStats(owner.AIStats.template.startParams.Find(sp => sp.otherLord == s.AIStats.template.id), owner, s);
			else
				btemp = new AIDiplomacyStats(new List<AIDiplomacySliderType>() { AIDiplomacySliderType.HATE_LIKE, AIDiplomacySliderType.AFRAID_NOT, AIDiplomacySliderType.WAR_ALLIANCE }, owner, s);
			var infl = AIConstants.GetRacialDiplomacyInfluence(owner.race, s.race);
			// Racial influences adjust only the sliders this stats object has.
			foreach (var i in infl)
			{
				if (btemp.DiplomacySliders.ContainsKey(i.diplomacySlider))
					btemp.DiplomacySliders[i.diplomacySlider].Value += i.value;
			}
			// Add throws if the sorcerer is already present, so this runs once per lord.
			diplomacyStats.Add(s, btemp);
		}
	}

	public List<WorldSorcererLord> GetSorcerersWithStates(List<AIRelationsState> states)
	{
		var sorcererList = new List<WorldSorcererLord>();
		foreach (KeyValuePair<WorldFaction, AIDiplomacyStats> kvp in diplomacyStats)
		{
			// Non-sorcerer and never-met factions are skipped whatever their state.
			if (!(kvp.Key.IsSorcerer && kvp.Value.everMet))
				continue;

			if (states.Contains(kvp.Value.CurrentState))
				sorcererList.Add(kvp.Key as WorldSorcererLord);
		}
		return sorcererList;
	}

	public List<WorldSorcererLord> GetSorcerersWithState(AIRelationsState state, bool both)
	{
		// With both set, the result also includes met opponents whose own stats toward owner are
		// in this state. Distinct removes lords found from both sides.
		if (both)
		{
			var sorcererList = (from kvp in diplomacyStats
					   where (kvp.Value.everMet && kvp.Key.IsSorcerer && kvp.Value.CurrentState == state)
					   select kvp.Key).Cast<WorldSorcererLord>().ToList();
			foreach (var l in Opponents)
			{
				// Reads the opponent's dictionary by owner, which needs SetDiplomacySliders to
				// have run on both lords.
				if (l.AIStats.diplomacyStats[owner].CurrentState == state)
				{
					sorcererList.Add(l);
				}
			}

			return sorcererList.Distinct().ToList();
		}
		else
			return (from kvp in diplomacyStats
					where (kvp.Value.everMet && kvp.Key.IsSorcerer && kvp.Value.CurrentState == state)
					select kvp.Key).Cast<WorldSorcererLord>().ToList();
	}

	public List<WorldSorcererLord> GetSorcerersWithAlliance()
	{
		return GetSorcerersWithStates(new List<AIRelationsState>() { AIRelationsState.ALLIANCE, AIRelationsState.DEFENSE_ALLIANCE });
	}

	public List<WorldSorcererLord> GetSorcerersAtWar()
	{
		return GetSorcerersWithStates(new List<AIRelationsState>() { AIRelationsState.WAR, AIRelationsState.ETERNAL_WAR });
	}

	public List<WorldFaction> GetFactionsAtWar()
	{
		var sorcInWar = GetSorcerersWithStates(new List<AIRelationsState>() { AIRelationsState.WAR, AIRelationsState.ETERNAL_WAR });
		return sorcInWar.Cast<WorldFaction>().ToList();
	}

	/// <summary>
	/// Cast throws if a met key is not a WorldSorcererLord.
	/// </summary>
	public List<WorldSorcererLord> Opponents
	{
		get
		{
			return (from kvp in diplomacyStats
					where kvp.Value.everMet
					select kvp.Key).Cast<WorldSorcererLord>().ToList();
		}
	}

	/// <summary>
	/// Includes factions never met.
	/// </summary>
	public List<WorldSorcererLord> OpponentsAll
	{
		get
		{
			return (from k in diplomacyStats select k.Key).Cast<WorldSorcererLord>().ToList();
		}
	}

	/// <summary>
	/// Decides whether to attack from a simulated battle result. Attacker strength is scaled by
	/// CONSERVATIVE_HASTY between 0.7 and 1.3. At or above half the slider maximum, greater scaled
	/// strength alone is enough, while every lower band also needs the simulation to report an
	/// attacker win.
	/// </summary>
	public bool AttackOrNot(AIAutoBattleResult result)
	{
		var conservativeHasty = BaseSliders[AIBaseSliderType.CONSERVATIVE_HASTY].ClampedValue;
		float max = AIConstants.Other.baseSliderMax;
		float half = max / 2.0f;
		float quarter = half / 2.0f;

		var attackerStrength = result.attackerArmies.Sum(a => a.GetArmyStrength());
		var defenderStrength = result.defenderArmies.Sum(a => a.GetArmyStrength());

		// For example, an attacker strength of 100 with the slider at its maximum becomes 130,
		// which beats a defence of 120.
		attackerStrength *= BaseSliders[AIBaseSliderType.CONSERVATIVE_HASTY].GetCustomNormalizationValue(0.7f, 1.3f, false);

		if (conservativeHasty >= 0.0f && conservativeHasty < half)
		{
			if (result.attackerWon && attackerStrength > defenderStrength)
				return true;
		}
		else if (conservativeHasty >= half)
		{
			if (attackerStrength > defenderStrength)
				return true;
		}
		else if (conservativeHasty < 0.0f && conservativeHasty > -half)
		{
			if (result.attackerWon && attackerStrength > defenderStrength)
				return true;
		}
		else
		{
			if (result.attackerWon && attackerStrength > defenderStrength)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Builds a text dump of raw slider values, characteristics and each opponent's diplomacy
	/// sliders.
	/// </summary>
	public override string ToString()
	{
		string s = "BaseSliders:\n";
		foreach (var b in BaseSliders)
			s += "\t" + b.Key.ToString() + ": " + b.Value.value.ToString() + "\n";
		s += "\nCharacteristics:\n\t";
		foreach (var c in characteristics)
			s += c.ToString() + ", ";
		s += "\nDiplomacy:\n";
		foreach (var ds in diplomacyStats)
		{
			s += "With " + ds.Key.ToString() + " :\n";
			foreach (var sl in ds.Value.DiplomacySliders)
				s += "\t" + sl.Key.ToString() + ": " + sl.Value.Value.ToString() + "\n";
		}
		
		return s;
	}

	public string GetHistory()
	{
		string history = string.Empty;
		foreach (var he in requestsHistory)
			history += he.ToString();

		return history;
	}

	/// <summary>
	/// Counts the request history entries that match the predicate.
	/// </summary>
	public int GetHistoryEntries(Predicate<AIDiplomacyRequestHistory> p)
	{
		return requestsHistory.Count(he => p(he));
	}
}
