/*
 * Holds the outcome of an attack: one result per attacking figure, each with its own damage rolls,
 * plus an aggregate over all of them. SortDamages walks every result and adds each roll into a
 * table keyed by weapon type, then damage type. GetSortedDamagesByDamage collapses that table into
 * one sum per damage type. SortDamages must therefore run before the per-type sums reflect the
 * results, and calling it twice adds every roll again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class SingleDamageResult
{
    public int damageRoll;
    public DamageType damageType;
    public WeaponType weaponType;
    public bool immune;
    public bool vulnerable;
}

public class SingleAttackResult
{
    public int attackerFigureNumber;

    public List<SingleDamageResult> damages = new List<SingleDamageResult>();

    public int defendersArmorClass;
    public int enemyRoll;
    public int baseAttackRoll;
    public int modifiedAttackRoll;

    public bool hit;

    public bool cantHitFlying;
    public bool criticalThreat;

    public int baseCriticalRoll;
    public int modifiedCriticalRoll;
    public bool criticalHit;

    public List<string> messages = new List<string>();

    public Dictionary<DamageType, int> sortedDamagesByDamage;

    public int totalBonus;
    public int totalDamage;

    public int lifeDrainDamage;

    public bool stoned;

    public bool isGaze;
    public GazeAttackType gazeType;
}

public class AttackResults
{
    public D20Stats attacker;
    public D20Stats defender;

    public List<SingleAttackResult> results = new List<SingleAttackResult>();

    public Dictionary<WeaponType, Dictionary<DamageType, int>> damages = new Dictionary<WeaponType, Dictionary<DamageType, int>>();

    public bool cantHitFlying;

    public Dictionary<DamageType, int> reducedDamageAmounts = new Dictionary<DamageType, int>();
    public bool damageReduced;
    public int damageReducedAmount;

    public int totalBonus;
    public int totalDamage;

    public int lifeDrainDamage;

    public bool Hit
    {
        get { return results.Where(r => r.hit).Count() > 0; }
    }

    public bool Stoned
    {
        get { return StonedCount > 0; }
    }

    public int StonedCount
    {
        // The count is capped at the defender's squad size, so five stoned results against a
        // three-figure squad give 3.
        get { return Mathf.Clamp(results.Where(r => r.stoned).Count(), 0, defender.squadCount); }
    }

    public bool AtLeastOneCrit
    {
        get { return results.Where(r => r.criticalHit).Count() > 0; }
    }

    public Dictionary<DamageType, int> GetSortedDamagesByDamage()
    {
        // A new dictionary is built on each call, so neither damages nor any stored field is
        // changed.
        var reducedDamages = new Dictionary<DamageType, int>();
        foreach (var weaponDamages in damages)
        {
            foreach (var damage in weaponDamages.Value)
            {
                // A damage type starts at zero the first time it appears, so Fire 4 under one
                // weapon and Fire 3 under another sum to Fire 7.
                if (!reducedDamages.ContainsKey(damage.Key)) reducedDamages.Add(damage.Key, 0);
                reducedDamages[damage.Key] += damage.Value;
            }
        }
        return reducedDamages;
    }

    public void SortDamages()
    {
        foreach (var result in results)
        {
            foreach (var singleResult in result.damages)
            {
                if (!damages.ContainsKey(singleResult.weaponType)) damages.Add(singleResult.weaponType, new Dictionary<DamageType, int>());
                // The first roll for a weapon and damage-type pair seeds the entry, and later
                // rolls for that pair add to it.
                if (!damages[singleResult.weaponType].ContainsKey(singleResult.damageType)) damages[singleResult.weaponType].Add(singleResult.damageType, singleResult.damageRoll);
                else damages[singleResult.weaponType][singleResult.damageType] += singleResult.damageRoll;
            }

            // A single result that cannot hit flying sets the aggregate flag, and nothing here
            // clears it again.
            if (result.cantHitFlying) cantHitFlying = true;
        }
    }
}
