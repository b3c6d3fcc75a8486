/*
 * Resolves d20-style attacks between two units and returns one combined AttackResults. The full
 * Attack overload first checks fear and confusion. It then builds one SingleAttackResult per
 * attacking figure per matching attack through MakeAttack, or per gaze attack through
 * MakeGazeAttack, and each of these rolls damage dice through RollDamage. After the results are
 * sorted, Attack subtracts weapon resistances and then damage resistances from the pooled damages
 * and the total. Only when logging is enabled does it spend ammo or mana, write the combat log and
 * apply mana drain; simulated calls pass isFake to MakeAttack, which then skips the poison,
 * bleeding, curse and stoning effects.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

/// <summary>
/// Holds no fields of its own; every member is static and works only on the stats, attacks and
/// result objects passed in, plus the shared combat log.
/// </summary>
public class D20CombatEngine
{
	/// <summary>
	/// Applies a raw list of damage dice to a defender with no attack roll, attacker or log. Each
	/// die is rolled through RollDamage with a null attacker and attack, so the ProMagicalDamage
	/// flag is not consulted and the die's own weapon type is kept. All dice go into one
	/// SingleAttackResult, and the defender's resistances are then subtracted without checking
	/// whether any are ignored.
	/// </summary>
	public static AttackResults Attack(List<DamageDie> dies, D20Stats currentDefender)
	{
		AttackResults attackResults = new AttackResults ();
		SingleAttackResult singleAttackResult = new SingleAttackResult ();

		foreach (DamageDie attackDie in dies)
		{
			// Dice with a count of zero or less add neither a damage entry nor any damage.
			if (attackDie.count > 0)
			{
				SingleDamageResult singleDamageResult = RollDamage (null, null, currentDefender, attackDie);  
				singleAttackResult.damages.Add(singleDamageResult);  
				
				// Immune results stay in the damages list so they can still be reported, but they
				// add nothing to the total.
				if(!singleDamageResult.immune) singleAttackResult.totalDamage += singleDamageResult.damageRoll;
			}
		}
		
		attackResults.totalDamage += singleAttackResult.totalDamage;
		
		attackResults.results.Add (singleAttackResult);  
		// Runs before the resistance loops, which read attackResults.damages keyed by weapon type
		// and then by damage type.
		attackResults.SortDamages ();
		
		// Apply damage resistances by weapon and damage type as appropriate
		foreach (WeaponResistance weaponResistance in currentDefender.weaponResistances)
		{    
			// Each resistance has its own budget, currentAmount, which is spent across the damage
			// types of its weapon type in key order until it reaches zero. Example: a budget of 5
			// against 3 slashing and 4 fire removes all 3 slashing and then 2 fire, leaving 2
			// fire.
			int damageReductionLeft = weaponResistance.currentAmount; 
			WeaponType weaponType = weaponResistance.type;
			
			if(attackResults.damages.ContainsKey(weaponType))
			{
				// The keys are copied to an array because the loop writes back into the same
				// dictionary, and writing can invalidate a live key enumerator.
				foreach (DamageType damageType in attackResults.damages[weaponType].Keys.ToArray())
				{    
					if(damageReductionLeft == 0) break; 
					
					if(attackResults.damages[weaponType][damageType] >= damageReductionLeft)
					{ 
						attackResults.damages[weaponType][damageType] -= damageReductionLeft;
						attackResults.reducedDamageAmounts[damageType] = damageReductionLeft;
						damageReductionLeft = 0; 
					}
					else if(attackResults.damages[weaponType][damageType] > 0)
					{
						attackResults.reducedDamageAmounts[damageType] = attackResults.damages[weaponType][damageType];
						damageReductionLeft -= attackResults.damages[weaponType][damageType];
						attackResults.damages[weaponType][damageType] = 0; 
					}
				}
			}
			
			 // Only the budget actually spent is counted. With a budget of 5 and 2 left unspent, 5
			 // - 2 = 3 is added.
			 attackResults.damageReducedAmount += weaponResistance.currentAmount - damageReductionLeft;
		}
		
		// A damage resistance spends its budget across every weapon-type bucket that holds its
		// damage type.
		foreach (DamageResistance damageResistance in currentDefender.damageResistances)
		{ 
			int damageReductionLeft = damageResistance.currentAmount; 
			DamageType dType = damageResistance.type;
			
			// Writes go to the inner dictionaries, so enumerating the outer dictionary here is not
			// disturbed.
			foreach(KeyValuePair<WeaponType, Dictionary<DamageType, int>> weaponTypeAndDamages in attackResults.damages)
			{
				if(damageReductionLeft == 0) break;
				
				if(weaponTypeAndDamages.Value.ContainsKey(dType))
				{
					attackResults.reducedDamageAmounts[dType] = damageReductionLeft;
					
					if(weaponTypeAndDamages.Value[dType] >= damageReductionLeft)
					{
						attackResults.damages[weaponTypeAndDamages.Key][dType] -= damageReductionLeft;
						damageReductionLeft = 0;
					}
					else if(weaponTypeAndDamages.Value[dType] > 0)
					{
						damageReductionLeft -= weaponTypeAndDamages.Value[dType];
						attackResults.damages[weaponTypeAndDamages.Key][dType] = 0;
					}
				}
			}
			
			attackResults.damageReducedAmount += damageResistance.currentAmount - damageReductionLeft;
		}
		
		// totalDamage was summed before any resistance applied, so the amount spent by both kinds
		// of resistance is subtracted here once.
		attackResults.totalDamage -= attackResults.damageReducedAmount;
		
		if(attackResults.damageReducedAmount > 0) 
		{
			attackResults.damageReduced = true;
		} 
		
		return attackResults;
	}

	/// <summary>
	/// phase picks which of the attacker's attacks are used: only those whose attackType equals it.
	/// logEnabled marks a real attack. Only then are fear and confusion checked, resources spent
	/// and the log written; otherwise the value is passed on inverted as isFake. Custom squad
	/// counts other than -1 temporarily replace squadCount on both units. forceMin and forceMax pin
	/// damage dice to their lowest or highest faces.
	/// </summary>
	public static AttackResults Attack(D20Stats currentAttacker, D20Stats currentDefender, AttackType phase, bool surprise, bool opportunity, int range, bool logEnabled, bool isCounter, bool forceHit, int customSquadCountAttacker = -1, int customSquadCountDefender = -1, bool forceMin = false, bool forceMax = false)
	{			
		AttackResults attackResults = new AttackResults ();
		attackResults.attacker = currentAttacker;
		attackResults.defender = currentDefender;
		
		// Check for fear ability.  
		if(phase == AttackType.MeleeNormal
		   && logEnabled
		   && currentAttacker.MindAffectable
		   && currentDefender.HasAbility(SpecialAbility.Fear) 
		) 
		{  
			// Check to see if immune to Fear ... by flag.  
			if(currentAttacker.localFlags[UnitLocalFlag.ImmuneToFear] <= 0) 
			{ 
				// The attacker makes a Will save against a DC of the defender's level / 2 + 10,
				// using integer division. Example: a level 7 defender gives 3 + 10 = 13, so a save
				// of 12 fails.
				int savingThrowRoll = D20Utils.MakeSaveRoll(SavingThrowEnum.Will, currentAttacker);
				
				//log save against fear: roll+bonuses vs enemy dc (half level + 10)
				if(savingThrowRoll < currentDefender.level/2 + 10)
				{
					if(logEnabled) BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("logsimple_fear"), savingThrowRoll.ToString(), (currentDefender.level/2+10).ToString(), Localization.Localize("log_FAILED")));
					
					// A failed fear save ends the attack with an empty result: no rolls, no
					// damage, and no ammo or mana spent.
					return attackResults;
				}
				else
				{
					if(logEnabled) BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("logsimple_fear"), savingThrowRoll.ToString(), (currentDefender.level/2+10).ToString(), Localization.Localize("log_PASSED")));
				}
			} 
			else
			{
				if(logEnabled) BattleGlobal.combatLog.LogBoth(Localization.Localize("log_immuneToFear"));
			}
		}  
		
		// Check for confusion 
		if(logEnabled && currentDefender.localFlags[UnitLocalFlag.Confusion] > 0)
		{
			// Each real attack against a confused unit lowers its Confusion flag by one. It also
			// removes, from the defender's unit and tile, the tactical spell that carries a
			// Confusion flag effect.
			currentDefender.localFlags[UnitLocalFlag.Confusion]--;
			
			TacticalSpell confusionSpell = currentDefender.battleUnit.currentTacticalSpells.Find(a => a.effects.Any(b => b.GetType() == typeof(UnitLocalFlagChangeValueEffect) && (b as UnitLocalFlagChangeValueEffect).flagID == UnitLocalFlag.Confusion));
			confusionSpell.RemoveSpell(currentDefender.battleUnit.position.Tile, false);
			currentDefender.battleUnit.currentTacticalSpells.Remove(confusionSpell);
			
			// No longer confused, carry on.
			if(currentAttacker.MindAffectable) //if unit is immune to mind-affecting effects, it could have been still being aimed at by confusion
				return attackResults;
		} 
		
		// The original squad counts are saved so the overrides below can be undone before
		// returning. Every per-figure loop, including the gaze save loop, reads the overridden
		// values.
		int attackSquadSize = currentAttacker.squadCount;
		int defenseSquadSize = currentDefender.squadCount;
		
		if(customSquadCountAttacker != -1)
		{
			currentAttacker.squadCount = customSquadCountAttacker;
		}
		
		if(customSquadCountDefender != -1)
		{
			currentDefender.squadCount = customSquadCountDefender;
		}
		
		
		// Elemental and undead defenders cancel surprise. Otherwise surprise forces touch AC in
		// MakeAttack and can give a sneak attacker a critical threat.
		if(currentDefender.HasAbility(SpecialAbility.Elemental) || currentDefender.HasAbility(SpecialAbility.Undead)) 
			surprise = false; 
		
		if(phase == AttackType.GazeAttack) // Determine result per figure per creature gaze attack. 
		{
			int defenderMaxSquadCount = currentDefender.maxSquadCount;
			// A defender that is immune to magical weapons or has DeathWard gets no gaze results
			// at all, so the result list stays empty.
			if(!currentDefender.weaponImunities.Contains(WeaponType.Magical) && !currentDefender.HasAbility(SpecialAbility.DeathWard))
			{
				foreach( Attack attack in currentAttacker.attacks.Where(a => a.attackType == phase))
				{ 
					attackResults.results.Add(MakeGazeAttack(currentAttacker, attack, currentDefender));
				}
				
				// MakeGazeAttack lowers maxSquadCount when a figure is stoned. For a simulated
				// attack the saved value is put back, so the preview leaves the defender
				// unchanged.
				if(!logEnabled) currentDefender.maxSquadCount = defenderMaxSquadCount;
			} 
		}
		else
		{
			// Every figure in the attacking squad makes every attack of the current phase. A squad
			// of 4 with 2 melee attacks yields 8 SingleAttackResults.
			for(int squadPosition=0; squadPosition < currentAttacker.squadCount; squadPosition++) // Determine result per figure per attack
			{
				foreach( Attack attack in currentAttacker.attacks.Where(a => a.attackType == phase))
				{
					// Flying bonus
					int flightBonus = 0;
					// This 2 is passed as additionalAttackPenalty and added to the attack roll in
					// MakeAttack, so reach weapons hit flyers more easily.
					if(currentDefender.worldUnit.HasFlying && currentAttacker.HasAbility(SpecialAbility.ReachWeapons)) 
						flightBonus = 2;
					
					// Make attack.
					attackResults.results.Add(MakeAttack(squadPosition, attack, currentAttacker, currentDefender, surprise, opportunity, flightBonus, range, !logEnabled, forceHit, isCounter, forceMin, forceMax));
				}
			}
		}
		
		attackResults.SortDamages ();
		
		// Each per-attack result adds its own damage bonus, damage and life drain to the combined
		// totals.
		foreach (SingleAttackResult sar in attackResults.results)
		{
			attackResults.totalBonus += sar.totalBonus;
			attackResults.totalDamage += sar.totalDamage;
			attackResults.lifeDrainDamage += sar.lifeDrainDamage;
		}
		
		// Check for negative damage resistance (shield of undeath)
		
		int energyDamageResistanceIndex;
		int energyDamageResistanceAmount;
		
		// A negative-energy damage resistance absorbs life drain and is used up by the amount it
		// absorbs. This is a lasting change to the defender. Because it runs first, the damage
		// resistance loop below sees the reduced amount for NegativeEnergy.
		if(currentDefender.GetDamageResistance(DamageType.NegativeEnergy, out energyDamageResistanceAmount, out energyDamageResistanceIndex) && !currentAttacker.IsIgnoredDamageResistance(DamageType.NegativeEnergy, phase))
		{
			int oldValue = attackResults.lifeDrainDamage;
			// Clamp keeps the drain between 0 and its previous value. A drain of 6 against a
			// resistance of 4 leaves 2; against 9 it leaves 0.
			attackResults.lifeDrainDamage = Mathf.Clamp(attackResults.lifeDrainDamage - currentDefender.damageResistances[energyDamageResistanceIndex].currentAmount, 0, attackResults.lifeDrainDamage);
			
			// The element is copied out, changed and stored back, which matters if
			// DamageResistance is a value type. In the example above the pool drops by the 4 it
			// absorbed.
			DamageResistance tempDamageRes = currentDefender.damageResistances[energyDamageResistanceIndex];
			
			tempDamageRes.currentAmount -= oldValue - attackResults.lifeDrainDamage;
			
			currentDefender.damageResistances[energyDamageResistanceIndex] = tempDamageRes;
		}
					
		// Apply damage resistances per weapon type first then per damage type 
		foreach (WeaponResistance weaponResistance in currentDefender.weaponResistances)
		{ 
			// A resistance the attacker ignores for this phase is skipped entirely and adds
			// nothing to damageReducedAmount.
			if(currentAttacker.IsIgnoredWeaponResistance(weaponResistance.type, phase)) continue;
			
			int damageReductionLeft = weaponResistance.currentAmount; 
			WeaponType weaponType = weaponResistance.type;
			
			if(attackResults.damages.ContainsKey(weaponType))
			{
				foreach (DamageType damageType in attackResults.damages[weaponType].Keys.ToArray())
				{    
					if(damageReductionLeft == 0) break; 
					
					if(attackResults.damages[weaponType][damageType] >= damageReductionLeft)
					{ 
						// Reduced amounts are added up per damage type, because several
						// resistances may reduce the same type in one attack.
						if(!attackResults.reducedDamageAmounts.ContainsKey(damageType))
						{
							attackResults.reducedDamageAmounts[damageType] = damageReductionLeft;
						}
						else
						{
							attackResults.reducedDamageAmounts[damageType] += damageReductionLeft;
						}
						
						attackResults.damages[weaponType][damageType] -= damageReductionLeft;
						damageReductionLeft = 0; 
					}
					else if(attackResults.damages[weaponType][damageType] > 0)
					{
						if(!attackResults.reducedDamageAmounts.ContainsKey(damageType))
						{
							attackResults.reducedDamageAmounts[damageType] = attackResults.damages[weaponType][damageType];
						}
						else
						{
							attackResults.reducedDamageAmounts[damageType] += attackResults.damages[weaponType][damageType];
						}
						
						damageReductionLeft -= attackResults.damages[weaponType][damageType];
						attackResults.damages[weaponType][damageType] = 0; 
					}
				}
			}
			
			 // Only the spent part of the budget counts toward the total reduction.
			 attackResults.damageReducedAmount += weaponResistance.currentAmount - damageReductionLeft;
		}
		
		foreach (DamageResistance damageResistance in currentDefender.damageResistances)
		{ 
			// Damage resistances run after weapon resistances, so they act on what the weapon
			// resistances left.
			if(currentAttacker.IsIgnoredDamageResistance(damageResistance.type, phase)) continue;
			
			int damageReductionLeft = damageResistance.currentAmount; 
			DamageType dType = damageResistance.type;
			
			foreach(KeyValuePair<WeaponType, Dictionary<DamageType, int>> weaponTypeAndDamages in attackResults.damages)
			{
				if(damageReductionLeft == 0) break;
				
				if(weaponTypeAndDamages.Value.ContainsKey(dType))
				{
					if(weaponTypeAndDamages.Value[dType] >= damageReductionLeft)
					{
						if(!attackResults.reducedDamageAmounts.ContainsKey(dType))
						{
							attackResults.reducedDamageAmounts[dType]= damageReductionLeft;
						}
						else
						{
							attackResults.reducedDamageAmounts[dType] += damageReductionLeft;
						}
						
						attackResults.damages[weaponTypeAndDamages.Key][dType] -= damageReductionLeft;
						damageReductionLeft = 0;
					}
					else if(weaponTypeAndDamages.Value[dType] > 0)
					{
						if(!attackResults.reducedDamageAmounts.ContainsKey(dType))
						{
							attackResults.reducedDamageAmounts[dType] = weaponTypeAndDamages.Value[dType];
						}
						else
						{
							attackResults.reducedDamageAmounts[dType] += weaponTypeAndDamages.Value[dType];
						}
						
						damageReductionLeft -= weaponTypeAndDamages.Value[dType];
						attackResults.damages[weaponTypeAndDamages.Key][dType] = 0;
					}
				}
			}
			// Spent budget here is added to the same running reduction as the weapon resistances.
			attackResults.damageReducedAmount += damageResistance.currentAmount - damageReductionLeft;
		}
		
		// Reductions come off the combined totalDamage only. Each result in results keeps its
		// unreduced totalDamage.
		attackResults.totalDamage -= attackResults.damageReducedAmount; 
		if(attackResults.damageReducedAmount > 0) 
		{
			attackResults.damageReduced = true;
		}
		
		if(logEnabled)
		{
			// Ammo and mana are spent only on real attacks, once per Attack call however many
			// figures or attacks were rolled. A ranged magical attack costs 3 mana.
			if(phase == AttackType.RangedNormal)
				currentAttacker.currentAmmo--;
			
			if(phase == AttackType.RangedMagical)
				currentAttacker.remainingMana -= 3;
			
			LogAttackResults (attackResults);
			
			// Mana drain moves at most 5 mana from the defender to the attacker. Example: a
			// defender with 3 mana loses 3, and the attacker gains 3.
			if(attackResults.Hit && currentAttacker.HasAbility(SpecialAbility.ManaDrain))
			{
				int amount = currentDefender.remainingMana > 5 ? 5 : currentDefender.remainingMana;
				currentDefender.remainingMana -= amount;
				
				if(currentDefender.remainingMana < 0) currentDefender.remainingMana = 0;
				
				// Gain some mana back 
				currentAttacker.remainingMana += amount;
                // The attacker's gain is capped at its mana maximum, so any excess is lost.
                if(currentAttacker.remainingMana > currentAttacker.mana) currentAttacker.remainingMana = currentAttacker.mana;
			}
		}
		
		// Restores the squad counts saved earlier, undoing any custom override.
		currentAttacker.squadCount = attackSquadSize;
		currentDefender.squadCount = defenseSquadSize;
		
		return attackResults;
	}
	
	/// <summary>
	/// Each defending figure makes its own Will save against DC 10 + gazePoisonLevel, and every
	/// figure's outcome goes into one result with one message per figure. On a failed save, poison
	/// rolls gazePoisonDie. Death and stoning each add one figure's full hit points to totalDamage
	/// unless the defender has the ImmuneToGazeDeath flag.
	/// </summary>
	private static SingleAttackResult MakeGazeAttack(D20Stats attacker, Attack attack, D20Stats defender)
	{ 
		SingleAttackResult singleAttackResult = new SingleAttackResult();
		singleAttackResult.isGaze = true; 
		 
		for(int squadPosition=0; squadPosition<defender.squadCount; squadPosition++)
		{  
			int savingThrowRoll = D20Utils.MakeSaveRoll(SavingThrowEnum.Will, defender);
			int dc = 10 + attack.gazePoisonLevel;
			
			if(savingThrowRoll < dc)
			{
				singleAttackResult.messages.Add(string.Format(Localization.Localize("logsimple_saving"), savingThrowRoll.ToString(), dc.ToString(), Localization.Localize("log_FAILED")));
				
				if(attack.gazeType == GazeAttackType.Poison)
				{
					SingleDamageResult singleDamageResult = RollDamage (attacker, attack, defender, attack.gazePoisonDie);  
					singleAttackResult.damages.Add(singleDamageResult);
					singleAttackResult.totalDamage += singleDamageResult.damageRoll;
					singleAttackResult.hit = true;
				}
				else if (attack.gazeType == GazeAttackType.Death && defender.localFlags[UnitLocalFlag.ImmuneToGazeDeath] <= 0)
				{
					singleAttackResult.messages.Add(Localization.Localize("logDetailed_gaze_death_died"));
					singleAttackResult.totalDamage += defender.MaxHitPointsPerFigure; 
					singleAttackResult.hit = true;
				}
				else if(defender.localFlags[UnitLocalFlag.ImmuneToGazeDeath] <= 0)
				{
					singleAttackResult.messages.Add(Localization.Localize("logDetailed_gaze_stoned"));
					singleAttackResult.totalDamage += defender.MaxHitPointsPerFigure;
                    // Stoning lowers maxSquadCount at once; Attack restores it only for simulated
                    // calls.
                    defender.maxSquadCount--;
					singleAttackResult.hit = true;
                    singleAttackResult.stoned = true;
				}
				else //immune
				{
					singleAttackResult.messages.Add(Localization.Localize("log_gaze_immune"));
				}
			}
			else
			{
				singleAttackResult.messages.Add(string.Format(Localization.Localize("logsimple_saving"), savingThrowRoll.ToString(), dc.ToString(), Localization.Localize("log_SAVED")));
			}
		}
		return singleAttackResult;
	}
	
	/// <summary>
	/// Resolves one attack by one figure. It makes an attack roll against AC or touch AC, an
	/// optional critical confirmation, and rolls damage from the attack's dice, enchantment bonuses
	/// and mancer dice. It then applies on-hit effects that only real attacks (isFake false)
	/// trigger. Blur, missile immunity, flyers out of melee reach and plain misses return the
	/// result before any damage is rolled.
	/// </summary>
	private static SingleAttackResult MakeAttack(int figureNumber, Attack attack, D20Stats attacker, D20Stats defender, bool surprise, bool opportunity, int additionalAttackPenalty, int range, bool isFake, bool forceHit, bool isCounter, bool forceMin = false, bool forceMax = false)
	{  
		SingleAttackResult singleAttackResult = new SingleAttackResult();
		singleAttackResult.attackerFigureNumber = figureNumber;
		singleAttackResult.defendersArmorClass = defender.armorClassInfo.armorClass;
		
		int attackRoll = D20Utils.MakeAttackRoll(attacker, false, forceHit); 
		
		// Is attacker blind
		if(attacker.localFlags[UnitLocalFlag.Blided] > 0)
		{
			// Blindness lowers the running additionalAttackPenalty by 4. The penalty is added to
			// the roll later, after the per-type bonuses.
			additionalAttackPenalty -= 4;
		}
		
		// A roll of zero or less is raised to 1 before it feeds the threat check and the log.
		if(attackRoll <= 0)
		{
			attackRoll = 1;
		}
		
		int modifiedAttackRoll = attackRoll;
		
		// The range penalty applies only to breath and normal ranged attacks. RangedBreath has no
		// case in the switch below, so it gets no attack bonus there.
		int missilePenalty = (attack.attackType== AttackType.RangedBreath || attack.attackType == AttackType.RangedNormal) ? attacker.GetRangePenalty(attack, range) : 0;
		
		int armorClass = defender.armorClassInfo.armorClass;
		// This flag gates the critical threat check below. It is cleared for forced minimum or
		// maximum damage and for elemental, undead or fortified defenders.
		bool attackIgnoresArmor = true;
		
		// Check for critical forced min/max damage
		if(forceMin || forceMax)
		{
			attackIgnoresArmor = false;
		}
		
		// Blur effect gives a 20% chance to miss unless the attacker is immune to illusions
		if(defender.localFlags[UnitLocalFlag.Blurred] >0)
		{
			if(!isFake)
				BattleGlobal.combatLog.LogBoth(Localization.Localize("log_blur"));
			if(attacker.HasAbility(SpecialAbility.IllusionImmunity))
			{
				if(!isFake)
					BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("log_blurImmune"), Localization.Localize(attacker.name)));
			}
			else
			{
				// Random.Range with integer bounds excludes the upper bound, so the values 0 to 19
				// out of 0 to 99 give the 20% miss.
				if(UnityEngine.Random.Range(0,100)<20) // %20 to miss
				{
					if(!isFake)
						BattleGlobal.combatLog.LogBoth(Localization.Localize("log_blurFailed"));
					return singleAttackResult;
				}
				
				if(!isFake)
					BattleGlobal.combatLog.LogBoth(Localization.Localize("log_blurPassed"));
			}
		}
	
		switch(attack.attackType)
		{
			case AttackType.MeleeNormal:
                // Blademaster tier raises and Mauler tier lowers melee accuracy. Mauler pays this
                // back as 3 damage per tier in GetDamageBonus.
                modifiedAttackRoll += attack.attackBonus + attacker.AbTier(SpecialAbility.Blademaster) - attacker.AbTier(SpecialAbility.Mauler);
				// A touch attack, or an attacker under Shock, targets the defender's touch AC
				// instead of full AC.
				if(attack.touch || attacker.localFlags[UnitLocalFlag.Shock] > 0) armorClass = defender.armorClassInfo.touchArmorClass;
				
				break; 
			case AttackType.MeleeThrown:
				modifiedAttackRoll += attack.attackBonus;
				
				if(attack.touch || attacker.localFlags[UnitLocalFlag.Shock] > 0) armorClass = defender.armorClassInfo.touchArmorClass;
				
				break;
			case AttackType.RangedMagical:
				modifiedAttackRoll += attack.attackBonus;
			
				if(attack.touch || attacker.localFlags[UnitLocalFlag.Shock] > 0) armorClass = defender.armorClassInfo.touchArmorClass;
				
				break;
			case AttackType.RangedNormal: 
				if(defender.HasAbility(SpecialAbility.MissileImmunity)) 
				{
					// Missile immunity stops normal ranged attacks before any roll is stored or
					// any damage is rolled.
					return singleAttackResult;
				}
				
                if(attacker.HasAbility(SpecialAbility.DarkwoodBonus))
                    modifiedAttackRoll += Constants.ResourcesConsts.darkwoodBonus;
                
				// Example: attackBonus 3, Sniper tier 1 and a range penalty of 2 add 3 + 2 - 2 = 3
				// to the roll.
				modifiedAttackRoll += attack.attackBonus + attacker.AbTier(SpecialAbility.Sniper) * 2 - missilePenalty;
				
				// Point blank
				if(range < 5 && attacker.HasAbility(SpecialAbility.PointBlankShot))
				{
					modifiedAttackRoll += 1;
				}
				
				break;
		}
		
		// Surprise, Brilliant Energy items and Ethereal switch to touch AC whatever the attack
		// type.
		if(surprise || attacker.itemsSpecialAbilities.Contains(ItemSpecialAbility.BrilliantEnergy) || attacker.HasAbility(SpecialAbility.Ethereal)) //Ether effect
		{ 
			armorClass = defender.armorClassInfo.touchArmorClass;
		}
		if(attack.attackType == AttackType.RangedMagical)
		{ 
			if(attacker.HasAbility(SpecialAbility.Warlock))
				armorClass = defender.armorClassInfo.touchArmorClass;
		}
		
		if(attack.attackType == AttackType.RangedNormal)
		{
			// Normal ranged attacks face extra AC from the battlefield, which is added to
			// whichever AC was chosen above.
			armorClass += BattleGlobal.GetExtraMissileAC(attacker.battleUnit, defender.battleUnit);
		}
		
		if(defender.HasAbility(SpecialAbility.Elemental) || defender.itemsSpecialAbilities.Contains(ItemSpecialAbility.Fortification) || defender.HasAbility(SpecialAbility.Undead) || defender.HasAbility(SpecialAbility.Fortification))
			attackIgnoresArmor = false;
		
		// Check for additional attack penalty effects such as flying, fighting defensive, etc etc 
		modifiedAttackRoll += additionalAttackPenalty; 
		
		// enemyRoll keeps the AC actually targeted, which the log prints as the opposing value.
		singleAttackResult.enemyRoll = armorClass;
		singleAttackResult.baseAttackRoll = attackRoll;
		singleAttackResult.modifiedAttackRoll = modifiedAttackRoll;
		
		//  Check to see if the attacker cannot hit a flying unit with a melee attack
		if(defender.worldUnit.HasFlying
		   && !attacker.CanHitFlyingUnitsInMelee 
		   && !isCounter 
            && attack.attackType == AttackType.MeleeNormal)
		{
			singleAttackResult.hit = false;
			singleAttackResult.cantHitFlying = true;
			return singleAttackResult;
		}
		
		// A natural 20 hits whatever the modifiers are; otherwise the modified roll must reach AC.
		// Example: 12 + 5 = 17 hits AC 17 but misses AC 18.
		if(modifiedAttackRoll < armorClass && attackRoll != 20)
		{
			singleAttackResult.hit = false;
			return singleAttackResult;
		}
		
		if(attackIgnoresArmor)
		{
			// && binds tighter than ||, so a threat comes either from a base roll in the critical
			// range that also beats AC, or from a surprise attack by a sneak attacker.
			if(attackRoll >= attack.GetCriticalRange(attacker) && modifiedAttackRoll >= armorClass || surprise && attacker.HasAbility(SpecialAbility.SneakAttack))
			{
				singleAttackResult.criticalThreat = true;
			}
		}
		
		// AC is reset before the confirmation roll. A RangedMagical confirmation without Brilliant
		// Energy or Ethereal keeps 0 as its target, so it confirms unless the modified roll is
		// negative.
		armorClass = 0;
		singleAttackResult.hit = true;
		singleAttackResult.totalBonus = GetDamageBonus(attacker, attack);
		// The +1 point-blank damage depends only on range and the ability, not on the attack type.
		if(range < 5 && attacker.HasAbility(SpecialAbility.PointBlankShot)) // Point blank
		{
			singleAttackResult.totalBonus += 1;
		}
		
		if(singleAttackResult.criticalThreat)
		{ 
			// Make critical roll
			attackRoll = D20Utils.MakeAttackRoll(attacker, true, false); 
			
			
			modifiedAttackRoll = attackRoll;
			switch(attack.attackType)
			{
				case AttackType.MeleeThrown:
				case AttackType.MeleeNormal:
					modifiedAttackRoll += attack.attackBonus;
					
					if(attack.touch || attacker.localFlags[UnitLocalFlag.Shock] > 0) 
						armorClass = defender.armorClassInfo.touchArmorClass;
					else
						armorClass = defender.armorClassInfo.armorClass;
					
					break;
				case AttackType.RangedMagical:
					modifiedAttackRoll += attack.attackBonus;
					
					break;
				case AttackType.RangedNormal:
					modifiedAttackRoll += attack.attackBonus - missilePenalty;
                    
                    // Point blank
                    if(range < 5 && attacker.HasAbility(SpecialAbility.PointBlankShot))
                    {
                        modifiedAttackRoll += 1;
                    }
					
					armorClass = defender.armorClassInfo.armorClass;
					break;
			}
			
			if(attacker.itemsSpecialAbilities.Contains(ItemSpecialAbility.BrilliantEnergy) || attacker.HasAbility(SpecialAbility.Ethereal))
			{
				armorClass = defender.armorClassInfo.touchArmorClass;
			}
			
			singleAttackResult.baseCriticalRoll = attackRoll;
			singleAttackResult.modifiedCriticalRoll = modifiedAttackRoll;
			
			if(modifiedAttackRoll >= armorClass)
			{
				singleAttackResult.criticalHit = true;
			}
		}
		
		// Only the first die with a positive count carries totalBonus, so flat bonuses count once
		// per attack rather than once per die.
		bool firstDamageRoll = true;
		foreach(DamageDie die in attack.diceList)
		{
			if(die.count > 0)
			{
				SingleDamageResult singleDamageResult = null;
				
				// Make damage roll
				if(firstDamageRoll)
				{
					firstDamageRoll = false;
					singleDamageResult = RollDamage (attacker, attack, defender, die, singleAttackResult.totalBonus, forceMin, forceMax);  
				}
				else
				{
					bool isMin = forceMin;
					singleDamageResult = RollDamage (attacker, attack, defender, die, 0, isMin, forceMax); 
				}
				
				if(attacker.localFlags[UnitLocalFlag.Bane] > 0 && defender.HasAbility(SpecialAbility.Undead) && singleDamageResult.weaponType == WeaponType.Mundane)
				{
					// The Bane doubling happens before the critical multiplier, so both stack: 5
					// becomes 10, then 20 on a ×2 critical.
					singleDamageResult.damageRoll += singleDamageResult.damageRoll;
				}
				// Multiply damage dice if crit.  
				if(singleAttackResult.criticalHit) 
				{
					// Additional multiplier on critical hits.
					int ProMagicalFocus = attacker.AbTier(SpecialAbility.Assassin);
					// Example: a ×2 weapon with Assassin tier 1 triples the die's damage,
					// including the flat bonus when this is the first die.
					singleDamageResult.damageRoll *= attack.criticalMultiplier + ProMagicalFocus;
				}
				
				singleAttackResult.damages.Add(singleDamageResult);   
			}
		}
		
		// Get bonus from enchanted weapons if any.  
		if(attack.attackType == AttackType.MeleeNormal || attack.attackType == AttackType.RangedNormal)
		{   
			foreach (DamageDie die in attacker.enchantedWeaponBonuses)
			{
				SingleDamageResult singleDamageResult = null;
				
				singleDamageResult = RollDamage (attacker, attack, defender, die);
				
				if(singleAttackResult.criticalHit) 
				{
					// Enchantment dice use the weapon's critical multiplier without the Assassin
					// tier.
					singleDamageResult.damageRoll *= attack.criticalMultiplier;
				}
				
				singleAttackResult.damages.Add(singleDamageResult);  
			}
		}
		
		// Get me some mages.  
		if(attack.attackType == AttackType.RangedMagical)
		{
			// Mancer dice are added after the critical step, so criticals never multiply them.
			GetBonusFromMancers(singleAttackResult, attacker, forceMin, forceMax);
		}
		
		// Apply the attacker's extra damage bonus
		foreach(SingleDamageResult sdr in singleAttackResult.damages)
		{
			// The extra damage bonus goes onto every entry so far, including enchantment and
			// mancer dice, and each entry is floored at 0. Poison damage is added after this and
			// gets no extra bonus.
			sdr.damageRoll += attacker.extraDamageBonus;
			
			if(sdr.damageRoll < 0)
			{
				sdr.damageRoll = 0;
			}
		}
			
		// Is this attack poisonous?
		if(!isFake && attack.poison)
		{
			if((!defender.HasAbility(SpecialAbility.PoisonImmunity)) &&
			    (!defender.HasAbility(SpecialAbility.Construct)) &&
			    (!defender.HasAbility(SpecialAbility.Undead)))
			{
				// Ok, time to roll a fortitude save against poison.
				int poisonRoll = D20Utils.MakeSaveRoll(SavingThrowEnum.Fortitude, defender); 
				
				// The defender makes a Fortitude save against DC 10 + gazePoisonLevel. On a
				// failure the die deals damage now and is also stored in the defender's poisonDice
				// list.
				if(poisonRoll < 10 + attack.gazePoisonLevel)
				{
					// Roll damage from poison.  
					SingleDamageResult singleDamageResult = RollDamage (attacker, attack, defender, attack.gazePoisonDie);  
					singleAttackResult.damages.Add(singleDamageResult); 
					defender.poisonDice.Add(attack.gazePoisonDie);
				}
			}
		}
		
		if(!isFake && attacker.HasAbility(SpecialAbility.BleedingAttack))
		{
			// Check to see that this was a physical attack.
			if(attack.attackType == AttackType.MeleeNormal || attack.attackType == AttackType.MeleeThrown || attack.attackType == AttackType.RangedNormal)
			{
				if(!(defender.HasAbility(SpecialAbility.Construct) || defender.HasAbility(SpecialAbility.Undead)))
				{
					// Bleeding count.
					for(int index=0;index<attacker.specialAbilites.Where(a => a == SpecialAbility.BleedingAttack).Count(); index++)
					{
						// Go through the attack's dice.  
						foreach(DamageDie die in attack.diceList.Where(di => di.weaponType == WeaponType.Mundane))
						{
							BleedingDie bleedingDie = new BleedingDie();
							bleedingDie.damageDie = die;
							
							// Count is halved using Mathf rounding, which rounds halves to even:
							// 3d6 becomes 2d6, and 5d6 becomes 2d6 since 2.5 rounds to 2. A single
							// die halves its size instead, so 1d8 becomes 1d4.
							if(bleedingDie.damageDie.count != 1) // Half the count down until it reaches 1.  
							{
								bleedingDie.damageDie.count = Mathf.RoundToInt(bleedingDie.damageDie.count / 2.0f);
							}
							else // Otherwise half the die type.  
							{
								bleedingDie.damageDie.dieType =  Mathf.RoundToInt(bleedingDie.damageDie.dieType / 2.0f);
							}
							
							// Each bleeding die lasts 2.
							bleedingDie.duration = 2;
							
							defender.bleedingDice.Add(bleedingDie);
						}
					}
				}
			}
		}
		
		// Check to see if this attack is a curse attack
		if(!isFake && attacker.HasAbility(SpecialAbility.CursingTouch) && !defender.HasAbility(SpecialAbility.Cursed) && D20Utils.MakeSaveRoll(SavingThrowEnum.Will, defender) < 10 + Constants.Other.cursingTouchDC )
		{
			defender.AddAbility(SpecialAbility.Cursed);
			defender.curseCounter = 3;
			
			foreach(Attack a in defender.attacks)
			{
				a.additionalAttackBonus += Constants.Other.cursingTouchStat;
                a.damageBonus += Constants.Other.cursingTouchStat;
			}
			
			defender.RefreshStats();
		}

		// Check to see if this attack is a stoning touch
		if(!isFake && attacker.HasAbility(SpecialAbility.StoningTouch) && !defender.HasAbility(SpecialAbility.StoningImmunity) && D20Utils.MakeSaveRoll(SavingThrowEnum.Fortitude, defender) < 10 + Constants.Other.stoningTouchDC )
		{
			// Stoning touch adds one figure's full hit points before the totals below, so
			// DrainLife also counts it.
			singleAttackResult.totalDamage += defender.MaxHitPointsPerFigure; 
            singleAttackResult.stoned = true;
            defender.maxSquadCount--;
		}
		
		// Sort damages.  
		
		if(singleAttackResult.damages.Count > 0) 
			singleAttackResult.sortedDamagesByDamage = new Dictionary<DamageType, int>();  
			
		foreach(SingleDamageResult sdr in singleAttackResult.damages)   
		{     
			bool damageReversal = false;
			
			// Make sure we're working with the specific damage type.  
			if(!singleAttackResult.sortedDamagesByDamage.ContainsKey(sdr.damageType))
			{
				singleAttackResult.sortedDamagesByDamage.Add(sdr.damageType, 0);
			}
			
			// Positive energy heals living creatures that are neither constructs nor undead.
			if(sdr.damageType == DamageType.PositiveEnergy && !defender.HasAbility(SpecialAbility.Construct) && !defender.HasAbility(SpecialAbility.Undead))
			{
				damageReversal = true;
			}
			
			// Negative energy heals undead that are not constructs.
			if(sdr.damageType == DamageType.NegativeEnergy && !defender.HasAbility(SpecialAbility.Construct) && defender.HasAbility(SpecialAbility.Undead))
			{
				damageReversal = true;
			}
			
			if(!sdr.immune)
			{
				if(damageReversal) 
					sdr.damageRoll = -sdr.damageRoll;
				singleAttackResult.sortedDamagesByDamage[sdr.damageType] += sdr.damageRoll;     
				singleAttackResult.totalDamage += sdr.damageRoll;     
			}  
		}

		if(attacker.HasAbility(SpecialAbility.DrainLife) 
		   && attack.attackType == AttackType.MeleeNormal
		   && !defender.HasAbility(SpecialAbility.Undead))
		{
			// Drain is half the final total with round-half-to-even: a total of 7 gives 4 and a
			// total of 5 gives 2.
			singleAttackResult.lifeDrainDamage += Mathf.RoundToInt(singleAttackResult.totalDamage/2.0f);
		}
		
		return singleAttackResult;
	}

	/// <summary>
	/// Strength counts in full one-handed, ×1.5 two-handed and ×0.5 off-hand, and only for attacks
	/// that are not gaze, ranged magical or ranged normal. Example: a strength bonus of 3 gives 4
	/// two-handed (4.5 rounds to even) and 2 off-hand.
	/// </summary>
	public static int GetDamageBonus (D20Stats attacker, Attack a)
	{
		int damageBonus = 0;
		
		// Strength bonus rely's on the attack's use of a weapon in one hand or two.  
		int strengthBonus = attacker.abilityScores.strength.bonus;
		
		// Check to see if strength should be applied to the attack.  
		switch (a.wielding)
		{
			case WeaponWieldingMode.TwoHand:
				strengthBonus = Mathf.RoundToInt(strengthBonus * 1.5f);
				break;
			case WeaponWieldingMode.OffHand:
				strengthBonus = Mathf.RoundToInt(strengthBonus * 0.5f);
				break;
		}

		if(a.attackType != AttackType.GazeAttack && a.attackType != AttackType.RangedMagical && a.attackType != AttackType.RangedNormal)
		{
			damageBonus += strengthBonus;
		}
        
		if(a.attackType == AttackType.MeleeNormal)
		{
			damageBonus += attacker.AbTier(SpecialAbility.Mauler)*3;
		}
        
        // Sharpshooter - Ranged normal attacks bonus damage
        if(a.attackType == AttackType.RangedNormal)
        {
            damageBonus += attacker.AbTier(SpecialAbility.Sharpshooter)*2;
        }
		
		// The attack's own damage bonus and the unit's base damage bonus apply to every attack
		// type.
		damageBonus += a.damageBonus + attacker.baseDamageBonus;
		
		return damageBonus;
	}

	/// <summary>
	/// Logs a header, then one block per attack result, then the per-type damage lines. When the
	/// combined result is flagged as unable to hit a flyer, one message replaces the per-attack
	/// blocks.
	/// </summary>
	private static void LogAttackResults(AttackResults currentAttackResults)
	{
		BattleGlobal.combatLog.LogBoth("\n");
		
		BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("combat_attack"),  
		                              Localization.Localize(currentAttackResults.attacker.name),
		                              Localization.Localize(currentAttackResults.defender.name)));
		
		if(currentAttackResults.cantHitFlying)
		{
			BattleGlobal.combatLog.LogBoth(Localization.Localize("log_cantHitFlying"));
		}
		else
		{
			for(int damageCount=0; damageCount<currentAttackResults.results.Count; damageCount++)
			{
				LogSingleAttackResults(currentAttackResults.results[damageCount], currentAttackResults.defender);
			}
		}
		
		LogDamages(currentAttackResults, currentAttackResults.defender); 
	}
	
	private static void LogSingleAttackResults(SingleAttackResult currentSingleAttackResults, D20Stats defender)
	{
		string hitTypeString = string.Empty;
		
		if(currentSingleAttackResults.isGaze)
		{
			foreach (string s in currentSingleAttackResults.messages)
			{
				BattleGlobal.combatLog.LogBoth(s);
			}
		}
		else{
			if(!currentSingleAttackResults.hit) 
			{
				hitTypeString = Localization.Localize("log_MISSED");
			}
			else
			{
				hitTypeString = Localization.Localize("log_HIT");
			}
			// The middle value is the total modifier, found as modified minus base: a base of 12
			// and a modified roll of 17 log +5.
			BattleGlobal.combatLog.LogDetailed(string.Format(Localization.Localize("logadvanced_hit"), currentSingleAttackResults.baseAttackRoll, currentSingleAttackResults.modifiedAttackRoll-currentSingleAttackResults.baseAttackRoll, currentSingleAttackResults.modifiedAttackRoll, currentSingleAttackResults.enemyRoll.ToString(), hitTypeString));
			
			// Misses stop here, so threat and critical lines appear only for hits.
			if(!currentSingleAttackResults.hit) return;
			
			if(currentSingleAttackResults.criticalThreat)
			{
				BattleGlobal.combatLog.LogDetailed(string.Format(Localization.Localize("logadvanced_threat"), currentSingleAttackResults.baseAttackRoll, currentSingleAttackResults.modifiedAttackRoll-currentSingleAttackResults.baseAttackRoll, currentSingleAttackResults.modifiedAttackRoll, currentSingleAttackResults.enemyRoll.ToString(), hitTypeString));
				
				if(currentSingleAttackResults.criticalHit)
				{
					BattleGlobal.combatLog.Log("log_CRITICAL_HIT");
					BattleGlobal.combatLog.LogDetailed(string.Format(Localization.Localize("logadvanced_critical"), currentSingleAttackResults.baseCriticalRoll, currentSingleAttackResults.modifiedCriticalRoll-currentSingleAttackResults.baseCriticalRoll, currentSingleAttackResults.modifiedCriticalRoll, currentSingleAttackResults.enemyRoll));
				}
				else
				{
					BattleGlobal.combatLog.LogDetailed(string.Format(Localization.Localize("logadvanced_critfailed"), currentSingleAttackResults.baseCriticalRoll, currentSingleAttackResults.modifiedCriticalRoll-currentSingleAttackResults.baseCriticalRoll, currentSingleAttackResults.modifiedCriticalRoll, currentSingleAttackResults.enemyRoll));
				}
			}
		}
	}
	
	/// <summary>
	/// For each damage type, only the first matching case is logged, in this order: immunity,
	/// vulnerability, resistance, healing for a negative sum, then plain damage.
	/// </summary>
	private static void LogDamages(AttackResults results, D20Stats receiver)
	{
		// Log Damages per Damage Type
		foreach(KeyValuePair<DamageType, int> dam in results.GetSortedDamagesByDamage())
		{
			if(receiver.HasDamageImmunity(dam.Key))
			{
				BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("log_DAMAGE_IMMUNE"), dam.Value, Localization.Localize(dam.Key.ToString())));
			}
			else
			{
				float outVul;
				
				if(receiver.GetDamageVulnerability(dam.Key, out outVul))
				{
					// The vulnerability factor is printed as a percentage: 0.5 shows as 50.
					BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("log_DAMAGE_VULN"), dam.Value, Localization.Localize(dam.Key.ToString()), outVul*100));
				}
				else if(results.reducedDamageAmounts.ContainsKey(dam.Key))
				{
					// Shows the damage left after resistance alongside the amount resisted.
					// Example: 9 fire with 4 resisted logs 5 and 4.
					BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("log_DAMAGE_RESISTED"), dam.Value-results.reducedDamageAmounts[dam.Key], Localization.Localize(dam.Key.ToString()), results.reducedDamageAmounts[dam.Key]));
				}
				else if(dam.Value < 0)
				{
					BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("log_healed"), Mathf.Abs(dam.Value)));
				}
				else
				{
					BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("log_damage"), dam.Value, Localization.Localize(dam.Key.ToString())));  
				}
			}
		}

	}
	
	// Roll damage and apply damage/weapon immunities and vulnerabilities
	public static SingleDamageResult RollDamage (D20Stats currentAttacker, Attack currentAttack, D20Stats currentDefender, DamageDie currentDamageDie, int totalBonus = 0, bool min = false, bool max = false)
	{
		// The result starts at totalBonus, then adds the dice and the die's own flat damageBonus.
		// Forced min or max adds 1 or dieType per die and skips the construct, immunity and
		// vulnerability checks; only Force Cage still applies. Example: 3d6 + 2 with totalBonus 4
		// gives 9 at minimum and 24 at maximum.
		SingleDamageResult singleDamageResult = new SingleDamageResult();
		
		singleDamageResult.damageType = currentDamageDie.damageType;
		
        // The attacker may be null, as in the dice-only Attack. ProMagicalDamage turns the
        // attacker's dice into Magical weapon damage, which changes which weapon immunities and
        // vulnerabilities apply.
        if(currentAttacker != null)
		    singleDamageResult.weaponType = currentAttacker.localFlags[UnitLocalFlag.ProMagicalDamage] > 0 ? WeaponType.Magical : currentDamageDie.weaponType;
        else
            singleDamageResult.weaponType = currentDamageDie.weaponType;
		
		// Reset Immunity
		singleDamageResult.immune = false;
		singleDamageResult.vulnerable = false;
		
		singleDamageResult.damageRoll = totalBonus;
		
		if(min || max) 
		{
			for(int indexDamage=0; indexDamage < currentDamageDie.count; indexDamage++)
			{
				if(min) singleDamageResult.damageRoll += 1;
				else singleDamageResult.damageRoll += currentDamageDie.dieType;
			}
			
			singleDamageResult.damageRoll += currentDamageDie.damageBonus;
		}
		else
		{
			// Check for some damages
			if((currentDamageDie.damageType == DamageType.NegativeEnergy || currentDamageDie.damageType == DamageType.PositiveEnergy) && currentDefender.HasAbility(SpecialAbility.Construct)) // Constructs take no damage from positive or negative
			{ 
				singleDamageResult.immune = true;
			}
			else
			{   
				// An immunity to either the damage type or the weapon type marks the result
				// immune. Its damageRoll stays at totalBonus, but immune entries are left out of
				// the totals.
				if(!currentDefender.damageImunities.Contains(currentDamageDie.damageType) && !currentDefender.weaponImunities.Contains(singleDamageResult.weaponType)) // Check for damage and weapon immunities.  
				{ 
					for(int indexDamage=0; indexDamage < currentDamageDie.count; indexDamage++)
					{
						singleDamageResult.damageRoll += D20Utils.MakeDamageRoll(currentDamageDie.dieType);
					}
					
					singleDamageResult.damageRoll += currentDamageDie.damageBonus;
					
					float outVulnerability;
					
					if(currentDefender.GetDamageVulnerability(currentDamageDie.damageType, out outVulnerability))
					{
						singleDamageResult.vulnerable = true;
					}
					
					float outWeaponVulnerability;
					
					if(currentDefender.GetWeaponVulnerability(singleDamageResult.weaponType, out outWeaponVulnerability))
					{
						singleDamageResult.vulnerable = true;
					}
					
					if(singleDamageResult.vulnerable)
					{
						// Both vulnerability factors add together: 10 damage with 0.5 type and
						// 0.25 weapon vulnerability becomes 10 + RoundToInt(7.5) = 18.
						singleDamageResult.damageRoll += Mathf.RoundToInt(singleDamageResult.damageRoll * (outVulnerability + outWeaponVulnerability));
					}
				}
				else
				{ 
					singleDamageResult.immune = true;
				}
			}
		}
		
		// Force Cage immunity to all types of damage
		if(currentDefender != null && currentDefender.localFlags[UnitLocalFlag.ForceCage] > 0)
		{
			singleDamageResult.immune = true;
			singleDamageResult.damageRoll = 0;
		}
		
		return singleDamageResult;
	}
	
	/// <summary>
	/// Rolls each enchanted bonus die with no immunity, vulnerability or critical handling.
	/// MakeAttack rolls these dice through RollDamage instead.
	/// </summary>
	public static void GetBonusFromEnchantedWeapons(SingleAttackResult sar, D20Stats attacker)
	{
		foreach (DamageDie die in attacker.enchantedWeaponBonuses)
		{
			SingleDamageResult singleDamageResult = new SingleDamageResult();
			singleDamageResult.damageType = die.damageType;
				
			for(int indexDamage=0; indexDamage < die.count; indexDamage++)
			{
				singleDamageResult.damageRoll += D20Utils.MakeRoll(die.dieType, 0);
			}
			
			sar.damages.Add(singleDamageResult);
		}
	}
	
	/// <summary>
	/// Each mancer ability adds one d6 of its element per tier to the attack's damages.
	/// </summary>
	public static void GetBonusFromMancers(SingleAttackResult sar, D20Stats attacker, bool min = false, bool max = false)
	{
		GetBonusFromMancer(sar, DamageType.Fire, attacker.AbTier(SpecialAbility.Pyromancer), min, max);
		GetBonusFromMancer(sar, DamageType.Electricity, attacker.AbTier(SpecialAbility.Auramancer), min, max);
		GetBonusFromMancer(sar, DamageType.Cold, attacker.AbTier(SpecialAbility.Cryomancer), min, max);
		GetBonusFromMancer(sar, DamageType.Acid, attacker.AbTier(SpecialAbility.Geomancer), min, max);
	}
	
	public static void GetBonusFromMancer(SingleAttackResult sar, DamageType dType, int dCount, bool min = false, bool max = false) 
	{
		// A tier below 1 adds nothing.
		if(dCount < 1) return;
		
		DamageDie dd;
		dd = new DamageDie();
        dd.dieType = 6;
        dd.count = dCount;
        dd.damageType = dType;
        dd.weaponType = WeaponType.Magical;
		
		SingleDamageResult singleDamageResult = new SingleDamageResult();
		// The entry is tagged Elemental and skips RollDamage, so defender immunities,
		// vulnerabilities and Force Cage do not touch it here. Example: a tier 2 Pyromancer with
		// forceMax adds 12 fire.
		singleDamageResult.weaponType = WeaponType.Elemental;
		singleDamageResult.damageType = dd.damageType;
			
		for(int indexDamage=0; indexDamage < dd.count; indexDamage++)
		{
			if(min) singleDamageResult.damageRoll += 1;
			else if(max) singleDamageResult.damageRoll += 6;
			else singleDamageResult.damageRoll += D20Utils.MakeRoll(dd.dieType, 0);
		}
			
		sar.damages.Add(singleDamageResult);
	}
}
