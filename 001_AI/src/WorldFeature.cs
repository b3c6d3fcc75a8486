/*
 * Models a map feature that carries a level, an optional guardian army and a one-time reward for
 * sorcerer lords. Awake rolls the Level. GenerateGuardians spends the Experience budget on
 * guardian units and records their ids, and OnTurnEnd uses those ids to respawn and heal the
 * guardians while the feature is not looted. InteractWith either starts combat against the
 * guardians or calls GenerateReward, which runs the Roll methods in order on one shared experience
 * budget and parks the result in waitingReward until ApplyReward hands it out. Hover and constant
 * outlines are drawn by adding extra materials to the feature's renderers.
 */
using JsonFx.Json;
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The empty virtual methods are hooks for subclasses; CapturedBy and InteractWith call some of
/// them at fixed points.
/// </summary>
public class WorldFeature : WorldDetail
{
	[NonSerialized]
	public WorldTileData tile;

	public GameObject miniModel;

	public FeatureInteractionType interactionType;
	public FeatureGenerationType generationType;

	[NonSerialized]
	public bool isLoaded;

	[NonSerialized]
	public WorldFeature connectedWorldFeature;

	/// <summary>
	/// Backing field for CapturedBy; set it through the property so the capture hooks and the popup
	/// run.
	/// </summary>
	private WorldFaction capturedBy;

	/// <summary>
	/// Unit template ids of the guardians as first generated. OnTurnEnd respawns missing units from
	/// this list, and GenerateGuardians sets it to null when no guardian was created.
	/// </summary>
	[HideInInspector]
	public int[] rolledGuardiansTemplate;

	[HideInInspector]
	public FeatureLastAction lastAction;

	public bool destroyable;
	public bool capturable;
	public bool restorable;

	public bool prividesCityBonus;

	public bool hideArmy;

	public bool AIDoesntUseThis;

	public FeatureCaptureRange additionalRange;

	public GameObject armyFlag;

	/// <summary>
	/// Guardian army standing on this feature. While it is non-null, InteractWith fights it instead
	/// of giving a reward.
	/// </summary>
	[NonSerialized]
	public WorldArmyData guardians;

	/// <summary>
	/// Bounds for the random Level in Awake and GenerateGuardians. A non-positive _MaxLVLBound
	/// forces Level 0.
	/// </summary>
	public int _MinLvl;
	public int _MaxLVLBound;

	public List<GuardiansGenerationPool> guardiansGenPool;
	[System.NonSerialized]
	public List<StrategicSpell> activeSpells = new List<StrategicSpell>();

	[Tooltip("From 0 to 1 where 1 is 100%.")]
	public float goldPercentage;

	public FeatureRewardType providedRewardType;
	public RandomRewardInfo _possibleRewardInfo;
	[HideInInspector]
	public RandomRewardContents waitingReward;
	/// <summary>
	/// Backing field for Looted; once set, GenerateReward returns null and OnTurnEnd stops
	/// respawning guardians.
	/// </summary>
	protected bool rewardProvided;

	private int _MaxLvl = 6;
	protected bool additionalSmallPassCheck = true;

	private int level;

	private bool isHover;

	public DLCType dlc;

	public List<WorldTileType> tileTypesList
	{
		get
		{
			// Returns a new list on each read, so changing the result leaves the tiles collection
			// untouched.
			return new List<WorldTileType>(tiles);
		}
	}

	public WorldFaction CapturedBy
	{
		get
		{
			return capturedBy;
		}

		set
		{
			// The field is stored before the hooks run, so CapturedDuringLoad and
			// CapturedAdditional already see the new owner.
			capturedBy = value;

			if (WorldGlobal.isLoadGame)
			{
				CapturedDuringLoad();
			}

			if (capturedBy != null)
			{
				// value equals capturedBy here, so it is non-null. The popup shows only for a
				// player faction capturing on its own turn, and never for a city.
				if (WorldGlobal.isInitialized && value.isControledByPlayer && WorldTurnManager.currentFaction == value && !IsCity)
				{
					WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "fi_WFCaptured", "sw_OK", null, null,null, new string[] { Localization.Localize(this.GetType().ToString())  }));
				}

				lastAction = FeatureLastAction.Captured;
			}

			// Runs on every assignment, including when the owner is cleared to null.
			CapturedAdditional();
		}
	}

	public bool IsCity
	{
		get
		{
			return this is WFCity;
		}
	}

	public int Level
	{
		get
		{
			return level;
		}

		set
		{
			// Keeps Level within 0..6, which the code uses as an index into the per-level tables
			// such as _LvlExpBrackets and _SpellTiersRange.
			level = Mathf.Clamp(value, 0, 6);
		}
	}

	public int Experience
	{
		get
		{
			// Rolls a new value between the x and y of the current Level's bracket on every read,
			// truncated to int. Two reads of Experience can therefore differ.
			return (int)UnityEngine.Random.Range(WorldFeaturesManager.Me._LvlExpBrackets[Level].x, WorldFeaturesManager.Me._LvlExpBrackets[Level].y);
		}
	}

	public bool Looted
	{
		get
		{
			return rewardProvided;
		}
		set
		{
			rewardProvided = value;
		}
	}

	public bool IsHover
	{
		get
		{
			return isHover;
		}
		set
		{
			// Only a change of state swaps outlines; setting the same value again does nothing.
			// True to false restores the constant outline, and false to true shows the hover
			// outline.
			if (isHover && !value)
			{
				ShowConstOutline();
			}

			if (!isHover && value)
			{
				ShowHoverOutline();
			}

			isHover = value;
		}
	}

	public override void Awake()
	{
		base.Awake();

		// Level 0 means no guardians later. For example, with _MinLvl 1, _MaxLVLBound 3 and seven
		// brackets, the integer Random.Range(1, 4) gives 1, 2 or 3.
		if (_MaxLVLBound <= 0)
		{
			Level = 0;
		}
		else if (_MaxLVLBound < WorldFeaturesManager.Me._LvlExpBrackets.Length && _MaxLVLBound != 0)
		{
			Level = UnityEngine.Random.Range(_MinLvl, _MaxLVLBound + 1);
		}
		else
		{
			// A bound at or past the table length is replaced by the table length, so the highest
			// bracket index can be rolled. The Level setter still clamps the result to 6.
			Level = UnityEngine.Random.Range(_MinLvl, WorldFeaturesManager.Me._LvlExpBrackets.Length);
		}

		waitingReward = null;

		additionalRange = null;

		// Cities get no outline at start.
		if (!IsCity)
		{
			ShowConstOutline();
		}
	}

	public virtual void OnGenerate()
	{
	}

	public virtual void OnTurnEnd()
	{
		// Guardian upkeep only runs while the feature still has a guardian list and its reward has
		// not been taken.
		if (rolledGuardiansTemplate.Length > 0 && !Looted)
		{
			if (guardians != null)
			{
				# region Spawn new units
				if (guardians.units.Count < rolledGuardiansTemplate.Length)
				{
					// Takes the multiset difference between the template ids and the live unit
					// ids: each live unit removes one matching id. For example, template [5,5,7]
					// and units [5] leave [5,7], so a unit with id 5 is spawned. At most one unit
					// is added per turn.
					List<int> tempList = rolledGuardiansTemplate.ToList();

					foreach (WorldUnitData u in guardians.units)
					{
						tempList.Remove((int)u.id);
					}

					if (tempList.Count > 0)
					{
						// CreateUnit assigns the army it places the unit into back to guardians
						// through the out parameter.
						WorldUnitData tempUnit = WorldArmyManager.Me.CreateUnit((int)tempList[0], guardians.Tile, WorldGlobal.guardiansFaction, out guardians, false, -1, AIArmyType.EMPTY, true);

						if (tempUnit != null && tempUnit.stats != null)
						{
							// A respawned unit starts at 10% of its maximum hit points, rounded
							// down.
							tempUnit.stats.hitPoints = Mathf.FloorToInt(tempUnit.stats.MaxHitPoints * 0.1f);
						}
					}
				}
				# endregion

				# region Heal units
				foreach (WorldUnitData u in guardians.units)
				{
					if (u.stats.HitPointsPercentage < 1)
					{
						// Each damaged unit regains 10% of its maximum per turn, capped at full.
						// For example, max 50 at 20 gives 25.
						u.stats.hitPoints += Mathf.FloorToInt(u.stats.MaxHitPoints * 0.1f);
						u.stats.hitPoints = Mathf.Clamp(u.stats.hitPoints, 0, u.stats.MaxHitPoints);
					}
				}
				# endregion
			}
			else
			{
				# region Spawn guardians
				// The integer range gives 0..99, so values 0 through 5 pass: 6 chances in 100 per
				// turn to regrow a single guardian.
				if (UnityEngine.Random.Range(0, 100) <= 5)
				{
					WorldTileData t;
					// Guardians are placed on a copy of the feature tile, the same as in
					// GenerateGuardians.
					t = new WorldTileData(tile);

					WorldArmyManager.Me.CreateUnit(rolledGuardiansTemplate[UnityEngine.Random.Range(0, rolledGuardiansTemplate.Length)], t, WorldGlobal.guardiansFaction, out guardians, false, -1, AIArmyType.EMPTY, true);

					if (guardians != null && guardians.units.Count == 1)
					{
						guardians.units[0].stats.hitPoints = Mathf.FloorToInt(guardians.units[0].stats.MaxHitPoints * 0.1f);
					}
				}
				# endregion
			}
		}
	}

	public virtual void OnTurnStart()
	{
	}

	public virtual void OnFeatureDestroy()
	{
	}

	public virtual void OnCapture()
	{
	}

	public virtual void Interact()
	{
	}

	protected virtual void CapturedDuringLoad()
	{
	}

	protected virtual void CapturedAdditional()
	{
	}

	public virtual IEnumerator InteractWith(WorldArmyData army)
	{
		// Reset before any early exit, so a feature interaction starts from zero fame gained.
		BattleGlobal.lastFameGained = 0;

		if (interactionType == FeatureInteractionType.ArmyInteraction && army == null)
		{
			lastAction = FeatureLastAction.ERROR;
			yield break;
		}
		else if (army.units.Count == 0)
		{
			lastAction = FeatureLastAction.ERROR;
			Debug.LogError("Interaction fired at X: " + tile.x + " Y: " + tile.y + "(" + tile.plane.type + ") with existing army that has no units! (" + this.GetType() + ")");
			yield break;
		}

		// Any faction other than the owner needs at least 1000 movement points to interact. A
		// player faction also gets a HUD message.
		if (army.faction != CapturedBy && army.CurrentMovementPoints < 1000)
		{
			lastAction = FeatureLastAction.NotEnoughMP;
			if (army.faction.isControledByPlayer) { WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_NotEnoughMPInteract"), Color.white, 2f, WorldGlobal.currentPlayerFaction.factionColor); }
			yield break;
		}

		if (guardians != null)
		{
			// Waits for the whole fight to finish before lastAction is recorded.
			yield return WorldGlobal.me.StartCoroutine(WorldCombatManager.Me.Attack(army, tile));
			lastAction = FeatureLastAction.FoughtGuardians;
		}
		else
		{
			lastAction = FeatureLastAction.Interacted;

			if (!rewardProvided)
			{
				if (providedRewardType != FeatureRewardType.None)
				{
					// Only sorcerer factions receive rewards. Others pass through without the
					// reward being marked as provided.
					if (army.faction.IsSorcerer)
					{
						RandomRewardContents reward = GenerateReward(army);

						if (reward != null && army.faction.isControledByPlayer)
						{
							// The defeated-unit lists, attacker and battle result are filled so
							// the battle summary window can show the reward as if a fight was won.
							WorldCombatManager.playerDefeatedUnits = new List<WorldUnitData>();
							WorldCombatManager.enemyDefeatedUnits = new List<WorldUnitData>();
							WorldCombatManager.attacker = army;

							BattleGlobal.battleResults = BattleWinner.ATTACKER;

							yield return WorldGlobal.me.StartCoroutine(WorldGUI.battleSummary.ShowBattleSummary(reward));
						}
							
						if(reward != null)
						{
							// GenerateReward has already stored the reward in waitingReward, so
							// the parameterless overload applies that same object.
							ApplyReward();
						}

						WorldArmyManager.Me.StartCoroutine(WorldGUI.lvlUpPanel.Prepare());
					}
				}
				else
				{
					// Features with no reward type are marked looted on their first interaction.
					Looted = true;
				}
			}
		}
		
		// Reads guardians again after any fight above. A destroyable feature is removed only once
		// its reward is gone and no guardians remain.
		if (rewardProvided && guardians == null && destroyable)
		{
			DestroyMe(army);
		}
	}

	// Should be used only with NON attackable features
	public virtual void EnterArmy(WorldArmyData army)
	{
	}

	public virtual void Inform(bool state = false)
	{
		// The tutorial only fires for a capturable, non-city feature with an army on its tile,
		// during the player's turn, when that army belongs to the player.
		if (WorldGlobal.isInitialized && tile.army != null && !IsCity && capturable)
		{
			if (WorldTurnManager.IsPlayerTurn && tile.army.faction.isControledByPlayer)
			{
				TutorialManager.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Feature_Interact, UIAnchor.Side.TopRight);
			}
		}
	}

	/// <summary>
	/// There is no guardians since now.
	/// </summary>
	public virtual void DestroyMe(WorldArmyData army)
	{
		if (army.faction.IsSorcerer)
		{
		}

		// Removal is delegated to WorldFeaturesManager and only happens for destroyable features.
		if (destroyable)
			WorldFeaturesManager.Me.RemoveFeature(this, false, false);
	}

	public virtual void AdditionalChecks()
	{
	}

	public RandomRewardContents GenerateReward(WorldArmyData receiver)
	{
		// Returns null for a zero Experience roll, for a non-sorcerer receiver, or when the reward
		// was already given. This check and pureEXP below read Experience separately, so they use
		// two different rolls.
		if (Experience == 0 || (receiver != null && !receiver.faction.IsSorcerer) || rewardProvided)
		{
			return null;
		}

		RandomRewardContents reward = new RandomRewardContents();
		reward.army = receiver;
		reward.sLord = receiver.faction as WorldSorcererLord;

		int pureEXP = Experience;
		float expBonus = 1;

		// Lucky adds 10% and flags[4] adds that many percent. For example, 1000 EXP with Lucky and
		// flags[4] = 5 gives an expBonus of 1.15 and a budget of 1150.
		if ((receiver.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Lucky))
		{
			expBonus += 0.1f;
		}

		expBonus += (receiver.faction as WorldSorcererLord).flags[4] / 100f;
		pureEXP = (int)(pureEXP * expBonus);

		switch (providedRewardType)
		{
			case FeatureRewardType.General:

				// The order matters: circles, then prisoners, artifacts and spells each take their
				// cost from the same pureEXP passed by ref, so later rolls get what is left.
				reward._Circle = RollCircles(receiver.faction as WorldSorcererLord, ref pureEXP);
				reward._Prisoners = RollPrisoners(receiver.faction as WorldSorcererLord, ref pureEXP);
				reward._Aritfacts = RollArtifacts(ref pureEXP);
				reward._Spells = RollSpells(receiver.faction as WorldSorcererLord, ref pureEXP);

				// The remainder is split between gold and mana by goldPercentage. For example,
				// 1000 left at 0.3 gives a gold budget of 300 and a mana budget of 700.
				int gold = Mathf.FloorToInt(pureEXP * goldPercentage);
				reward._Gold = RollGold(ref gold);

				int mana = Mathf.FloorToInt(pureEXP * (1 - goldPercentage));
				reward._Mana = RollMana(ref mana);

				rewardProvided = true;
				break;
			case FeatureRewardType.ResearchProgress:
				// The reward is marked provided even when no spell is being researched and the
				// bonus stays unrolled.
				if ((receiver.faction as WorldSorcererLord).currentlyResearchedSpell != null)
				{
					reward._ResearchBonus = RollResearch(ref pureEXP);
				}
				rewardProvided = true;
				break;
			case FeatureRewardType.UnitsEXP:
				reward._UnitsExpBonus = (int)UnityEngine.Random.Range(_possibleRewardInfo._UnitsExpRange.x, _possibleRewardInfo._UnitsExpRange.y);
				rewardProvided = true;
				break;
			case FeatureRewardType.UnitsHeal:
				reward._HealUnits = true;
				rewardProvided = true;
				break;
			default:
				reward = null;
				break;
		}

		// Overwritten on every successful call, and set to null for an unknown reward type.
		waitingReward = reward;

		return reward;
	}

	public void ApplyReward(RandomRewardContents reward, WorldSorcererLord lordReceiver = null, WorldArmyData armyReceiver = null)
	{
		if (reward == null)
		{
			return;
		}

		if (lordReceiver != null && lordReceiver.isControledByPlayer) { StatsAndAchievements.UnlockAchievement("EXPLORE_FEATURE"); }

		// The branch is chosen by this feature's providedRewardType, not by anything stored in the
		// reward object.
		switch (providedRewardType)
		{
			case FeatureRewardType.General:
				if (reward._Circle.Length > 0 && lordReceiver != null)
				{
					// Only the first rolled circle is applied, and RollCircles returns at most
					// one.
					lordReceiver.tiers[(int)reward._Circle[0]]++;	 // Works because could be only 1 increased (70EXP /100). Or could be none(circle 9)
				}

				if (reward._Spells.Count > 0 && lordReceiver != null)
				{
					foreach (var s in reward._Spells)
					{
						lordReceiver.ReceiveSpell(s.id);
					}
				}

				// Prisoners need both a lord and an army receiver. They are created on the feature
				// tile for the lord.
				if (reward._Prisoners.Count > 0 && lordReceiver != null && armyReceiver != null)
				{
					foreach (var p in reward._Prisoners)
					{
						WorldArmyManager.Me.CreateUnit(p, tile, lordReceiver, false, -1, AIArmyType.EMPTY, true);
					}
				}

				if (reward._Aritfacts.Count > 0 && lordReceiver != null)
				{
					foreach (var a in reward._Aritfacts)
					{
						lordReceiver.items.Add(a);
					}
				}

				if (reward._Gold > 0 && lordReceiver != null)
				{
					lordReceiver.Gold += reward._Gold;

					// Ascetic lords have their gold cut back to the discipline limit after the
					// addition.
					if (lordReceiver.disciplines.Contains(DisciplineEnum.Ascetic) && lordReceiver.Gold > Constants.DisciplineConsts.disciplineAsceticLimit)
					{
						lordReceiver.Gold = Constants.DisciplineConsts.disciplineAsceticLimit;
					}
				}

				if (reward._Mana > 0 && lordReceiver != null)
				{
					lordReceiver.manaCrystals += reward._Mana;
				}
				break;
			case FeatureRewardType.ResearchProgress:
				if (reward._ResearchBonus > 0 && lordReceiver != null && lordReceiver.currentlyResearchedSpell != null)
				{
					// Advances research by a percentage of the cost still missing. For example, a
					// cost of 400 with 100 done and a bonus of 25 adds 75, giving 175. A zero or
					// negative bonus is skipped by the check.
					lordReceiver.spellsToResearch[lordReceiver.currentlyResearchedSpell.id].currentResearchCost += (int)((lordReceiver.spellsToResearch[lordReceiver.currentlyResearchedSpell.id].ManaResearchCost - lordReceiver.spellsToResearch[lordReceiver.currentlyResearchedSpell.id].currentResearchCost) * (reward._ResearchBonus / 100f));
				}
				break;
			case FeatureRewardType.UnitsEXP:
				if (armyReceiver != null)
				{
					foreach (WorldUnitData u in armyReceiver.units)
					{
						u.stats.ReceiveExperience(reward._UnitsExpBonus, armyReceiver.faction);
					}
				}
				break;
			case FeatureRewardType.UnitsHeal:
				if (armyReceiver != null)
				{
					foreach (WorldUnitData u in armyReceiver.units)
					{
						u.stats.hitPoints = u.stats.MaxHitPoints;
					}
				}
				break;
			default:
				break;
		}

		if (lordReceiver != null)
		{
			// Research lists are refreshed after spells or circles may have changed.
			lordReceiver.ReloadSpellsToResearch();
		}

		waitingReward = null;
	}

	/// <summary>
	/// Same effects as the overload above, but the receivers come from the lord and army that
	/// GenerateReward stored in waitingReward. Does nothing when no reward is waiting.
	/// </summary>
	public void ApplyReward()
	{
		if (waitingReward == null)
		{
			return;
		}

		WorldSorcererLord lordReceiver = waitingReward.sLord;
		WorldArmyData armyReceiver = waitingReward.army;

		switch (providedRewardType)
		{
			case FeatureRewardType.General:
				if (waitingReward._Circle.Length > 0 && lordReceiver != null)
				{
					lordReceiver.tiers[(int)waitingReward._Circle[0]]++;	 // Works because could be only 1 increased (70EXP /100). Or could be none(circle 9)
				}

				if (waitingReward._Spells.Count > 0 && lordReceiver != null)
				{
					foreach (var s in waitingReward._Spells)
					{
						lordReceiver.ReceiveSpell(s.id);
					}
				}

				if (waitingReward._Prisoners.Count > 0 && lordReceiver != null && armyReceiver != null)
				{
					foreach (var p in waitingReward._Prisoners)
					{
						WorldArmyManager.Me.CreateUnit(p, tile, lordReceiver, false, -1, AIArmyType.EMPTY, true);
					}
				}

				if (waitingReward._Aritfacts.Count > 0 && lordReceiver != null)
				{
					foreach (var a in waitingReward._Aritfacts)
					{
						lordReceiver.items.Add(a);
					}
				}

				if (waitingReward._Gold > 0 && lordReceiver != null)
				{
					lordReceiver.Gold +=waitingReward._Gold;

					if (lordReceiver.disciplines.Contains(DisciplineEnum.Ascetic) && lordReceiver.Gold > Constants.DisciplineConsts.disciplineAsceticLimit)
					{
						lordReceiver.Gold = Constants.DisciplineConsts.disciplineAsceticLimit;
					}
				}

				if (waitingReward._Mana > 0 && lordReceiver != null)
				{
					lordReceiver.manaCrystals += waitingReward._Mana;
				}
				break;
			case FeatureRewardType.ResearchProgress:
				if (waitingReward._ResearchBonus > 0 && lordReceiver != null && lordReceiver.currentlyResearchedSpell != null)
				{
					lordReceiver.spellsToResearch[lordReceiver.currentlyResearchedSpell.id].currentResearchCost += (int)((lordReceiver.spellsToResearch[lordReceiver.currentlyResearchedSpell.id].ManaResearchCost - lordReceiver.spellsToResearch[lordReceiver.currentlyResearchedSpell.id].currentResearchCost) * (waitingReward._ResearchBonus / 100f));
				}
				break;
			case FeatureRewardType.UnitsEXP:
				if (armyReceiver != null)
				{
					foreach (WorldUnitData u in armyReceiver.units)
					{
						u.stats.ReceiveExperience(waitingReward._UnitsExpBonus, armyReceiver.faction);
					}
				}
				break;
			case FeatureRewardType.UnitsHeal:
				if (armyReceiver != null)
				{
					foreach (WorldUnitData u in armyReceiver.units)
					{
						u.stats.hitPoints = u.stats.MaxHitPoints;
					}
				}
				break;
			default:
				break;
		}

		lordReceiver.ReloadSpellsToResearch();

		waitingReward = null;
	}

	/// <summary>
	/// Gives at most one spell circle tier increase and subtracts that circle's EXP threshold from
	/// leftEXP. forceWIN skips the chance roll.
	/// </summary>
	public SpellCircle[] RollCircles(WorldSorcererLord lord, ref int leftEXP, bool forceWIN = false)
	{
		if (_possibleRewardInfo._CirclesRolls > 0)
		{
			List<KeyValuePair<SpellCircle, int>> enabledCircles = new List<KeyValuePair<SpellCircle, int>>();

			int[] lordCircles = lord.tiers;

			int maxExp = 0;

			foreach (SpellCircle s in Enum.GetValues(typeof(SpellCircle)))
			{
				if (s != SpellCircle.ALL && s != SpellCircle.ARCANE)
				{
					// A circle qualifies while the lord's tier in it is below 9 and the threshold
					// for that tier is under the EXP left. ALL and ARCANE are never candidates.
					if (lordCircles[(int)s] < 9 && WorldFeaturesManager.Me._CircleEXPTreshold[lordCircles[(int)s]] < leftEXP)
					{
						enabledCircles.Add(new KeyValuePair<SpellCircle, int>(s, lordCircles[(int)s]));
						maxExp += WorldFeaturesManager.Me._CircleEXPTreshold[lordCircles[(int)s]];
					}
				}
			}

			if (enabledCircles.Count == 0)
			{
				return new SpellCircle[] { };
			}

			// Sorted by the lord's current tier, highest first, so Last() is the lowest tier.
			enabledCircles = enabledCircles.OrderByDescending(c => c.Value).ToList();

			int tempEXPTreshold = maxExp;
			SpellCircle winnerCircle = SpellCircle.LIFE;
			bool winner = false;

			if (enabledCircles.Last().Value < leftEXP)
			{
				for (int i = 0; i < _possibleRewardInfo._CirclesRolls; i++)
				{
					// Chance per roll grows with Level, because 2^Level is added to a 0..99 roll
					// that must exceed 85. Level 0 passes on 85..99 (15%), Level 3 on 78..99
					// (22%), and Level 6 on 22..99 (78%).
					if ((UnityEngine.Random.Range(0, 100) + ((int)Mathf.Pow(2, Level))) > 85 || forceWIN)
					{
						// Weighted pick: thresholds are subtracted in list order from maxExp, and
						// the first circle whose remaining sum is at or below the roll wins. For
						// example, thresholds 300 then 200 give maxExp 500; a roll of 200 or more
						// picks the first circle, and anything lower picks the second.
						int circleRoll = UnityEngine.Random.Range(enabledCircles.Last().Value, maxExp + 1);

						foreach (KeyValuePair<SpellCircle, int> c in enabledCircles)
						{
							tempEXPTreshold -= WorldFeaturesManager.Me._CircleEXPTreshold[c.Value];
							if (circleRoll >= tempEXPTreshold)
							{
								leftEXP -= WorldFeaturesManager.Me._CircleEXPTreshold[c.Value];
								winnerCircle = c.Key;
								winner = true;
								break;
							}
						}

						// The running sum is reset for the next roll if this one found no winner.
						tempEXPTreshold = maxExp;
					}

					if (winner) { break; }
				}
			}

			if (winner)
			{
				return new SpellCircle[] { winnerCircle };
			}
		}

		return new SpellCircle[] { };
	}

	public List<GeneralSpell> RollSpells(WorldSorcererLord lord, ref int leftEXP, bool forceWIN = false)
	{
		// Up to three spells whose research cost plus 100 fits within leftEXP. Candidates must
		// cost less than leftEXP minus 100, so that margin is kept.
		int usedLVL = Level;

		List<GeneralSpell> rewards = new List<GeneralSpell>(3);

		if (_possibleRewardInfo._SpellsRolls > 0)
		{
			int leftForLinq = leftEXP - 100;

			List<GeneralSpell> possibleSpells = lord.potentialSpells.Values.Where(v => (v.tier >= WorldFeaturesManager.Me._SpellTiersRange[usedLVL].x && v.tier <= WorldFeaturesManager.Me._SpellTiersRange[usedLVL].y && v.manaResearchCost < leftForLinq)).ToList();

			// With five or fewer candidates in the level's tier band, the lower tier bound drops
			// to 1 to widen the pool.
			if (possibleSpells.Count <= 5)
			{
				possibleSpells = lord.potentialSpells.Values.Where(v => (v.tier >= 1 && v.tier <= WorldFeaturesManager.Me._SpellTiersRange[usedLVL].y && v.manaResearchCost < leftForLinq)).ToList();
			}

			possibleSpells = possibleSpells.OrderBy(s => s.manaResearchCost).ToList();

			int maxCost = possibleSpells.Sum(s => s.manaResearchCost);
			int tempCost = 0;

			bool winner = false;
			if (possibleSpells.Count > 0)
			{
				for (int i = 0; i < _possibleRewardInfo._SpellsRolls; i++)
				{
					if ((UnityEngine.Random.Range(0, 100) + ((int)Mathf.Pow(2, Level))) > 85 || forceWIN)
					{
						// Cost-weighted pick over spells sorted by cost. For example, costs 100,
						// 200 and 300 give maxCost 600; a roll of 250 passes 100 and then reaches
						// 300, so the second spell wins. The upper bound is exclusive for this
						// integer roll.
						int rolled = UnityEngine.Random.Range(possibleSpells[0].manaResearchCost, maxCost);

						foreach (var s in possibleSpells)
						{
							tempCost += s.manaResearchCost;
							// A spell with id 389 is passed over, and the pick moves on to the
							// next spell in the list.
							if (rolled <= tempCost && s.id != 389)
							{
								// Each won spell costs its research cost plus 100 from the budget.
								leftEXP -= (s.manaResearchCost + 100);
								winner = true;
								rewards.Add(s);
								break;
							}
						}

						tempCost = 0;
					}

					if (winner)
					{
						winner = false;
						leftForLinq = leftEXP - 100;

						// The won spell is removed and the candidates are filtered by the reduced
						// budget, so no spell is given twice.
						possibleSpells.Remove(rewards.Last());
						possibleSpells = possibleSpells.Where(s => s.manaResearchCost < leftForLinq).ToList();

						if (possibleSpells.Count == 0)
						{
							break;
						}
					}

					if (rewards.Count == 3) { break; }
				}
			}
		}

		return rewards;
	}

	/// <summary>
	/// Returns unit or hero template ids and writes the reduced budget back to leftEXP. expForRolls
	/// is the working copy.
	/// </summary>
	public List<int> RollPrisoners(WorldSorcererLord lord, ref int leftEXP, bool forceWIN = false)
	{
		List<int> rewards = new List<int>();

		if (_possibleRewardInfo._PrisonersRolls == 0 || _possibleRewardInfo._PrisonerChance == 0)
		{
			return rewards;
		}

		int expForRolls = leftEXP;

		for (int i = 0; i < _possibleRewardInfo._PrisonersRolls; i++)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= _possibleRewardInfo._PrisonerChance	)
			{
				int rolledUnit = -1;

				bool isHero = false;

				// 20% hero chance, raised for AI lords by a cheat constant. No hero is possible
				// once the lord's living and dead heroes reach 6.
				if (UnityEngine.Random.Range(0f, 1f) <= 0.20f + (lord.isControledByPlayer ? 0 : AIConstants.CheatConsts.heroFromFeatureChanceAdd) && lord.GetHeroes().Count + lord.deadHeroesTemplatesIds.Count < 6)	// 20% for hero
				{
					isHero = true;
				}

				if (isHero)
				{
					// The hero search is limited to half the remaining budget.
					ScriptableUnit heroTemplate = WorldGlobal.heroesManager.GetRandomHero(UnitType.HERO, -1, -1, Mathf.FloorToInt(expForRolls * 0.5f));

					if (heroTemplate != null)
					{
						rolledUnit = heroTemplate.id;
						// A hero costs fameReq / 0.002, which is 500 times its fame requirement.
						// For example, fameReq 2 costs 1000.
						expForRolls -= Mathf.FloorToInt(heroTemplate.battleStats.fameReq / 0.002f);

						if (lord.isControledByPlayer) { StatsAndAchievements.UnlockAchievement("RESCUE_HERO"); }
					}
					else
					{
						// With no fitting hero, the roll falls back to an ordinary unit.
						isHero = false;
					}
				}

				if (!isHero)
				{
					List<WorldUnitTemplate> toChose;

					if (lord.race != FactionRace.UNHALLOWED)
					{
						bool lordRace = false;

						// Non-Unhallowed lords get a 75% chance of a unit from the race tied to
						// the feature's plane, and otherwise a unit from any race except
						// Unhallowed. Unhallowed lords only get Unhallowed units.
						if (UnityEngine.Random.Range(0, 1f) <= 0.75f)	 // 75% for specific race
						{
							lordRace = true;
						}

						if (lordRace)
						{
							FactionRace rolled = FactionRace.HIGH_MEN;

							switch (tile.plane.type)
							{
								case PlaneType.AIR:
									rolled = FactionRace.DRACONIANS;
									break;
								case PlaneType.EARTH:
									rolled = FactionRace.HIGH_MEN;
									break;
								case PlaneType.FIRE:
									rolled = FactionRace.DWARVES;
									break;
								case PlaneType.PARADISE:
									rolled = FactionRace.GRAY_ELVES;
									break;
								case PlaneType.PRIME:
									rolled = FactionRace.HIGH_MEN;
									break;
								case PlaneType.SHADOW:
									rolled = FactionRace.HIGH_MEN;
									break;
								case PlaneType.WATER:
									rolled = FactionRace.ORCS;
									break;
								default:
									break;
							}

							// Candidates exclude builders, ships, champions and DLC units, and
							// must cost no more than experienceYield × defaultLevel × 4 of the
							// budget. The random OrderBy shuffles them.
							toChose = Singleton<WorldArmyManager>.Me.unitsTemplate.Values.Where(i => i.race == rolled && i.battleStats.type != UnitType.BUILDER && i.battleStats.type != UnitType.SHIP && i.battleStats.type != UnitType.CHAMPION && i.dlc == DLCType.None && (i.experienceYield * i.battleStats.defaultLevel * 4) <= expForRolls).OrderBy(i => UnityEngine.Random.Range(0, 100)).ToList();
						}
						else
						{
							toChose = Singleton<WorldArmyManager>.Me.unitsTemplate.Values.Where(i => i.battleStats.type != UnitType.BUILDER && i.battleStats.type != UnitType.SHIP && i.battleStats.type != UnitType.CHAMPION && i.dlc == DLCType.None && (i.experienceYield * i.battleStats.defaultLevel * 4) <= expForRolls && i.race != FactionRace.UNHALLOWED).OrderBy(i => UnityEngine.Random.Range(0, 100)).ToList();
						}
					}
					else
					{
						toChose = Singleton<WorldArmyManager>.Me.unitsTemplate.Values.Where(i => i.battleStats.type != UnitType.BUILDER && i.battleStats.type != UnitType.SHIP && i.battleStats.type != UnitType.CHAMPION && i.dlc == DLCType.None && (i.experienceYield * i.battleStats.defaultLevel * 4) <= expForRolls && i.race == FactionRace.UNHALLOWED).OrderBy(i => UnityEngine.Random.Range(0, 100)).ToList();
					}

					List<WorldUnitTemplate> cityBuilders = toChose.Where(pU => pU.battleStats.HasAbility(SpecialAbility.FoundCity)).ToList();
					List<WorldUnitTemplate> cityBuildersForBlackList = new List<WorldUnitTemplate>(cityBuilders);

					foreach (WorldUnitTemplate bu in cityBuilders)
					{
						// A city founder stays a candidate only if yield × level × a random factor
						// from 6 to 11 is below the budget. The other founders are removed from
						// toChose below.
						if (bu.experienceYield * bu.battleStats.defaultLevel * UnityEngine.Random.Range(6, 12) < expForRolls)
						{
							cityBuildersForBlackList.Remove(bu);
						}
					}

					foreach (var bl in cityBuildersForBlackList)
					{
						toChose.Remove(bl);
					}

					if (toChose.Count > 0)
					{
						int rolledIndex = UnityEngine.Random.Range(0, toChose.Count);

						rolledUnit = toChose[rolledIndex].id;

						// Charges the same yield × level × 4 cost used in the filter.
						expForRolls -= toChose[rolledIndex].experienceYield * toChose[rolledIndex].battleStats.defaultLevel * 4;	// Because linq is pretty static ;)
					}
				}

				if (rolledUnit != -1)
				{
					rewards.Add(rolledUnit);
				}
			}
		}

		leftEXP = expForRolls;

		return rewards;
	}

	// Fix for 1500 - if less - no rolls because of  Autumn Leaf Amulet - 1500  magician tower level 1

	public List<Item> RollArtifacts(ref int leftEXP, bool forceWIN = false)
	{
		List<Item> rolledItems = new List<Item>();

		// Below 1500 EXP, no artifact roll happens at all.
		if (leftEXP < 1500)
		{
			return rolledItems;
		}

		for (int i = 0; i < _possibleRewardInfo._ArtifactsRolls; i++)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= _possibleRewardInfo._ArtifactChance || forceWIN)
			{
				// Each item is created with the whole remaining budget as its limit. Its value,
				// rounded up, is then subtracted and the budget is floored at 0.
				rolledItems.Add(ItemManager.CreateRandomItem(leftEXP, -1));

				leftEXP -= Mathf.CeilToInt(rolledItems[rolledItems.Count-1].itemValue);
				leftEXP = Mathf.Clamp(leftEXP, 0, int.MaxValue);
			}

			if (leftEXP < 1500)
			{
				break;
			}
		}

		return rolledItems;
	}

	/// <summary>
	/// Buys gold in up to 19 price steps per roll, at y × 10 + 5 EXP per unit (15, 25, 35 and so
	/// on). After each step the running total is capped at 100 × y, and the full running total
	/// times the current price is subtracted. For example, 3000 EXP gives 200 at step 1, capped to
	/// 100, leaving 1500. At step 2 it adds 60 to make 160, and subtracting 160 × 25 brings EXP to
	/// 0. The result is 160.
	/// </summary>
	public int RollGold(ref int leftEXP, bool forceWIN = false)
	{
		int rolledGold = 0;

		for (int i = 0; i < _possibleRewardInfo._GoldRolls; i++)
		{
			for (int y = 1; y < 20; y++)
			{
				// Stops early once the remaining EXP cannot pay a single unit at the current
				// price.
				if (Mathf.FloorToInt(leftEXP / (y * 10 + 5)) == 0)
				{
					break;
				}
				rolledGold += Mathf.FloorToInt(leftEXP / (y * 10 + 5));

				rolledGold = Mathf.Clamp(rolledGold, 0, 100 * y);

				leftEXP -= rolledGold * (y * 10 + 5);
				leftEXP = Mathf.Clamp(leftEXP, 0, int.MaxValue);
			}
		}

		return rolledGold;
	}

	/// <summary>
	/// Uses the same stepped pricing as RollGold, then always sets the caller's budget to 0.
	/// </summary>
	public int RollMana(ref int leftEXP, bool forceWIN = false)
	{
		int rolledMana = 0;

		for (int i = 0; i < _possibleRewardInfo._ManaRolls; i++)
		{
			for (int y = 1; y < 20; y++)
			{
				if (Mathf.FloorToInt(leftEXP / (y * 10 + 5)) == 0)
				{
					break;
				}
				rolledMana += Mathf.FloorToInt(leftEXP / (y * 10 + 5));

				rolledMana = Mathf.Clamp(rolledMana, 0, 100 * y);

				leftEXP -= rolledMana * (y * 10 + 5);
				leftEXP = Mathf.Clamp(leftEXP, 0, int.MaxValue);
			}
		}
		leftEXP = 0;
		return rolledMana;
	}

	public int RollResearch(ref int leftEXP)
	{
		// Bonus points range over 0..leftEXP/100 minus 1 and are capped at 35, at 100 EXP each.
		// For example, 1200 EXP allows 0..11; a roll of 7 leaves 500.
		int rolled = UnityEngine.Random.Range(0, leftEXP / 100);
		rolled = Mathf.Clamp(rolled, 0, 35);

		leftEXP -= 100 * rolled;

		// A 20% chance turns the bonus into a penalty, so the returned percent can fall below
		// _ResearchProgressPercent.
		if (UnityEngine.Random.value < 0.2f)
		{
			rolled *= -1;
		}

		return _possibleRewardInfo._ResearchProgressPercent + rolled;
	}

	public virtual void GenerateGuardians()
	{
		if (_MaxLVLBound > 0 && _MaxLVLBound < WorldFeaturesManager.Me._LvlExpBrackets.Length)
		{
			float closestDistance = float.MaxValue;

			// Finds the distance to the nearest city of any sorcerer.
			foreach (WorldSorcererLord s in WorldTurnManager.Sorcerers)
			{
				foreach (WFCity c in s.cities)
				{
					float dist = WorldTileData.Distance(tile, c.tile, false);
					if (dist < closestDistance)
					{
						closestDistance = dist;
					}
				}
			}

			// Within distance 4, or within 8 when the bounds leave room above _MinLvl, Level
			// becomes _MinLvl, because both integer Random.Range calls here yield their lower
			// bound.
			if (closestDistance < 4)
			{
				Level = UnityEngine.Random.Range(_MinLvl, _MinLvl);
			}
			else
			if (closestDistance < 8 && (_MinLvl + 1) < _MaxLVLBound)
			{
				Level = UnityEngine.Random.Range(_MinLvl, _MinLvl + 1);
			}
		}

		// Every guardian is created on this one copy of the feature tile.
		WorldTileData t = new WorldTileData(tile);

		// A Level 0 feature gets no guardians, and rolledGuardiansTemplate is left as it was.
		if (Level > 0)
		{
			if (guardiansGenPool.Count == 0)	// Error check for old proto's
			{
				return;
			}

			// One pool is chosen at random from guardiansGenPool. Its cached entry can be null,
			// which also leaves the feature unguarded.
			var cachedGuardianGeneration = WorldFeaturesManager.Me.cachedGuardianPools[(int)guardiansGenPool[UnityEngine.Random.Range(0, guardiansGenPool.Count)]];

			if (cachedGuardianGeneration == null)
			{
				return;
			}

			WorldArmyManager manager = WorldArmyManager.Me;
			int feaExp = Experience;
			bool iterate = true;

			List<WorldUnitTemplate> tempList = new List<WorldUnitTemplate>();

			foreach (int id in cachedGuardianGeneration.poolUnits)
			{
				if (manager.unitsTemplate.ContainsKey(id) && manager.unitsTemplate[id].dlc == DLCType.None)
				{
					tempList.Add(manager.unitsTemplate[id]);
				}
			}

			if (tempList.Count == 0)
			{
				return;
			}

			// Sorted by cost, experienceYield × defaultLevel, most expensive first, so Last() is
			// the cheapest unit.
			tempList = tempList.OrderByDescending(u => u.experienceYield * u.battleStats.defaultLevel).ToList();

			// When even the cheapest unit costs more than Experience, no guardian is made.
			if (tempList.Last().experienceYield * tempList.Last().battleStats.defaultLevel > feaExp)
			{
				return;
			}

			while (iterate)
			{

				// A random template is bought only if it fits the budget; picks that do not fit
				// are skipped and the loop rolls again.
				WorldUnitTemplate template = tempList[UnityEngine.Random.Range(0, tempList.Count)];
				if (template.experienceYield * template.battleStats.defaultLevel <= feaExp)
				{
					feaExp -= (template.experienceYield * template.battleStats.defaultLevel);
					manager.CreateUnit(template.id, t, WorldGlobal.guardiansFaction, out guardians, false, -1, AIArmyType.EMPTY, true);
				}

				// The loop ends once the cheapest unit no longer fits, or when the army reaches 16
				// units.
				if (tempList.Last().experienceYield * tempList.Last().battleStats.defaultLevel > feaExp)
				{
					iterate = false;
				}

				if (guardians != null && guardians.units.Count == 16)
				{
					iterate = false;
				}
			}

			if (guardians.units.Count > 0)
			{
				// Records the created unit ids so OnTurnEnd can respawn lost guardians.
				rolledGuardiansTemplate = new int[guardians.units.Count];

				for (int i = 0; i < guardians.units.Count; i++)
				{
					rolledGuardiansTemplate[i] = guardians.units[i].id;
				}
			}
			else
			{
				rolledGuardiansTemplate = null;
			}
		}
	}

	public virtual void SpawnCustomReward()
	{
	}

	public void ShowConstOutline()
	{
		// Both outline materials are removed first, so the feature never shows more than one
		// outline.
		HideOutline();
		ShowOutline(WorldFeaturesManager.Me.constOutline);
	}

	public void ShowHoverOutline()
	{
		HideOutline();
		ShowOutline(WorldFeaturesManager.Me.hoverOutline);
	}

	private void ShowOutline(Material outlineMat)
	{
		// Uses the renderers collection when it is set. Otherwise only direct children with a
		// Renderer are changed, and deeper descendants are not.
		if (renderers != null)
		{
			foreach (Renderer ren in renderers)
			{
				// The outline is appended as an extra material slot on each renderer's
				// sharedMaterials.
				List<Material> tempMaterials = new List<Material>(ren.sharedMaterials);
				tempMaterials.Add(outlineMat);
				ren.sharedMaterials = tempMaterials.ToArray();
			}
		}
		else
		{
			foreach (Transform child in transform)
			{
				if (child.GetComponent<Renderer>() != null)
				{
					List<Material> tempMaterials = new List<Material>(child.GetComponent<Renderer>().sharedMaterials);
					tempMaterials.Add(outlineMat);

					child.GetComponent<Renderer>().sharedMaterials = tempMaterials.ToArray();
				}
			}
		}
	}

	private void HideOutline()
	{
		if (renderers != null)
		{
			foreach (Renderer ren in renderers)
			{
				List<Material> tempMaterials = new List<Material>(ren.sharedMaterials);
				// Removes every copy of both outline materials, leaving the other materials in
				// their order.
				tempMaterials.RemoveAll(m => m == WorldFeaturesManager.Me.constOutline);
				tempMaterials.RemoveAll(m => m == WorldFeaturesManager.Me.hoverOutline);
				ren.sharedMaterials = tempMaterials.ToArray();
			}
		}
		else
		{
			foreach (Transform child in transform)
			{
				if (child.GetComponent<Renderer>() != null)
				{
					List<Material> tempMaterials = new List<Material>(child.GetComponent<Renderer>().sharedMaterials);
					tempMaterials.RemoveAll(m => m == WorldFeaturesManager.Me.constOutline);
					tempMaterials.RemoveAll(m => m == WorldFeaturesManager.Me.hoverOutline);
					child.GetComponent<Renderer>().sharedMaterials = tempMaterials.ToArray();
				}
			}
		}
	}
}
