/*
 * Defines a unit ability that is cast in battle like a spell and paid for with mana or charges.
 * Cast spends the cost and builds a temporary TacticalSpell and a resolution record from the
 * ability's settings. It then resolves saves for every unit in the area and runs
 * SpellManager.ApplyVisual, with the spell stored as SpellManager.currentlyApplyingSpell. Clone
 * copies the ability, and the two GetTargetLegality overloads decide whether a tile or a unit may
 * be picked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TacticalAbility : GeneralAbility
{
	/// <summary>
	/// When true, casting leaves the caster's movement points untouched; otherwise Cast sets them
	/// to zero.
	/// </summary>
	[System.ComponentModel.DefaultValue(false)]
	public bool keepMP;

	/// <summary>
	/// Chooses the payment: charges from currentCharges when true, otherwise castCost mana.
	/// </summary>
	public bool useCharges;

	[System.ComponentModel.DefaultValue(0)]
	public int charges;

	/// <summary>
	/// Id of a spell whose presence on a target, in either the tactical or the strategic list,
	/// makes most target kinds illegal in GetTargetLegality.
	/// </summary>
	public int spellID;

	public SpellAreaOfEffect tacticalSpellAOE;

	public BattleTargetEnum tacticalTarget;

	/// <summary>
	/// Each XML tag maps to its SpellEffect subclass; AttackNearest and AttackNearestEffect both
	/// map to the same type, and CastSpell maps to ActAsDifferentSpellEffect.
	/// </summary>
	[System.NonSerialized]
	[System.Xml.Serialization.XmlElement("Confusion", typeof(ConfusionEffect))]
	[System.Xml.Serialization.XmlElement("UnitLocalFlagSetValue", typeof(UnitLocalFlagSetValueEffect))]
	[System.Xml.Serialization.XmlElement("WallScaling", typeof(WallScalingEffect))]
	[System.Xml.Serialization.XmlElement("WrackCE", typeof(WrackCEEffect))]
	[System.Xml.Serialization.XmlElement("CreateUnitOnKill", typeof(CreateUnitOnKillEffect))]
	[System.Xml.Serialization.XmlElement("Damage", typeof(DamageEffect))]
	[System.Xml.Serialization.XmlElement("DamageBonus", typeof(DamageBonusEffect))]
	[System.Xml.Serialization.XmlChoiceIdentifier("ItemsElementName")]
	[System.Xml.Serialization.XmlElement("Swap", typeof(SwapEffect))]
	[System.Xml.Serialization.XmlElement("AttackNearestEffect", typeof(AttackNearestEffect))]
	[System.Xml.Serialization.XmlElement("ChainDamage", typeof(ChainDamageEffect))]
	[System.Xml.Serialization.XmlElement("AttackItself", typeof(AttackItselfEffect))]
	[System.Xml.Serialization.XmlElement("AddBleeding", typeof(AddBleedingEffect))]
	[System.Xml.Serialization.XmlElement("Summoning", typeof(SummoningEffect))]
	[System.Xml.Serialization.XmlElement("Stun", typeof(StunEffect))]
	[System.Xml.Serialization.XmlElement("SneakAbility", typeof(SneakAbilityEffect))]
	[System.Xml.Serialization.XmlElement("ResetLevel", typeof(ResetLevelEffect))]
	[System.Xml.Serialization.XmlElement("Reflect", typeof(ReflectDamageEffect))]
	[System.Xml.Serialization.XmlElement("RandomBuff", typeof(RandomBuffEffect))]
	[System.Xml.Serialization.XmlElement("OngoingDamage", typeof(OngoingAreaDamageEffect))]
	[System.Xml.Serialization.XmlElement("DamageMultiplier", typeof(DamageMultiplierEffect))]
	[System.Xml.Serialization.XmlElement("AddAbility", typeof(AddAbilityEffect))]
	[System.Xml.Serialization.XmlElement("CharmPerson", typeof(CharmPersonEffect))]
	[System.Xml.Serialization.XmlElement("BuildRoad", typeof(BuildRoadEffect))]
	[System.Xml.Serialization.XmlElement("CastSpell", typeof(ActAsDifferentSpellEffect))]
	[System.Xml.Serialization.XmlElement("UnitLocalFlagChangeValue", typeof(UnitLocalFlagChangeValueEffect))]
	[System.Xml.Serialization.XmlElement("AttackNearest", typeof(AttackNearestEffect))]
	[System.Xml.Serialization.XmlElement("BuffAttributes", typeof(BuffAttributesEffect))]
	[System.Xml.Serialization.XmlElement("MovementPointsMultiplier", typeof(MovementPointsMultiplierEffect))]
	[System.Xml.Serialization.XmlElement("MovementPointSet", typeof(MovementPointSetEffect))]
	[System.Xml.Serialization.XmlElement("MovementPointModifier", typeof(MovementPointModifierEffect))]
	[System.Xml.Serialization.XmlElement("MoveBack", typeof(MoveBackEffect))]
	[System.Xml.Serialization.XmlElement("Kill", typeof(KillEffect))]
	[System.Xml.Serialization.XmlElement("Immobilize", typeof(ImmobilizeEffect))]
	[System.Xml.Serialization.XmlElement("HypnoticFlame", typeof(HypnoticFlameEffect))]
	[System.Xml.Serialization.XmlElement("FoundCity", typeof(FoundCityEffect))]
	[System.Xml.Serialization.XmlElement("DamageOverTime", typeof(DamageOverTimeEffect))]
	[System.Xml.Serialization.XmlElement("Daze", typeof(DazeEffect))]
	[System.Xml.Serialization.XmlElement("ExtraAttack", typeof(ExtraAttackEffect))]
	[System.Xml.Serialization.XmlElement("EnchantedWeapon", typeof(EnchantedWeaponEffect))]
	[System.Xml.Serialization.XmlElement("DrainLife", typeof(DrainLifeEffect))]
	[System.Xml.Serialization.XmlElement("DoubleCriticalChance", typeof(DoubleCriticalChanceEffect))]
	[System.Xml.Serialization.XmlElement("DisableAbility", typeof(DisableAbilityEffect))]
	public SpellEffect[] Items;

	[System.Xml.Serialization.XmlIgnore]
	[System.Xml.Serialization.XmlElement("ItemsElementName")]
	public ItemsChoiceType[] ItemsElementName;

	/// <summary>
	/// Remaining uses; Cast decrements the matching entry in the caster's activeTacticalAbilities
	/// rather than this object.
	/// </summary>
	public int currentCharges;

	public TacticalAbility()
	{
		keepMP = false;
		useCharges = false;
		charges = 0;
		// With spellID at -1, the duplicate checks match only spells whose id is -1.
		spellID = -1;
	}

	public IEnumerator Cast(BattleTile targetTile)
	{
		// Only one spell resolves at a time; a cast made while another spell is applying does
		// nothing and costs nothing.
		if (SpellManager.currentlyApplyingSpell != null)
		{
			yield break;
		}
		// Proceeds unless payment fails. With mana, a castCost above the selected unit's remaining
		// mana blocks the cast; with charges, zero or fewer charges block it. For example, a cost
		// of 5 against 4 mana stops the cast.
		if (!(castCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana && !useCharges || useCharges && currentCharges <= 0))
		{
			if (useCharges)
			{
				// Find returns null when the caster holds no active ability with this ID, so the
				// caster must hold it.
				BattleGlobal.abilityCaster.Stats.activeTacticalAbilities.Find((TacticalAbility a) => { return a.ID == ID; }).currentCharges--;
			}
			else
			{
				BattleGlobal.abilityCaster.Stats.remainingMana -= castCost;
				// Spent mana counts toward the statistic only for player-controlled factions.
				if (BattleGlobal.abilityCaster.worldUnit.army.faction.isControledByPlayer)
				{
					StatsAndAchievements.UpdateStat("MANA_ON_SPELLS", castCost);
				}
			}
			if (!keepMP)
			{
				BattleGlobal.abilityCaster.CurrentMovementPoints = 0;
			}
			if (!castOnSelf)
			{
				BattleGlobal.battleGUI.SetCursor(4);
			}
			BattleGlobal.spellReadyToCast = false;
			// This spell object carries the ability's settings through the generic spell pipeline
			// and lasts only for this cast.
			TacticalSpell temporarySpell = new TacticalSpell();
			temporarySpell.allowsSavingThrow = allowsSavingThrow;
			temporarySpell.allowsSpellResistance = allowsSpellResistance;
			temporarySpell.savingThrowTypes = savingThrowTypes;
			temporarySpell.visualApplied = false;
			temporarySpell.spellVisualID = spellVisualID;
			temporarySpell.spellVisualType = spellVisualType;
			temporarySpell.spellName = name;
			temporarySpell.tacticalTarget = tacticalTarget;
			temporarySpell.tacticalSpellAOE = tacticalSpellAOE;
			// The effects list is shared, not copied, so the per-effect fields set below change
			// this ability's own effect objects.
			temporarySpell.effects = effects;
			temporarySpell.id = ID;
			temporarySpell.duration = duration;
			temporarySpell.infinite = infinite;
			SpellManager.canContinue = false;
			SpellResolutionInformation spellToResolve = new SpellResolutionInformation();
			spellToResolve.SpellName = temporarySpell.spellName;
			// Caster level is fixed at 1 for abilities, while the DC comes from the caster's
			// stats.
			spellToResolve.CasterLevel = 1;
			spellToResolve.ResistanceAllowed = allowsSpellResistance;
			spellToResolve.SavingThrowAllowed = allowsSavingThrow;
			spellToResolve.ApplicableSavingThrow = savingThrowTypes;
			spellToResolve.SpellDC = BattleGlobal.abilityCaster.Stats.CalculateUnitSpellDC(BattleGlobal.AbilityCaster.Stats);
			// The member ability animation finishes before targets are collected and resolved.
			yield return BattleGlobal.me.StartCoroutine(BattleGlobal.AbilityCaster.PlayMembersAbility());
			spellToResolve.Negates = false;
			temporarySpell.potentialTargets = SpellManager.GetSpellTargets(targetTile, temporarySpell.tacticalSpellAOE, true, temporarySpell);
			temporarySpell.storedDC = spellToResolve.SpellDC;
			SpellManager.currentlyApplyingSpell = temporarySpell;
			// Every effect receives the same resolution record and area shape.
			foreach (SpellEffect ef in temporarySpell.effects)
			{
				ef.spellToResolveForLater = spellToResolve;
				ef.aoe = temporarySpell.tacticalSpellAOE;
			}
			// Results are computed per tile before the visual runs; tiles without a unit keep
			// whatever results they already had.
			foreach (BattleTile potentialTile in temporarySpell.potentialTargets)
			{
				if (potentialTile != null && potentialTile.unit != null)
				{
					potentialTile.resolutionResults = D20SpellEngine.ResolveSpell(potentialTile.unit.Stats, spellToResolve);
				}
			}
			yield return BattleGlobal.battleGUI.StartCoroutine(SpellManager.ApplyVisual(spellVisualType, targetTile, temporarySpell));
			// The caster and current ability are cleared only after the visual coroutine finishes.
			BattleGlobal.spellReadyToCast = false;
			BattleGlobal.abilityCaster = null;
			BattleGlobal.currentAbility = null;
			// Selection moves to the next unit only on the player's turn.
			if (BattleTurnControl.IsPlayerTurn)
			{
				BattleGlobal.unitsMenager.SelectNextUnit(false);
			}
		}
	}

	/// <summary>
	/// Effects get a new list that holds the same effect instances, so per-instance state such as
	/// added is shared with the original ability.
	/// </summary>
	public TacticalAbility Clone()
	{
		return new TacticalAbility
		{
			effects = new List<SpellEffect>(effects),
			allowsSavingThrow = allowsSavingThrow,
			castOnSelf = castOnSelf,
			castCost = castCost,
			descriptors = descriptors,
			duration = duration,
			infinite = infinite,
			icon = icon,
			customAtlasNumber = customAtlasNumber,
			keepMP = keepMP,
			manaUpkeepCost = manaUpkeepCost,
			savingThrowTypes = savingThrowTypes,
			name = name,
			spellVisualID = spellVisualID,
			spellVisualType = spellVisualType,
			ID = ID,
			useCharges = useCharges,
			charges = charges,
			currentCharges = currentCharges,
			tacticalSpellAOE = tacticalSpellAOE,
			tacticalTarget = tacticalTarget,
			spellID = spellID
		};
	}

	/// <summary>
	/// Wall and gate units are legal only for Wall targeting. After that check, any area other than
	/// a single Target passes, unless onEach asks for a per-unit check.
	/// </summary>
	public bool GetTargetLegality(BattleTile targetTile, bool onEach = false)
	{
		if (targetTile.unit != null)
		{
			if (targetTile.unit.IsWall || targetTile.unit.IsGate)
			{
				if (tacticalTarget == BattleTargetEnum.Wall)
				{
					return true;
				}
				return false;
			}
		}
		if (tacticalSpellAOE != SpellAreaOfEffect.Target && !onEach)
		{
			return true;
		}
		// Charm-immune units reject abilities that carry the MindControl descriptor.
		if (targetTile.unit != null && (targetTile.unit.Stats.HasAbility(SpecialAbility.CharmImmunity) && descriptors.Contains(descriptorType.MindControl)))
		{
			return false;
		}
		switch (tacticalTarget)
		{
			case BattleTargetEnum.EmptyTile:
				if (targetTile.unit == null && targetTile.graphNode.walkable)
				{
					return true;
				}

				break;

			// An Enemy must belong to a faction other than the acting one, have localFlags[10] at
			// zero or below and not already hold spellID on either spell list.
			case BattleTargetEnum.Enemy:
				if (targetTile.unit != null && targetTile.unit.worldUnit.army.faction != BattleTurnControl.currentFaction)
				{
					if (targetTile.unit.Stats.localFlags[10] > 0)
						return false;
					if (!targetTile.unit.currentTacticalSpells.Any(a => a.id == spellID) && !targetTile.unit.worldUnit.defaultStrategicSpells.Any(a => a.id == spellID))
					{
						return true;
					}
					else return false;
				}
				else return false;

			// The duplicate check here uses the ability's ID; an own-faction unit that already
			// holds it falls through to the final false.
			case BattleTargetEnum.Friendly:
				if (targetTile.unit == null)
				{
					return false;
				}
				if (targetTile.unit.Stats.localFlags[10] > 0)
					return false;
				if (targetTile.unit.worldUnit.army.faction == BattleTurnControl.currentFaction)
				{
					if (!targetTile.unit.currentTacticalSpells.Any(a => a.id == ID) && !targetTile.unit.worldUnit.defaultStrategicSpells.Any(a => a.id == ID))
					{
						return true;
					}
				}
				else if (targetTile.unit.worldUnit.army.faction != BattleTurnControl.currentFaction)
				{
					return false;
				}

				break;

			case BattleTargetEnum.Unit:
				if (targetTile.unit != null)
				{
					if (targetTile.unit.Stats.localFlags[10] > 0)
						return false;
					if (!targetTile.unit.currentTacticalSpells.Any(a => a.id == spellID) && !targetTile.unit.worldUnit.defaultStrategicSpells.Any(a => a.id == spellID))
					{
						return true;
					}
					else return false;
				}

				break;

			// Tile targeting accepts any tile that got past the wall check, occupied or not.
			case BattleTargetEnum.Tile:
				return true;
		}

		return false;
	}

	/// <summary>
	/// Applies the same rules to a unit given without a tile. It has no wall, gate, charm-immunity
	/// or empty-tile checks, and the Friendly case compares spellID.
	/// </summary>
	public bool GetTargetLegality(BattleUnit target, bool onEach = false)
	{
		if (tacticalSpellAOE != SpellAreaOfEffect.Target && !onEach)
		{
			return true;
		}
		switch (tacticalTarget)
		{
			case BattleTargetEnum.Enemy:
				if (target.worldUnit.army.faction != BattleTurnControl.currentFaction)
				{
					if (target.Stats.localFlags[10] > 0)
						return false;
					if (!target.currentTacticalSpells.Any(a => a.id == spellID) && !target.worldUnit.defaultStrategicSpells.Any(a => a.id == spellID))
					{
						return true;
					}
					else return false;
				}
				else return false;

			case BattleTargetEnum.Friendly:
				if (target.worldUnit.army.faction == BattleTurnControl.currentFaction)
				{
					if (target.Stats.localFlags[10] > 0)
						return false;
					if (!target.currentTacticalSpells.Any(a => a.id == spellID) && !target.worldUnit.defaultStrategicSpells.Any(a => a.id == spellID))
					{
						return true;
					}
				}
				else if (target.worldUnit.army.faction != BattleTurnControl.currentFaction)
				{
					return false;
				}

				break;

			case BattleTargetEnum.Unit:
				if (target.Stats.localFlags[10] > 0)
					return false;
				if (!target.currentTacticalSpells.Any(a => a.id == spellID) && !target.worldUnit.defaultStrategicSpells.Any(a => a.id == spellID))
				{
					return true;
				}
				else return false;
			// Tile targeting accepts any unit here.
			case BattleTargetEnum.Tile:
				return true;
		}

		return false;
	}
}
