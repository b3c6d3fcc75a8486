using UnityEngine;
using System.Linq;
using System.Collections.Generic;

#region Spell Resolution

/// <summary>
/// The information needed to resolve a spell's effects against a unit's stats
/// </summary>
public class SpellResolutionInformation
{
    public string SpellName;
    public int CasterLevel;

    public bool ResistanceAllowed;
    public bool SavingThrowAllowed;

    public SavingThrowEnum ApplicableSavingThrow;

    public int SpellDC;
    public bool Negates;
    public descriptorType[] descriptors;
}

/// <summary>
/// The data each spell provides on determining the success or failure of the spell
/// </summary>
public class SpellResolutionResults
{
    public string spellName;
    public bool Successful;
    public bool Resisted;
    public bool Saved;
    public bool Immune;

    public SavingThrowEnum savingThrow;

    public SpellResolutionInformation spellInfo;

  

    /// <summary>
    /// The defaults describe a spell that lands: successful and not resisted, saved or immune.
    /// </summary>
    public SpellResolutionResults() {
        Successful = true;
        Resisted = false;
        Saved = false;
        Immune = false;
    }
}




#endregion

#region Spell Engine

/// <summary>
/// A class that provides methods to determine the success or failure of a spell, as well as giving spell effects some mechanics to use
/// </summary>
public class D20SpellEngine
{
	#region Calculate Damages

    /// <summary>
    /// Calculates the total damage a spell deals given all damage dice.  Accounts for damage resistance.
    /// </summary>
    public static AttackResults CalculateSpellDamage(D20Stats Target, List<DamageDie> TheDamageDieList, SpellResolutionResults castingResults)
    {
        AttackResults attackResults = new AttackResults();
        SingleAttackResult singleAttackResult = new SingleAttackResult();
        int i;

        for (i = 0; i < TheDamageDieList.Count; i++)
        {
            SingleDamageResult calculatedDamageRoll;

            //	If the defender is undead and the damage die type is negative energy, heal!
            //	Constructs take no damage from positive or negative energy.
            if (TheDamageDieList[i].damageType == DamageType.NegativeEnergy)
            {
                if (Target.HasAbility(SpecialAbility.Undead))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                }

                else if (Target.HasAbility(SpecialAbility.Construct))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                    calculatedDamageRoll.damageRoll = 0;
                }

                else
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                }


            }
            else if (TheDamageDieList[i].damageType == DamageType.PositiveEnergy)
            {
                if (Target.HasAbility(SpecialAbility.Undead))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                }
                else if (Target.HasAbility(SpecialAbility.Construct))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                    calculatedDamageRoll.damageRoll = 0;
                }
                else
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                }

            }

            else
            {
                calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
            }

            // Each Evoker tier adds 25%, so tier 2 multiplies by 1.5. The int cast truncates
            // toward zero, so -7 becomes -10 rather than -11.
            if (BattleGlobal.isBattleNow && BattleGlobal.abilityCaster != null)
                calculatedDamageRoll.damageRoll =
                    (int)
                        (calculatedDamageRoll.damageRoll *
                         (1f + 0.25f * BattleGlobal.abilityCaster.Stats.AbTier(SpecialAbility.Evoker)));

            // A made save halves every die, energy included, after the Evoker scaling. FloorToInt rounds negatives down, so -7
            // becomes -4.
            if (castingResults.Saved)
            {
                calculatedDamageRoll.damageRoll = Mathf.FloorToInt(calculatedDamageRoll.damageRoll * .5f);
            }

            singleAttackResult.damages.Add(calculatedDamageRoll);
        }
        attackResults.results.Add(singleAttackResult);

        foreach (var res in singleAttackResult.damages)
        {
            singleAttackResult.totalDamage += res.damageRoll;
        }

        // This runs after the single result is added and totalled, and before the resistance
        // passes that read attackResults.damages.
        attackResults.SortDamages();

        foreach (var res in attackResults.results)
            attackResults.totalDamage += res.totalDamage;

        int amount;
        WeaponType weaponType;
        // First deal with damage/dr resistance as we don't know if the damage is magical
        // figure out the damage resistance later.
        foreach (WeaponResistance wr in Target.weaponResistances)
        {
            // Each resistance entry has its own budget, spent across the damage keys in turn until
            // it reaches 0.
            amount = wr.currentAmount;
            weaponType = wr.type;
            if (attackResults.damages.ContainsKey(weaponType))
            {
                //for every damage entry of this weapon type
                foreach (var key in attackResults.damages[weaponType].Keys.ToArray())
                {
                    //no reduction left; we continue with the next weapon reduction
                    if (amount == 0)
                        break;

                    //if the damage is more than the total damage resistance, we reduce the damage and don't reduce the DR.
                    if (attackResults.damages[weaponType][key] >= amount)
                    {
                        attackResults.damages[weaponType][key] -= amount;
                        // The amount recorded is what this entry actually absorbed.
                        attackResults.reducedDamageAmounts[key] = amount;
                        amount = 0;
                    }
                    else if (attackResults.damages[weaponType][key] > 0)
                    //otherwise we reduce the overall reduction counter, but only if the damage is >0				
                    {
                        attackResults.reducedDamageAmounts[key] = attackResults.damages[weaponType][key];
                        amount -= attackResults.damages[weaponType][key];
                        attackResults.damages[weaponType][key] = 0;
                    }
                }
            }

            //add reduced damage
            attackResults.damageReducedAmount += wr.currentAmount - amount;
        }

        // Damage-type resistances run second and only see what the weapon resistances left.
        foreach (DamageResistance dr in Target.damageResistances)
        {
            amount = dr.currentAmount;
            DamageType damageType = dr.type;
            foreach (var attRes in attackResults.damages)
            {
                if (amount == 0)
                    break;

                //if this weapon does damage to our type 
                if (attRes.Value.ContainsKey(damageType))
                {
                    // The full remaining budget is recorded here, even when the damage is smaller
                    // than it.
                    attackResults.reducedDamageAmounts[damageType] = amount;

                    //if the dr is bigger than the damage, we reduce the amount										
                    if (attRes.Value[damageType] >= amount)
                    {
                        attackResults.damages[attRes.Key][damageType] -= amount;
                        amount = 0;
                    }
                    else if (attRes.Value[damageType] > 0)
                    //otherwise we reduce the overall reduction counter, but only if the damage is >0				
                    {
                        amount -= attRes.Value[damageType];
                        attackResults.damages[attRes.Key][damageType] = 0;
                    }
                }
            }

            //add reduced damage
            attackResults.damageReducedAmount += dr.currentAmount - amount;
        }

        //apply the total damage reduced from DR
        attackResults.totalDamage -= attackResults.damageReducedAmount;

        return attackResults;
    }

    #region squadCount stuff

    /// <summary>
    /// This works like CalculateSpellDamage but rolls per figure in the squad. It does not subtract
    /// damageReducedAmount from totalDamage.
    /// </summary>
    public static AttackResults CalculateSpellDamagePerFigure(D20Stats Target, List<DamageDie> TheDamageDieList, SpellResolutionResults castingResults)
    {
        AttackResults attackResults = new AttackResults();
        SingleAttackResult singleAttackResult = new SingleAttackResult();
        int i, j;

        // The whole die list is rolled once per figure, so 3 figures with 2 dice give 6 entries. A
        // squadCount of 0 produces no damage.
        for (j = 0; j < Target.squadCount; j++)
        {
            for (i = 0; i < TheDamageDieList.Count; i++)
            {
                SingleDamageResult calculatedDamageRoll;

                //	If the defender is undead and the damage die type is negative energy, heal!
                //	Constructs take no damage from positive or negative energy.
                if (TheDamageDieList[i].damageType == DamageType.NegativeEnergy)
                {
                    if (Target.HasAbility(SpecialAbility.Undead))
                    {
                        calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                    }

                    else if (Target.HasAbility(SpecialAbility.Construct))
                    {
                        calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                        calculatedDamageRoll.damageRoll = 0;
                    }

                    else
                    {
                        calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                    }
                }

                else if (TheDamageDieList[i].damageType == DamageType.PositiveEnergy)
                {
                    if (Target.HasAbility(SpecialAbility.Undead))
                    {
                        calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                    }
                    else if (Target.HasAbility(SpecialAbility.Construct))
                    {
                        calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                        calculatedDamageRoll.damageRoll = 0;
                    }
                    else
                    {
                        calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                    }
                }

                else
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i], castingResults);
                }

                // Here the multiplier counts Evoker entries in the ability list instead of reading
                // AbTier.
                if (BattleGlobal.isBattleNow && BattleGlobal.abilityCaster != null)
                    calculatedDamageRoll.damageRoll =
                        (int)
                            (calculatedDamageRoll.damageRoll *
                             (1f +
                              0.25f *
                              BattleGlobal.abilityCaster.Stats.specialAbilites.Where(a => a == SpecialAbility.Evoker)
                                  .Count()));

                if (castingResults.Saved)
                {
                    calculatedDamageRoll.damageRoll = Mathf.FloorToInt(calculatedDamageRoll.damageRoll * .5f);
                }

                singleAttackResult.damages.Add(calculatedDamageRoll);
            }
        }
        attackResults.results.Add(singleAttackResult);

        foreach (var res in singleAttackResult.damages)
        {
            singleAttackResult.totalDamage += res.damageRoll;
        }

        attackResults.SortDamages();

        foreach (var res in attackResults.results)
            attackResults.totalDamage += res.totalDamage;

        int amount;
        WeaponType weaponType;
        // First deal with damage/dr resistance as we don't know if the damage is magical
        // figure out the damage resistance later.
        foreach (WeaponResistance wr in Target.weaponResistances)
        {
            amount = wr.currentAmount;
            weaponType = wr.type;
            if (attackResults.damages.ContainsKey(weaponType))
            {
                //for every damage entry of this weapon type
                foreach (var key in attackResults.damages[weaponType].Keys.ToArray())
                {
                    UnityEngine.Debug.Log(amount);
                    //no reduction left; we continue with the next weapon reduction
                    if (amount == 0)
                        break;

                    //if the damage is more than the total damage resistance, we reduce the damage and don't reduce the DR.
                    if (attackResults.damages[weaponType][key] >= amount)
                    {
                        attackResults.damages[weaponType][key] -= amount;
                        attackResults.reducedDamageAmounts[key] = amount;
                        amount = 0;
                    }
                    else if (attackResults.damages[weaponType][key] > 0)
                    //otherwise we reduce the overall reduction counter, but only if the damage is >0				
                    {
                        attackResults.reducedDamageAmounts[key] = attackResults.damages[weaponType][key];
                        amount -= attackResults.damages[weaponType][key];
                        attackResults.damages[weaponType][key] = 0;
                    }
                }
            }

            //add reduced damage
            attackResults.damageReducedAmount += wr.currentAmount - amount;
        }

        foreach (DamageResistance dr in Target.damageResistances)
        {
            amount = dr.currentAmount;
            DamageType damageType = dr.type;
            foreach (var attRes in attackResults.damages)
            {
                if (amount == 0)
                    break;

                //if this weapon does damage to our type 
                if (attRes.Value.ContainsKey(damageType))
                {
                    attackResults.reducedDamageAmounts[damageType] = amount;

                    //if the dr is bigger than the damage, we reduce the amount										
                    if (attRes.Value[damageType] >= amount)
                    {
                        attackResults.damages[attRes.Key][damageType] -= amount;
                        amount = 0;
                    }
                    else if (attRes.Value[damageType] > 0)
                    //otherwise we reduce the overall reduction counter, but only if the damage is >0				
                    {
                        amount -= attRes.Value[damageType];
                        attackResults.damages[attRes.Key][damageType] = 0;
                    }
                }
            }

            //add reduced damage
            attackResults.damageReducedAmount += dr.currentAmount - amount;
        }

        return attackResults;
    }

    #endregion
    /// <summary>
    /// This overload passes no casting results, so it applies no save halving, no Evoker scaling
    /// and no direct-damage scaling.
    /// </summary>
    public static AttackResults CalculateSpellDamage(D20Stats Target, List<DamageDie> TheDamageDieList)
    {
        AttackResults attackResults = new AttackResults();
        SingleAttackResult singleAttackResult = new SingleAttackResult();
        int i;

        for (i = 0; i < TheDamageDieList.Count; i++)
        {
            SingleDamageResult calculatedDamageRoll;

            //	If the defender is undead and the damage die type is negative energy, heal!
            //	Constructs take no damage from positive or negative energy.
            if (TheDamageDieList[i].damageType == DamageType.NegativeEnergy)
            {
                if (Target.HasAbility(SpecialAbility.Undead))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
                }

                else if (Target.HasAbility(SpecialAbility.Construct))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
                    calculatedDamageRoll.damageRoll = 0;
                }

                else
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
                }
            }

            else if (TheDamageDieList[i].damageType == DamageType.PositiveEnergy)
            {
                if (Target.HasAbility(SpecialAbility.Undead))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
                }
                else if (Target.HasAbility(SpecialAbility.Construct))
                {
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
                    calculatedDamageRoll.damageRoll = 0;
                }
                else{
                    calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
                }
            }

            else
            {
                calculatedDamageRoll = RollDamage(Target, TheDamageDieList[i]);
            }


            singleAttackResult.damages.Add(calculatedDamageRoll);
        }

        foreach (var res in singleAttackResult.damages)
        {
            singleAttackResult.totalDamage += res.damageRoll;
        }

        attackResults.results.Add(singleAttackResult);

        attackResults.SortDamages();


        foreach (var res in attackResults.results)
            attackResults.totalDamage += res.totalDamage;

        int amount;
        WeaponType weaponType;
        // First deal with damage/dr resistance as we don't know if the damage is magical
        // figure out the damage resistance later.
        foreach (WeaponResistance wr in Target.weaponResistances)
        {
            amount = wr.currentAmount;
            weaponType = wr.type;
            if (attackResults.damages.ContainsKey(weaponType))
            {
                //for every damage entry of this weapon type
                foreach (var key in attackResults.damages[weaponType].Keys.ToArray())
                {
                    UnityEngine.Debug.Log(amount);
                    //no reduction left; we continue with the next weapon reduction
                    if (amount == 0)
                        break;

                    //if the damage is more than the total damage resistance, we reduce the damage and don't reduce the DR.
                    if (attackResults.damages[weaponType][key] >= amount)
                    {
                        attackResults.damages[weaponType][key] -= amount;
                        attackResults.reducedDamageAmounts[key] = amount;
                        amount = 0;
                    }
                    else if (attackResults.damages[weaponType][key] > 0)
                    //otherwise we reduce the overall reduction counter, but only if the damage is >0				
                    {
                        attackResults.reducedDamageAmounts[key] = attackResults.damages[weaponType][key];
                        amount -= attackResults.damages[weaponType][key];
                        attackResults.damages[weaponType][key] = 0;
                    }
                }
            }

            //add reduced damage
            attackResults.damageReducedAmount += wr.currentAmount - amount;
        }

        foreach (DamageResistance dr in Target.damageResistances)
        {
            amount = dr.currentAmount;
            DamageType damageType = dr.type;
            foreach (var attRes in attackResults.damages)
            {
                if (amount == 0)
                    break;

                //if this weapon does damage to our type 
                if (attRes.Value.ContainsKey(damageType))
                {
                    attackResults.reducedDamageAmounts[damageType] = amount;

                    //if the dr is bigger than the damage, we reduce the amount										
                    if (attRes.Value[damageType] >= amount)
                    {
                        attackResults.damages[attRes.Key][damageType] -= amount;
                        amount = 0;
                    }
                    else if (attRes.Value[damageType] > 0)
                    //otherwise we reduce the overall reduction counter, but only if the damage is >0				
                    {
                        amount -= attRes.Value[damageType];
                        attackResults.damages[attRes.Key][damageType] = 0;
                    }
                }
            }

            //add reduced damage
            attackResults.damageReducedAmount += dr.currentAmount - amount;
        }

        //apply the total damage reduced from DR
        attackResults.totalDamage -= attackResults.damageReducedAmount;

        // This sorts again after the resistance passes have changed the damage entries.
        attackResults.SortDamages();

        return attackResults;
    }

    #endregion

    #region Calculate Damages

    public static int MakeDamageRoll(int maxDamage)
    {
        // The integer Range excludes maxDamage, so the result runs from 1 to maxDamage. For
        // example, a d6 gives 1 to 6.
        return Random.Range(0, maxDamage) + 1;
    }

    public static SingleDamageResult RollDamage(D20Stats currentDefender, DamageDie currentDamageDie,
        SpellResolutionResults res = null)
    {
        SingleDamageResult result = new SingleDamageResult();

        result.damageType = currentDamageDie.damageType;
        result.weaponType = currentDamageDie.weaponType;
        result.immune = false;
        result.vulnerable = false;


        result.damageRoll = 0;

        //	Constructs are immune to positive and negative energy.
        //	Undead are healed by negative energy, the living by positive energy.
        if ((currentDamageDie.damageType == DamageType.NegativeEnergy
            || currentDamageDie.damageType == DamageType.PositiveEnergy)
            && currentDefender.HasAbility(SpecialAbility.Construct))
        {
            // This early return skips the direct-damage scaling and the zeroing flag below,
            // leaving the roll at 0.
            result.immune = true;
            return result;
        }


        else if (currentDefender.HasAbility(SpecialAbility.Undead)
                 && currentDamageDie.damageType == DamageType.NegativeEnergy)
        {
            for (int j = 0; j < currentDamageDie.count; j++)
            {
                // Healing is built as a negative roll and the bonus is then added, so a positive
                // bonus shrinks the heal. For example, 2d6 rolling 7 with bonus 2 gives -5.
                result.damageRoll -= MakeDamageRoll(currentDamageDie.dieType);
            }

            result.damageRoll += currentDamageDie.damageBonus;
            return result;
        }

        else if (!currentDefender.HasAbility(SpecialAbility.Undead)
                 && currentDamageDie.damageType == DamageType.PositiveEnergy)
        {
            for (int j = 0; j < currentDamageDie.count; j++)
            {
                // Living targets hit by positive energy follow the same negative-roll rule as
                // undead hit by negative energy.
                result.damageRoll -= MakeDamageRoll(currentDamageDie.dieType);
            }

            result.damageRoll += currentDamageDie.damageBonus;
            return result;
        }

        else if (!currentDefender.damageImunities.Contains(currentDamageDie.damageType) &&
                 !currentDefender.weaponImunities.Contains(currentDamageDie.weaponType))
        {
            // Proceed to determine the damage the spell does (i.e. roll the dice)
            for (int j = 0; j < currentDamageDie.count; j++)
            {
                result.damageRoll += MakeDamageRoll(currentDamageDie.dieType);
            }

            result.damageRoll += currentDamageDie.damageBonus;

            float damageVulnerability;
            if (currentDefender.GetDamageVulnerability(currentDamageDie.damageType, out damageVulnerability))
            {
                result.vulnerable = true;
            }

            float weaponVulnerability;
            if (currentDefender.GetWeaponVulnerability(currentDamageDie.weaponType, out weaponVulnerability))
            {
                result.vulnerable = true;
            }

            // The two vulnerability fractions add before rounding. For example, a roll of 10 with
            // 0.5 and 0.25 gains RoundToInt(7.5) = 8, for 18.
            if (result.vulnerable)
                result.damageRoll += Mathf.RoundToInt(result.damageRoll * (damageVulnerability + weaponVulnerability));
        }

        else
        {
            // An immune result keeps a roll of 0 but still passes through the flag checks below.
            result.immune = true;
        }

        //RESIST DIRECT DAMAGE PERCENTAGE
        if (res != null && res.spellInfo != null && res.spellInfo.descriptors != null &&
            res.spellInfo.descriptors.Contains(descriptorType.DirectDamage))
        {
            // The flag is read as a percentage, and the cast truncates toward zero. For example, a
            // value of 25 turns 10 damage into 7.
            result.damageRoll = (int)(result.damageRoll * (1.0f - currentDefender.localFlags[18] / 100.0f));
        }


        //ZERO SPELL DAMAGE
        if (currentDefender.localFlags[19] > 0)
            result.damageRoll = 0;

        return result;
    }

    #endregion

    #region Spell Resolution

    /// <summary>
    /// Applies a spell's effect to a D20Stats object
    /// </summary>
    public static SpellResolutionResults ResolveSpell(D20Stats Target, SpellResolutionInformation spellInformation)
    {
        // Null inputs get the default results, which report the spell as successful.
        if (Target == null || spellInformation == null)
        {
            return new SpellResolutionResults();
        }

        SpellResolutionResults results = new SpellResolutionResults();

        results.savingThrow = spellInformation.ApplicableSavingThrow;
        results.spellName = spellInformation.SpellName;
        results.spellInfo = spellInformation;

        // Charm immunity returns before spell resistance or saving, with Resisted true and Immune
        // left false.
        if (spellInformation.descriptors != null &&
            spellInformation.descriptors.Contains(descriptorType.MindControl) &&
            Target.HasAbility(SpecialAbility.CharmImmunity))
        {
            results.Resisted = true;
            results.Successful = false;

            return results;
        }

        if (Target.HasAbility(SpecialAbility.SpellResistance))
        {
            int bonus = 0;

            if (BattleGlobal.abilityCaster != null)
            {
                bonus += 3*BattleGlobal.abilityCaster.Stats.AbTier(SpecialAbility.SpellPenetration);

                // Each SpellPenetration tier adds 3 and GreaterSpellPenetration adds a flat 4, so
                // tier 2 with the greater ability gives a bonus of 10.
                if (BattleGlobal.abilityCaster.Stats.HasAbility(SpecialAbility.GreaterSpellPenetration))
                    bonus += 4;
            }

            int spellRes = Roll();
            // The comparison is strict, so a tie goes to the caster. For example, spell resistance
            // 20, caster level 8 and bonus 3 resist only on a d20 roll of 8 or less.
            if (spellInformation.ResistanceAllowed && Target.spellResistance > (spellRes
                    + spellInformation.CasterLevel + bonus))
            {
                results.Resisted = true;
                results.Successful = false;
            }
        }
        if (!results.Resisted && spellInformation.SavingThrowAllowed)
        {
            int saveRoll = D20Utils.MakeSaveRoll(spellInformation.ApplicableSavingThrow, Target);
            // Requiring more than 1 makes a natural save roll of 1 fail whatever the DC.
            if (saveRoll >= spellInformation.SpellDC && saveRoll > 1)
            {
                results.Saved = true;
                if (spellInformation.Negates)
                    results.Successful = false;
                else
                    results.Successful = true;

                // The save outcome is only logged during a live battle that isn't resolved
                // automatically.
                if (BattleGlobal.isBattleNow && !Singleton<WorldCombatManager>.Me.automatic)
                    BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("logsimple_saving"), saveRoll,
                        spellInformation.SpellDC, Localization.Localize("log_SAVED")));
            }
            else
            {
                if (BattleGlobal.isBattleNow && !Singleton<WorldCombatManager>.Me.automatic)
                    BattleGlobal.combatLog.LogBoth(string.Format(Localization.Localize("logsimple_saving"), saveRoll,
                        spellInformation.SpellDC, Localization.Localize("log_FAILED")));

                results.Saved = false;
                results.Successful = true;
            }
        }
        else if (!results.Resisted)
        {
            results.Successful = true;
        }

        // This runs after resistance and saving, so mind-affecting immunity overrides an earlier
        // success and sets Immune instead of Resisted.
        if (!Target.MindAffectable && spellInformation.descriptors != null &&
            spellInformation.descriptors.Contains(descriptorType.MindAffecting))
        {
            results.Successful = false;
            results.Immune = true;
        }


        // These reassign the same values already set right after construction.
        results.savingThrow = spellInformation.ApplicableSavingThrow;
        results.spellName = spellInformation.SpellName;
        results.spellInfo = spellInformation;

        return results;
    }

    public static SpellResolutionResults ResolveSpell(WorldSorcererLord Target,
        SpellResolutionInformation spellInformation)
    {
        SpellResolutionResults results = new SpellResolutionResults();

        return results;
    }

    public static SpellResolutionResults ResolveSpell(WFCity Target, SpellResolutionInformation spellInformation)
    {
        SpellResolutionResults results = new SpellResolutionResults();

        if (spellInformation.ResistanceAllowed)
        {
            // Range(1, 21) gives 1 to 20. The city resists when its SpellResistance is at least
            // the roll plus the DC, so resistance 25 against DC 15 resists on rolls of 1 to 10.
            if (Target.SpellResistance >= (UnityEngine.Random.Range(1, 21) + spellInformation.SpellDC))
            {
                results.Successful = false;
                results.Resisted = true;
            }
            else
                results.Successful = true;
        }

        results.spellName = spellInformation.SpellName;

        return results;
    }

    private static int Roll()
    {
        // The integer Range excludes its upper bound, so this gives 1 to 20.
        return UnityEngine.Random.Range(0, 20) + 1;
    }

    #endregion
}

#endregion
