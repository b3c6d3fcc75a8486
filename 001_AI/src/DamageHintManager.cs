/*
 * Builds the floating hint that previews, for one attacker and one target in battle, the damage
 * range and hit chance of each attack the attacker could use. Prepare first rejects pairs that
 * cannot fight. Otherwise it replaces the single shown container held in current with a fresh copy
 * of elementTemplate, anchored over the target's tile, and adds rows to that container's grid:
 * either one message row or one row per attack type that applies. Each damage range comes from two
 * D20CombatEngine.Attack runs, and the hit chance comes from the first entry in the second run's
 * results. Clear destroys whatever container is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DamageHintManager : MonoBehaviour 
{
	/// <summary>
	/// Prefab copied once per Prepare call to make the container shown over the target.
	/// </summary>
	public DamageHintElement elementTemplate;
	/// <summary>
	/// Prefab copied for each row inside the container: one per previewed attack type, or a single
	/// message row.
	/// </summary>
	public DamageHintSubelement subelementTemplate;

	/// <summary>
	/// Every container created by Prepare is appended here.
	/// </summary>
	public List<DamageHintElement> currentElements;
	
	/// <summary>
	/// The one container on screen, destroyed by Prepare and Clear before another is made. Unity's
	/// overloaded null check treats a destroyed object as null, so the null tests still pass after
	/// DestroyImmediate.
	/// </summary>
	public DamageHintElement current;

	/// <summary>
	/// Clears the hint and stops in three cases: the target is a wall and the attacker is not among
	/// the living attacker-side units, or both units are living members of the same side. In every
	/// other case it builds a container holding one message row (invisible target, flying target or
	/// flagged attacker) or one row per attack type that fits the distance.
	/// </summary>
	public void Prepare(BattleUnit attacker, BattleUnit targetUnit)
	{
		// Minimum and maximum damage per attack type; all start at zero and are overwritten only
		// by the branches that run.
		int thrownMin=0, thrownMax=0, meleeMin=0, meleeMax=0, rangedMin=0, rangedMax=0, magicMin=0, magicMax=0;
		
		if(targetUnit.IsWall && !BattleUnitsMenager.AttackerAliveUnits.Contains(attacker))
		{
			Clear();
			return;
		}
		
		if(BattleUnitsMenager.AttackerAliveUnits.Contains(attacker) && BattleUnitsMenager.AttackerAliveUnits.Contains(targetUnit))
		{
			Clear();
			return;
		}
		
		if(BattleUnitsMenager.DefenderAliveUnits.Contains(attacker) && BattleUnitsMenager.DefenderAliveUnits.Contains(targetUnit))
		{
			Clear();
			return;
		}

		// Removes the previous hint so at most one container is on screen at a time.
		if (current!=null)
			DestroyImmediate(current.gameObject);

		current = Instantiate(elementTemplate);
		// The follow component keeps the element over the target's tile, mapping from the game
		// camera to the UI camera found as the child named Camera under BattleGUI.me.
		current.follow.target = targetUnit.position.Tile.transform;
		current.follow.uiCamera = BattleGUI.me.transform.FindChild ("Camera").GetComponent<Camera>();
		current.follow.gameCamera = BattleGlobal.cameraControl.activeCamera;
		// Parenting to the parent of the unit's hud text places the hint in that UI hierarchy.
		// Setting transform.parent keeps the world scale, so the local scale is reset to one
		// afterwards.
		current.transform.parent = targetUnit.hudText.transform.parent;
		current.transform.localScale = Vector3.one;

		currentElements.Add(current);
			
			
		// Each of the next three cases shows one row with the icon and damage hidden and only a
		// localized message, then returns without any damage preview.
		if (targetUnit.isInvisible && !attacker.Stats.CanSeeInvisible)
		{
			DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
			newSubelement.transform.parent = current.grid.transform;
			newSubelement.transform.localScale = Vector3.one;
			
			newSubelement.attackTypeSprite.enabled = false;
			newSubelement.damageLabel.enabled = false;
			newSubelement.hitChanceLabel.text = Localization.Localize("damageHint_invisible");
			return;
		}
		else if(targetUnit.worldUnit.HasFlying && !attacker.worldUnit.CanHitFlyingUnits)
		{
			DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
			newSubelement.transform.parent = current.grid.transform;
			newSubelement.transform.localScale = Vector3.one;
			
			newSubelement.attackTypeSprite.enabled = false;
			newSubelement.damageLabel.enabled = false;
			newSubelement.hitChanceLabel.text = Localization.Localize("damageHint_flying");
			return;
		}
		else if (attacker.Stats.localFlags[5] > 0 || 
		         attacker.Stats.localFlags[20] > 0)
		{
			DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
			newSubelement.transform.parent = current.grid.transform;
			newSubelement.transform.localScale = Vector3.one;
			
			newSubelement.attackTypeSprite.enabled = false;
			newSubelement.damageLabel.enabled = false;
			newSubelement.hitChanceLabel.text = Localization.Localize("damageHint_other");
			return;
		}
		else
		{
			// Adjacent target: the thrown attack and the normal melee attack are each previewed in
			// their own row when the attacker has them.
			if(targetUnit.position.IsNeighbour(attacker.position))
			{
				if (attacker.Stats.HasAttacks(AttackType.MeleeThrown))
				{
					AttackResults ar;
					// The two Attack calls differ only in the last two flags. The first result's
					// totalDamage is kept as the minimum and the second as the maximum, and ar
					// keeps the second result for the hit chance below.
					ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeThrown, false, false,
					                            0, false, false, true, -1, -1, true, false);
					
					thrownMin = ar.totalDamage;
					
					ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeThrown, false, false,
					                            0, false, false, true, -1, -1, false, true);
					thrownMax = ar.totalDamage; 
					
					DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
					newSubelement.transform.parent = current.grid.transform;
					newSubelement.transform.localScale = Vector3.one;
					
					// Fill is passed 0 as the hit chance, so the label reads 0% unless the block
					// below replaces it.
					newSubelement.Fill(AttackType.MeleeThrown, 0, thrownMin, thrownMax);
					
					// With an empty results list the 0% written by Fill stays.
					if (ar.results.Count > 0)
					{
						// Hit chance in percent from the first result: d20mod = modifiedAttackRoll
						// - 20, then ch = (20 - (enemyRoll - d20mod)) / 20 * 100. Example:
						// enemyRoll 15 and modifiedAttackRoll 24 give d20mod 4, then 20 - 11 = 9,
						// and 9 / 20 * 100 = 45.
						int d20roll = ar.results[0].enemyRoll;
						int d20mod = (ar.results[0].modifiedAttackRoll-20);
						float ch = (20 - (d20roll - d20mod))/20.0f*100.0f;
						
						// Clamped to the range 5 to 95, so 45 stays as it is and -10 becomes 5.
						if (ch > 95)
							ch = 95.0f;
						
						if (ch < 5)
							ch = 5.0f;
						
						// One of three localized formats is chosen by band: up to 30, 90 and above
						// (90 to 95 after the clamp), and everything between. The 45 from the
						// example uses hit_format.
						if(ch <= 30)
							newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_r"), ch.ToString());
						else
						if(ch >= 90)
							newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_g"), ch.ToString());
						else
							newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format"), ch.ToString());
					}
				}
				
				// Same minimum, maximum and hit chance steps as the thrown block, applied to
				// normal melee.
				if (attacker.Stats.HasAttacks(AttackType.MeleeNormal))
				{
					
					AttackResults ar;
					ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeNormal, false, false,
					                            0, false, false, true, -1, -1, true, false);
					
					meleeMin = ar.totalDamage;
					
					ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeNormal, false, false,
					                            0, false, false, true, -1, -1, false, true);
					meleeMax = ar.totalDamage; 
					
					DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
					newSubelement.transform.parent = current.grid.transform;
					newSubelement.transform.localScale = Vector3.one;
					
					newSubelement.Fill(AttackType.MeleeNormal, 0, meleeMin, meleeMax);
					
					if (ar.results.Count > 0)
					{
						int d20roll = ar.results[0].enemyRoll;
						int d20mod = (ar.results[0].modifiedAttackRoll-20);
						float ch = (20 - (d20roll - d20mod))/20.0f*100.0f;
						
						if (ch > 95)
							ch = 95.0f;
						
						if (ch < 5)
							ch = 5.0f;
						
						if(ch <= 30)
							newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_r"), ch.ToString());
						else
						if(ch >= 90)
							newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_g"), ch.ToString());
						else
							newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format"), ch.ToString());
					}

				}
			}
			else 
			{
				// Target not adjacent: ranged and magical attacks are previewed when present. Only
				// when the attacker has neither does the code fall back to the thrown and melee
				// rows below.
				if (attacker.Stats.HasAttacks(AttackType.RangedNormal) ||
				    attacker.Stats.HasAttacks(AttackType.RangedMagical))
				{
					AttackResults ar;
					
					if (attacker.Stats.HasAttacks(AttackType.RangedNormal))
					{
						// Normal ranged is the only attack here that passes the distance from
						// attacker.GetRange(targetUnit); all others pass 0.
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.RangedNormal, false, false,
						                         attacker.GetRange(targetUnit), false, false, true, -1, -1, true, false);
						
						rangedMin = ar.totalDamage;
						
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.RangedNormal, false, false,
						                         attacker.GetRange(targetUnit), false, false, true, -1, -1, false, true);
						rangedMax = ar.totalDamage;

						DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
						newSubelement.transform.parent = current.grid.transform;
						newSubelement.transform.localScale = Vector3.one;

						newSubelement.Fill(AttackType.RangedNormal, 0, rangedMin, rangedMax);
						
						if (ar.results.Count > 0)
						{
							int d20roll = ar.results[0].enemyRoll;
							int d20mod = (ar.results[0].modifiedAttackRoll-20);
							float ch = (20 - (d20roll - d20mod))/20.0f*100.0f;
						
							if (ch > 95)
								ch = 95.0f;
							
							if (ch < 5)
								ch = 5.0f;

							if(ch <= 30)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_r"), ch.ToString());
							else
							if(ch >= 90)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_g"), ch.ToString());
							else
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format"), ch.ToString());
						}
					}
					
					// Magical ranged gets its own row after the normal ranged one, with distance
					// 0.
					if (attacker.Stats.HasAttacks(AttackType.RangedMagical))
					{
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.RangedMagical, false, false,
						                         0, false, false, true, -1, -1, true, false);
						
						magicMin = ar.totalDamage;
						
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.RangedMagical, false, false,
						                         0, false, false, true, -1, -1, false, true);
						magicMax = ar.totalDamage;

						DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
						newSubelement.transform.parent = current.grid.transform;
						newSubelement.transform.localScale = Vector3.one;

						newSubelement.Fill(AttackType.RangedMagical, 0, magicMin, magicMax);
						
						if (ar.results.Count > 0)
						{
							int d20roll = ar.results[0].enemyRoll;
							int d20mod = (ar.results[0].modifiedAttackRoll-20);
							float ch = (20 - (d20roll - d20mod))/20.0f*100.0f;
						
							if (ch > 95)
								ch = 95.0f;
							
							if (ch < 5)
								ch = 5.0f;

							if(ch <= 30)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_r"), ch.ToString());
							else
							if(ch >= 90)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_g"), ch.ToString());
							else
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format"), ch.ToString());
						}
					}
				}
				else
				{
					// Fallback for a distant target with no ranged or magical attack: the thrown
					// and melee previews are built exactly as in the adjacent case.
					if (attacker.Stats.HasAttacks(AttackType.MeleeThrown))
					{
						AttackResults ar;
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeThrown, false, false,
						                         0, false, false, true, -1, -1, true, false);
						
						thrownMin = ar.totalDamage;
						
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeThrown, false, false,
						                         0, false, false, true, -1, -1, false, true);
						thrownMax = ar.totalDamage; 

						DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
						newSubelement.transform.parent = current.grid.transform;
						newSubelement.transform.localScale = Vector3.one;

						newSubelement.Fill(AttackType.MeleeThrown, 0, thrownMin, thrownMax);
						
						if (ar.results.Count > 0)
						{
							int d20roll = ar.results[0].enemyRoll;
							int d20mod = (ar.results[0].modifiedAttackRoll-20);
							float ch = (20 - (d20roll - d20mod))/20.0f*100.0f;
						
							if (ch > 95)
								ch = 95.0f;
							
							if (ch < 5)
								ch = 5.0f;

							if(ch <= 30)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_r"), ch.ToString());
							else
							if(ch >= 90)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_g"), ch.ToString());
							else
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format"), ch.ToString());
						}
					}
					
					if (attacker.Stats.HasAttacks(AttackType.MeleeNormal))
					{
						
						AttackResults ar;
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeNormal, false, false,
						                         0, false, false, true, -1, -1, true, false);
						
						meleeMin = ar.totalDamage;
						
						ar = D20CombatEngine.Attack (attacker.Stats, targetUnit.Stats, AttackType.MeleeNormal, false, false,
						                         0, false, false, true, -1, -1, false, true);
						meleeMax = ar.totalDamage; 

						DamageHintSubelement newSubelement = Instantiate(subelementTemplate);
						newSubelement.transform.parent = current.grid.transform;
						newSubelement.transform.localScale = Vector3.one;

						newSubelement.Fill(AttackType.MeleeNormal, 0, meleeMin, meleeMax);
						
						if (ar.results.Count > 0)
						{
							int d20roll = ar.results[0].enemyRoll;
							int d20mod = (ar.results[0].modifiedAttackRoll-20);
							float ch = (20 - (d20roll - d20mod))/20.0f*100.0f;
						
							if (ch > 95)
								ch = 95.0f;
							
							if (ch < 5)
								ch = 5.0f;

							if(ch <= 30)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_r"), ch.ToString());
							else
							if(ch >= 90)
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format_g"), ch.ToString());
							else
								newSubelement.hitChanceLabel.text = String.Format(Localization.Localize("hit_format"), ch.ToString());
						}


					}
				}
			}
		}

		if (current!=null)
			current.grid.repositionNow = true;//for case when element is shown for the first time on unit
	}

	/// <summary>
	/// The three early exits in Prepare call this to hide the hint for pairs that cannot attack
	/// each other. current is not set to null here, so later null checks depend on Unity treating
	/// the destroyed object as null.
	/// </summary>
	public void Clear()
	{
		if (current!=null)
			DestroyImmediate(current.gameObject);
	}
}
