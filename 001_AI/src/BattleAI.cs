/*
 * Runs one faction's turn in a tactical battle as a chain of Unity coroutines. ManageFaction fills
 * the enemies and friendlies lists and lets a sorcerer lord cast one spell. It then lets
 * spell-carrying units cast and runs the escape, one-hit-kill, safe and default phases in a fixed
 * order, each waiting on the unit action coroutines it starts. Spell choice scores targets from
 * averaged dice damage, estimated figures killed and a spell-resistance factor, while attack
 * choice scores unit pairs with AEffectivenessAgainstB in threat lists rebuilt by FindThreats and
 * RefreshOHKOTargets. Steps coordinate through spellCast, the static effectCounter and
 * AIIsWorking, and BattleGlobal.currentSpell, which ManageFaction polls until it is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleAI : MonoBehaviour
{
    /// <summary>
    /// EnchantmentCalculations passes over a mind-control spell for any unit whose
    /// enchantmentsCharacter is at or below this value. At the default -0.1, a unit at 0 is still
    /// considered while one at -0.1 is not.
    /// </summary>
    public float ignoreMindControlThreshold = -0.1f;
    public static int highestEnemyDamage;
    public static float highestSpellCost;
    /// <summary>
    /// Marks the lord's spell step of the turn as over. EnchantmentSpellcasting clears it before
    /// choosing. It is set again when nothing is cast, at the end of AISpellcasting, or up front in
    /// ManageFaction when the lord does not cast. ManageFaction polls it before the unit phases.
    /// </summary>
    public bool spellCast;
    /// <summary>
    /// Global switch: when false, ManageFaction skips the lord's spell step and the waits on
    /// spellCast and effectCounter.
    /// </summary>
    public static bool spellCastingOn = true;
    /// <summary>
    /// Reset to zero at the start of each enchantment choice. ManageFaction waits in 0.1 second
    /// steps until it reads zero before the unit phases start.
    /// </summary>
    public static int effectCounter;
    /// <summary>
    /// Units of the other side. ManageFaction fills it and RefreshOHKOTargets overwrites it on each
    /// call. FindThreats and OHKOPhase read whatever it holds at that moment.
    /// </summary>
    public List<BattleUnit> enemies = new List<BattleUnit>();
    /// <summary>
    /// Own units. ManageFaction fills it, and SafePhase and DefaultPhase reload it from
    /// BattleUnitsMenager, so each of those phases works on the units present when it starts. Both
    /// enchantment choosers and RefreshOHKOTargets declare locals named friendlies that hide this
    /// field.
    /// </summary>
    public List<BattleUnit> friendlies = new List<BattleUnit>();
    /// <summary>
    /// Faction the AI plays this turn. It is set first in ManageFaction and compared with the
    /// attacker and defender factions to pick sides, escape rows and siege rules.
    /// </summary>
    public WorldFaction currentAIFaction;
    /// <summary>
    /// True from the start of ManageFaction until its last phase returns.
    /// </summary>
    public static bool AIIsWorking;
    int tc;

    /// <summary>
    /// Moves u one tile directly away from the nearest other visible unit of either side, found
    /// with the CONFUSED search, using a single Move. The tile's world x and z are used as grid
    /// indices into BattleGlobal.tiles. Example: at (5,5) with the target at (7,8), the first
    /// branch gives z 4 and x 4, so the unit moves to (4,4). When no target is found the unit stays
    /// where it is.
    /// </summary>
    public IEnumerator Flee(BattleUnit u)
    {
        var x = 0f;
        var z = 0f;
        BattleUnit target;
        if (FindTarget(u, TargetType.CONFUSED, out target))
        {
            var me = u.position.tiles[0].transform.position;
            var t = target.position.tiles[0].transform.position;
            // The flee step moves one tile away from the target on each axis, clamped to the 0..15
            // grid; an axis with no step stays where it is.
            x = me.x;
            // The target lies at higher z and the unit is not on row 0, so it steps back one row.
            if (me.z > 0 && t.z > me.z)
            {
                z = me.z - 1;
                if (me.x < 15 && t.x < me.x)
                    x = me.x + 1;
                if (me.x > 0 && t.x > me.x)
                    x = me.x - 1;
            }
            else if ((me.z == 0 && t.z > me.z) || t.z == me.z)
            {
                z = me.z;
                if (me.x < 15 && t.x < me.x)
                    x = me.x + 1;
                if (me.x > 0 && t.x > me.x)
                    x = me.x - 1;
            }
            else if (me.z < 15 && t.z < me.z)
            {
                z = me.z + 1;
                if (me.x < 15 && t.x < me.x)
                    x = me.x + 1;
                if (me.x > 0 && t.x > me.x)
                    x = me.x - 1;
            }
            else if (me.z == 15 && t.z < me.z)
            {
                z = me.z;
                if (me.x < 15 && t.x < me.x)
                    x = me.x + 1;
                if (me.x > 0 && t.x > me.x)
                    x = me.x - 1;
            }
            yield return StartCoroutine(u.Move(BattleGlobal.tiles[(int) x, (int) z]));
        }
    }

    /// <summary>
    /// Sends the faction's units off the map when it is clearly losing. Only non-guardian sorcerer
    /// factions in non-custom battles do this. The two armies must also differ by more than 2 in
    /// strength, and this side's strength ratio must be at or below its action threshold. Units
    /// already on the side's escape row escape; others walk toward the nearest walkable tile of
    /// that row, which lets a later EscapePhase call escape them once they stand on it.
    /// </summary>
    public IEnumerator EscapePhase()
    {
        if (BattleGlobal.isCustomBattle)
            yield break;
        if (BattleTurnControl.currentFaction == WorldGlobal.guardiansFaction || !BattleTurnControl.currentFaction.IsSorcerer)
            yield break;
        float ratio;
        if (currentAIFaction == BattleTurnControl.attackerFaction)
        {
            // Example: attacker strength 10 against defender 20 gives a ratio of 0.5 and a gap of
            // 10. With attackerActionThreshold at 0.6 the attacker goes on to escape, while
            // strengths 10 and 12 stop at the gap check.
            ratio = BattleUnitsMenager.attacker.GetArmyStrength() / BattleUnitsMenager.defender.GetArmyStrength();
            // An attacker with any unit able to cross or destroy the wall does not run the escape.
            if (BattleUnitsMenager.AttackersThatCanCrossWall.Count != 0 ||
                BattleUnitsMenager.AttackersThatCanDestroyWall.Count != 0)
                yield break;
            if (Mathf.Abs(BattleUnitsMenager.defender.GetArmyStrength() - BattleUnitsMenager.attacker.GetArmyStrength()) <= 2)
                yield break;
            if (ratio > BattleGlobal.attackerActionThreshold)
                yield break;
        }
        else
        {
            // A defender in a city-defence battle does not run the escape.
            if (BattleGlobal.isDefendCityBattle)
                yield break;
            ratio = BattleUnitsMenager.defender.GetArmyStrength() / BattleUnitsMenager.attacker.GetArmyStrength();
            if (Mathf.Abs(BattleUnitsMenager.defender.GetArmyStrength() - BattleUnitsMenager.attacker.GetArmyStrength()) <= 2)
                yield break;
            if (ratio > BattleGlobal.defenderActionThreshold)
                yield break;
        }
        // Attackers leave by row 0 and defenders by the last row; every tile across that row is a
        // possible exit.
        var escapeY = currentAIFaction == BattleTurnControl.attackerFaction ? 0 : BattleGlobal.mapHeight - 1;
        var escapeTiles = new List<BattleTile>();
        for (var i = 0; i < BattleGlobal.mapWidth; i++)
            escapeTiles.Add(BattleGlobal.tiles[i, escapeY]);
        for (var i = friendlies.Count - 1; i >= 0; i--)
        {
            if (friendlies[i].worldUnit.escaped)
                continue;
            // && binds tighter than ||, so attackers need numberOfAttackersThatCanEscape above
            // zero while defenders have no such limit.
            if (currentAIFaction == BattleTurnControl.attackerFaction &&
                BattleGlobal.numberOfAttackersThatCanEscape > 0 ||
                currentAIFaction == BattleTurnControl.defenderFaction)
            {
                // Units in contact with an enemy are left out of the escape.
                if (friendlies[i].EnemyInContact)
                    continue;
                if (BattleGlobal.me.CanMoveAndEscape(friendlies[i]))
                {
                    // Any of the unit's tiles already on the escape row lets it escape at once,
                    // without moving.
                    if (friendlies[i].position.tiles.ToList().Where(a => a.y == escapeY).Count() > 0)
                        yield return StartCoroutine(BattleGlobal.unitsMenager.UnitEscape(friendlies[i]));
                    else
                    {
                        // Exit tiles are filtered by graphNode.walkable after UpdateGraphForMe and
                        // sorted by FloatDistance from the unit's first tile. The closest becomes
                        // the Move destination; if none is walkable, the unit does nothing this
                        // call.
                        friendlies[i].UpdateGraphForMe();
                        var temp = escapeTiles.Where(a => a.graphNode.walkable).OrderBy((BattleTile b) =>
                        {
                            return BattleTile.FloatDistance(friendlies[i].position.tiles[0], b);
                        }).ToList();
                        if (temp.Count > 0)
                            yield return StartCoroutine(friendlies[i].Move(temp[0]));
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Turn of a confused unit: it attacks the nearest other visible unit of either side, which may
    /// belong to its own faction. With no such unit it attacks nothing, and either way its turn
    /// ends.
    /// </summary>
    public IEnumerator ConfusedMovement(BattleUnit u)
    {
        if (u.Stats.attacks[0].attackType == AttackType.RangedNormal)
        {
            BattleUnit target;
            if (FindTarget(u, TargetType.CONFUSED, out target))
            {
                yield return StartCoroutine(u.Attack(target));
            }
            else
            {
                u.cantDoAnythingElse = true;
            }
        }
        else
        {
            BattleUnit target;
            if (FindTarget(u, TargetType.CONFUSED, out target))
            {
                yield return StartCoroutine(u.Attack(target));
            }
            else
            {
                u.cantDoAnythingElse = true;
            }
        }
        // Zeroing the points and setting cantDoAnythingElse ends the unit's activity this turn,
        // whatever the attack did.
        u.CurrentMovementPoints = 0;
        if (u.CurrentMovementPoints <= 0)
        {
            u.cantDoAnythingElse = true;
        }
        yield break;
    }

    /// <summary>
    /// Attacks the closest visible opposing unit that still has figures, by straight-line distance,
    /// then ends the unit's turn as ConfusedMovement does. DefaultPhase uses it for ranged units
    /// already in contact.
    /// </summary>
    public IEnumerator AttackNearest(BattleUnit u)
    {
        if (u.Stats.attacks[0].attackType == AttackType.RangedNormal)
        {
            BattleUnit target;
            if (FindTarget(u, TargetType.NEAREST, out target))
            {
                yield return StartCoroutine(u.Attack(target));
            }
            else
            {
                u.cantDoAnythingElse = true;
            }
        }
        else
        {
            BattleUnit target;
            if (FindTarget(u, TargetType.NEAREST, out target))
            {
                yield return StartCoroutine(u.Attack(target));
            }
            else
            {
                u.cantDoAnythingElse = true;
            }
        }
        u.CurrentMovementPoints = 0;
        if (u.CurrentMovementPoints <= 0)
        {
            u.cantDoAnythingElse = true;
        }
        yield break;
    }

    /// <summary>
    /// Entry point for one AI turn. Spells run first, then unit casting and abilities, then the
    /// movement and attack phases, so the phases work on the board as the spells left it. The waits
    /// on BattleGlobal.currentSpell, spellCast and effectCounter poll every 0.1 seconds and have no
    /// time limit.
    /// </summary>
    public IEnumerator ManageFaction(WorldFaction faction)
    {
        currentAIFaction = faction;
        enemies = BattleUnitsMenager.GetOppositeUnits(faction);
        friendlies = BattleUnitsMenager.GetFactionUnits(faction);
        AIIsWorking = true;
        // The lord casts only when the faction is a sorcerer, global casting is on and its
        // tactical spellbook has entries. Otherwise spellCast is set here, so the later wait on it
        // passes at once.
        if (faction.IsSorcerer && spellCastingOn &&
            (faction as WorldSorcererLord).tacticalSpellbook.Count > 0)
            yield return StartCoroutine(AISpellcasting());
        else
            spellCast = true;
        // Polls until BattleGlobal.currentSpell is null again before unit casting starts; the same
        // wait follows unit abilities.
        while (BattleGlobal.currentSpell != null)
            yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine(ManageUnitAbilities());
        while (BattleGlobal.currentSpell != null)
            yield return new WaitForSeconds(0.1f);
        var allUnitsChecked = false;
        var units = BattleUnitsMenager.GetFactionUnits(faction);
        // Only sorcerer factions wait here, first for the lord's spell step to finish and then for
        // effectCounter to return to zero.
        if (faction.IsSorcerer && spellCastingOn)
        {
            while (spellCast == false)
                yield return new WaitForSeconds(0.1f);
            while (effectCounter != 0)
                yield return new WaitForSeconds(0.1f);
        }
        // Phases are repeated and interleaved. Each pass rebuilds its own targets from the current
        // board, so a later pass can act on units and targets left over or opened up by the one
        // before. The yield null gives one frame between the two escape passes.
        yield return StartCoroutine(EscapePhase());
        yield return null;
        yield return StartCoroutine(EscapePhase());
        yield return StartCoroutine(OHKOPhase());
        yield return StartCoroutine(OHKOPhase());
        yield return StartCoroutine(SafePhase());
        yield return StartCoroutine(OHKOPhase());
        yield return StartCoroutine(SafePhase());
        yield return StartCoroutine(OHKOPhase());
        yield return StartCoroutine(DefaultPhase());
        yield return StartCoroutine(DefaultPhase());
        AIIsWorking = false;
        yield break;
    }

    /// <summary>
    /// Compares the summed Stats.hitPoints of faction f with those of the opposite faction. A tie
    /// such as 30 against 30 returns false.
    /// </summary>
    bool AmIStronger(WorldFaction f)
    {
        var me = BattleUnitsMenager.GetFactionUnits(f);
        var mySum = 0;
        foreach (var u in me)
            mySum += u.Stats.hitPoints;
        var enemy = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.GetOppositeFaction(f));
        var enemySum = 0;
        foreach (var e in enemy)
            enemySum += e.Stats.hitPoints;
        return mySum > enemySum;
    }

    /// <summary>
    /// Search modes for FindTarget: NEAREST by distance, WEAKEST by lowest hitPoints, BOTH the
    /// weakest among the ten nearest, and CONFUSED the nearest unit of either side.
    /// </summary>
    enum TargetType
    {
        NEAREST,
        WEAKEST,
        BOTH,
        CONFUSED
    }

    /// <summary>
    /// Chooses an attack target for me by the given mode and reports whether one was found.
    /// Opposing units with no figures left are dropped first, and an invisible unit qualifies only
    /// when me can see invisible. A unit with no movement points always searches NEAREST, which
    /// also turns a CONFUSED search into an enemies-only one.
    /// </summary>
    bool FindTarget(BattleUnit me, TargetType type, out BattleUnit target)
    {
        var searchPool = BattleUnitsMenager.GetOppositeUnits(me).Where(o => o.Stats.squadCount > 0).ToList();
        var targetFound = false;
        target = null;
        if (me.CurrentMovementPoints <= 0)
            type = TargetType.NEAREST;
        switch (type)
        {
            case TargetType.NEAREST:
                // OrderBy on Vector3.Distance between transforms puts the closest first; ties keep
                // the order GetOppositeUnits returned.
                var temp = searchPool.Where(a => a.isInvisible && me.Stats.CanSeeInvisible || !a.isInvisible)
                    .OrderBy(o => Vector3.Distance(o.transform.position, me.transform.position)).ToList();
                if (temp.Count > 0)
                {
                    targetFound = true;
                    target = temp[0];
                }
                return targetFound;
            case TargetType.WEAKEST:
                var temp1 = searchPool.Where(a => a.isInvisible && me.Stats.CanSeeInvisible || !a.isInvisible)
                    .OrderBy(o => o.Stats.hitPoints).ToList();
                if (temp1.Count > 0)
                {
                    targetFound = true;
                    target = temp1[0];
                }
                return targetFound;
            case TargetType.BOTH:
                // The cut to ten is taken over the whole searchPool before the visibility filter,
                // then the lowest hitPoints among the visible units wins. With 14 candidates
                // GetRange keeps indexes 0 to 9; with 6 it keeps all 6.
                var temp2 = searchPool
                    .OrderBy(o => Vector3.Distance(o.transform.position, me.transform.position)).ToList()
                    .GetRange(0, searchPool.Count < 10 ? searchPool.Count : 10);
                var temp3 = temp2.Where(a => a.isInvisible && me.Stats.CanSeeInvisible || !a.isInvisible)
                    .OrderBy(o => o.Stats.hitPoints).ToList();
                if (temp3.Count > 0)
                {
                    target = temp3[0];
                    targetFound = true;
                }
                break;
            case TargetType.CONFUSED:
                // Both sides' living units minus me, so a confused unit can pick a unit of its own
                // side.
                var temp4 = new List<BattleUnit>(BattleUnitsMenager.DefenderAliveUnits);
                temp4.AddRange(new List<BattleUnit>(BattleUnitsMenager.AttackerAliveUnits));
                temp4.Remove(me);
                var temp5 =
                    temp4.Where(a => a.isInvisible && me.Stats.CanSeeInvisible || !a.isInvisible)
                        .OrderBy(o => Vector3.Distance(o.transform.position, me.transform.position)).ToList();
                // FirstOrDefault gives null on an empty list, and the return turns that into
                // false.
                target = temp5.FirstOrDefault();
                return target != null;
        }
        return targetFound;
    }

    /// <summary>
    /// Lets the lord cast one spell per turn, choosing damage or enchantment by a roll against the
    /// lord's ENCHANTMENTS_INSTANTS slider, which is 0 in custom battles. Random.Range(-100, 100)
    /// yields -100 to 99, and a higher slider makes damage likelier. At 40, damage wins for rolls
    /// up to 40, which is 141 of 200 values; at -40, only rolls below -40 give damage, which is 60
    /// of 200. A banished lord casts nothing.
    /// </summary>
    public IEnumerator AISpellcasting()
    {
        if ((BattleTurnControl.currentFaction as WorldSorcererLord).banished == true)
        {
            spellCast = true;
            yield break;
        }
        var temp = UnityEngine.Random.Range(-100, 100);
        var lordIE =
            BattleGlobal.isCustomBattle
                ? 0
                : (BattleTurnControl.currentFaction as WorldSorcererLord).AIStats
                    .BaseSliders[AIBaseSliderType.ENCHANTMENTS_INSTANTS].value;
        if (lordIE < 0)
        {
            if (temp >= lordIE)
                yield return StartCoroutine(EnchantmentSpellcasting());
            else
                yield return StartCoroutine(DamageSpellcasting());
        }
        else
        {
            if (temp <= lordIE)
                yield return StartCoroutine(DamageSpellcasting());
            else
                yield return StartCoroutine(EnchantmentSpellcasting());
        }
        // Set after either branch, so ManageFaction's wait ends once the chosen coroutine
        // finishes.
        spellCast = true;
    }

    /// <summary>
    /// Picks one damage spell for the lord and casts it at a visible enemy. The spell must come
    /// from the spellbook and fit within battlemapMana. Each enemy gets its best spell by the
    /// tolerance rule below, and across enemies the cheapest choice with a positive score wins.
    /// </summary>
    public IEnumerator DamageSpellcasting()
    {
        for (var i = 0; i < 12; i++)
        {
            (BattleTurnControl.currentFaction as WorldSorcererLord).tiers[i] = 9;
        }
        var potentialTargets = new List<BattleUnit>();
        TacticalSpell localSpell = null;
        BattleTile localTarget = null;
        var opposingUnits = BattleUnitsMenager.GetOppositeUnits(BattleTurnControl.currentFaction);
        var myUnits = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction);
        var possibleSpells = (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalSpellbook.Values
            .Where(a => a.descriptors.Contains(descriptorType.Damage) && !a.descriptors.Contains(descriptorType.AIIgnore) &&
                        a.ModifiedCastingCost <= (BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana)
            .ToList();
        // While BattleGlobal.me.combatFlags[2] is positive, LIFE circle spells are left out; every
        // spell chooser here applies the same filter.
        if (BattleGlobal.me.combatFlags[2] > 0)
            possibleSpells = possibleSpells.Where(a => !a.spellCircles.Contains(SpellCircle.LIFE)).ToList();
        var singleTargetDamages = new Dictionary<BattleUnit, List<TempDamageSpellContainer>>();
        var aoeTargetDamages = new Dictionary<BattleUnit, List<TempDamageSpellContainer>>();
        // An invisible enemy is a candidate when any of the faction's own units can see invisible,
        // not only the caster.
        foreach (var unit in opposingUnits.Where(a =>
            !a.isInvisible || myUnits.Where(b => b.Stats.CanSeeInvisible).Count() > 0))
        {
            foreach (var spell in possibleSpells)
            {
                // Single-target spells are scored on the unit itself after a legality check. Area
                // spells are scored over GetSpellTargets around the unit's first tile, with own
                // units in the area subtracting. Both kinds go into singleTargetDamages, area
                // entries carrying an extra true argument.
                if (spell.tacticalSpellAOE == SpellAreaOfEffect.SINGLE)
                {
                    if (!spell.GetTargetLegality(unit))
                        continue;
                    if (!singleTargetDamages.ContainsKey(unit))
                        singleTargetDamages[unit] = new List<TempDamageSpellContainer>();
                    singleTargetDamages[unit].Add(new TempDamageSpellContainer(spell,
                        SingleTargetEffectiveness(spell, unit.Stats), unit.threatLevel));
                }
                else
                {
                    var total = 0f;
                    total = AoeDamageEffectiveness(spell,
                        SpellManager.GetSpellTargets(unit.position.tiles[0], spell.tacticalSpellAOE, true, spell),
                        myUnits);
                    if (!singleTargetDamages.ContainsKey(unit))
                        singleTargetDamages[unit] = new List<TempDamageSpellContainer>();
                    singleTargetDamages[unit].Add(new TempDamageSpellContainer(spell, total, unit.threatLevel, true));
                }
            }
        }
        var spells = new Dictionary<BattleUnit, TempDamageSpellContainer>();
        foreach (var u in opposingUnits.Where(a =>
            !a.isInvisible || myUnits.Where(b => b.Stats.CanSeeInvisible).Count() > 0))
        {
            if (singleTargetDamages.ContainsKey(u))
            {
                // The first pass finds the top effectiveness. otherCandidates then keeps entries
                // with at least half that effectiveness and at least two thirds of its totalCost,
                // and the most effective of them is taken; an empty filter falls back to the top
                // entry. Example: with the top entry at 0.8 and cost 12, an entry at 0.5 and cost
                // 10 passes, since 0.8 ≤ 1.0 and 12 ≤ 15.
                var highestEfficiency =
                    singleTargetDamages[u].OrderByDescending(a => a.effectiveness).FirstOrDefault();
                var otherCandidates = singleTargetDamages[u]
                    .Where(a => highestEfficiency.effectiveness <= a.effectiveness*2 && highestEfficiency.totalCost <= a.totalCost*1.5f).ToList();
                var finalSpell = (TempDamageSpellContainer) null;
                if (otherCandidates.Count > 0)
                {
                    finalSpell = otherCandidates.OrderByDescending(a => a.effectiveness).FirstOrDefault();
                }
                else
                    finalSpell = highestEfficiency;
                spells[u] = finalSpell;
            }
        }
        // The lord picks the cheapest of each target's chosen spells that scores above zero, whereas
        // unit casters pick the most effective.
        var tempContainer = spells.Values.Where(a => a.effectiveness > 0).OrderBy(a => a.totalCost).FirstOrDefault();
        if (tempContainer != null && tempContainer.spell != null)
        {
            localSpell = tempContainer.spell;
            // The target tile is the first tile of the unit whose container was chosen, found by
            // reference equality on the container.
            localTarget = spells
                .Where(a => a.Value == tempContainer).FirstOrDefault().Key.position.tiles[0];
        }
        if (localSpell != null)
        {
            BattleGlobal.currentSpell = localSpell;
            BattleGlobal.spellReadyToCast = true;
            yield return StartCoroutine(localSpell.Cast(localTarget, null, false));
        }
        else
        {
            // No spell was chosen, so spellCast is set and ManageFaction does not wait for a cast.
            spellCast = true;
            yield break;
        }
    }

    /// <summary>
    /// Scores every affordable, non-ignored spell in the lord's spellbook on each living unit:
    /// friendly spells on own units and enemy spells on visible enemies. It then casts the spell
    /// whose role score is highest. Each unit's role ranks are raised by the best spell value for
    /// that role before MostEfficientSpell chooses.
    /// </summary>
    public IEnumerator EnchantmentSpellcasting()
    {
        BattleGlobal.unitsMenager.CalculateThreatLevels();
        var bonusForWeakTargets = CalculateWeakTargetMagnitude();
        BattleGlobal.unitsMenager.RefreshUnitsRanks();
        TacticalSpell localSpell = null;
        BattleTile localTarget = null;
        // effectCounter restarts at zero and spellCast is cleared; AISpellcasting sets spellCast
        // again after this coroutine returns.
        effectCounter = 0;
        spellCast = false;
        var allUnits = new List<BattleUnit>(BattleUnitsMenager.AttackerAliveUnits);
        allUnits.AddRange(BattleUnitsMenager.DefenderAliveUnits);
        var friendlies = BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction
            ? BattleUnitsMenager.AttackerAliveUnits
            : BattleUnitsMenager.DefenderAliveUnits;
        var enemies = BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction
            ? BattleUnitsMenager.DefenderAliveUnits
            : BattleUnitsMenager.AttackerAliveUnits;
        // Invisible enemies stay when any own unit can see invisible, the same rule the damage
        // chooser uses.
        enemies = enemies.Where(a => !a.isInvisible || friendlies.Where(b => b.Stats.CanSeeInvisible).Count() > 0).ToList();
        foreach (var u in allUnits)
            u.calculatedRanks.Clear();
        var possibleSpells =
            (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalSpellbook.Values
                .ToList().Where(a => a.ModifiedCastingCost <= (BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana && !a.descriptors.Contains(descriptorType.AIIgnore) )
                .ToList();
        if (BattleGlobal.me.combatFlags[2] > 0)
            possibleSpells = possibleSpells.Where(a => !a.spellCircles.Contains(SpellCircle.LIFE)).ToList();
        // EnchantmentCalculations keeps a new spell only when it scores strictly higher, so among
        // equal scores the spell met first wins; the shuffle makes that choice random.
        possibleSpells.Shuffle();
        foreach (var spell in possibleSpells)
        {
            // A Unit-target spell is taken by this branch and scored only on own units, so the
            // else-if below receives Enemy spells.
            if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.Friendly)
            {
                EnchantmentCalculations(friendlies, spell);
            }
            else if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.Enemy)
            {
                // Mind-control spells also go through the character threshold and MindAffectable
                // checks.
                if (spell.descriptors.Contains(descriptorType.MindControl))
                    EnchantmentCalculations(enemies, spell, true);
                else
                    EnchantmentCalculations(enemies, spell);
            }
        }
        var singleSpells = new Dictionary<BattleUnit, TempSpellContainer>();
        // Each rank gains the best spell value for its role, so a role a spell can improve weighs
        // more in MostEfficientSpell's comparison.
        foreach (var u in allUnits)
        {
            u.meleeRank += u.maxSpellMelee;
            u.rangedRank += u.maxSpellRanged;
            u.tankRank += u.maxSpellTank;
            u.supportRank += u.maxSpellSupport;
            var pts = 0f;
            // Every unit gets an entry. points is set only when a spell was found; otherwise the
            // 0-point container from MostEfficientSpell stays.
            singleSpells[u] = MostEfficientSpell(u, out pts);
            if (singleSpells.ContainsKey(u) && singleSpells[u].spell != null)
                singleSpells[u].points = pts;
        }
        if (singleSpells.Count > 0)
        {
            // If the top entry carries no spell, localSpell stays null and nothing is cast.
            var spell = singleSpells.Values.OrderByDescending(a => a.points).FirstOrDefault();
            localSpell = spell.spell;
            localTarget = singleSpells.Where(a => a.Value == spell).FirstOrDefault().Key.position.tiles[0];
        }
        if (localSpell != null)
        {
            BattleGlobal.currentSpell = localSpell;
            BattleGlobal.spellReadyToCast = true;
            yield return StartCoroutine(localSpell.Cast(localTarget, null));
        }
        else
            spellCast = true;
    }

    /// <summary>
    /// Runs unit spellcasting and then UnitAbilities, yielding one frame before each step.
    /// </summary>
    public IEnumerator ManageUnitAbilities()
    {
        yield return null;
        yield return StartCoroutine(UnitSpellcasting());
        yield return null;
        yield return StartCoroutine(UnitAbilities());
    }

    /// <summary>
    /// Units qualify when they belong to the current faction, have loaded spells and movement
    /// points left, and have localFlags[14] not above zero. Each gets up to two casts, enchantment
    /// then damage or damage then enchantment, on a 50/50 roll (0 to 49 of 0 to 99). The second
    /// cast is tried only while the caster still has movement points. abilityCaster is set to the
    /// caster before each pair.
    /// </summary>
    public IEnumerator UnitSpellcasting()
    {
        var unitsWithSpells =
            BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction).Where(
                    a => a.Stats.localFlags[14] <= 0 && a.Stats.loadedTacticalSpells.Count > 0 && a.CurrentMovementPoints > 0)
                .ToList();
        // Threat levels and ranks are refreshed once here and again inside each chooser.
        BattleGlobal.unitsMenager.CalculateThreatLevels();
        var bonusForWeakTargets = CalculateWeakTargetMagnitude();
        BattleGlobal.unitsMenager.RefreshUnitsRanks();
        foreach (var spellcaster in unitsWithSpells)
        {
            BattleGlobal.abilityCaster = spellcaster;
            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                yield return null;
                yield return StartCoroutine(EnchantmentSpellcasting(spellcaster));
                if (spellcaster.CurrentMovementPoints > 0)
                {
                    yield return null;
                    yield return StartCoroutine(DamageSpellcasting(spellcaster));
                }
            }
            else
            {
                yield return null;
                yield return StartCoroutine(DamageSpellcasting(spellcaster));
                if (spellcaster.CurrentMovementPoints > 0)
                {
                    yield return null;
                    yield return StartCoroutine(EnchantmentSpellcasting(spellcaster));
                }
            }
        }
    }

    /// <summary>
    /// Unit version of the enchantment chooser, with the same scoring over all living units.
    /// Candidate spells come from the caster's loaded spells, must fit its remainingMana and must
    /// not be damage spells. abilityCaster is set to the unit before Cast.
    /// </summary>
    public IEnumerator EnchantmentSpellcasting(BattleUnit unit)
    {
        BattleGlobal.unitsMenager.CalculateThreatLevels();
        var bonusForWeakTargets = CalculateWeakTargetMagnitude();
        BattleGlobal.unitsMenager.RefreshUnitsRanks();
        TacticalSpell localSpell = null;
        BattleTile localTarget = null;
        effectCounter = 0;
        spellCast = false;
        var allUnits = new List<BattleUnit>(BattleUnitsMenager.AttackerAliveUnits);
        allUnits.AddRange(BattleUnitsMenager.DefenderAliveUnits);
        var friendlies = BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction
            ? BattleUnitsMenager.AttackerAliveUnits
            : BattleUnitsMenager.DefenderAliveUnits;
        var enemies = BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction
            ? BattleUnitsMenager.DefenderAliveUnits
            : BattleUnitsMenager.AttackerAliveUnits;
        enemies = enemies.Where(a => !a.isInvisible || friendlies.Where(b => b.Stats.CanSeeInvisible).Count() > 0).ToList();
        foreach (var u in allUnits)
            u.calculatedRanks.Clear();
        var possibleSpells =
            unit.Stats.loadedTacticalSpells.ToList().Where(a => a.ModifiedCastingCost <= unit.Stats.remainingMana && !a.descriptors.Contains(descriptorType.Damage) && !a.descriptors.Contains(descriptorType.AIIgnore))
                .ToList();
        if (BattleGlobal.me.combatFlags[2] > 0)
            possibleSpells = possibleSpells.Where(a => !a.spellCircles.Contains(SpellCircle.LIFE)).ToList();
        possibleSpells.Shuffle();
        foreach (var spell in possibleSpells)
        {
            // Spells with a negative character are never chosen by a unit caster.
            if (spell.character < 0f)
                continue;
            if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.Friendly)
            {
                EnchantmentCalculations(friendlies, spell);
            }
            else if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.Enemy)
            {
                if (spell.descriptors.Contains(descriptorType.MindControl))
                    EnchantmentCalculations(enemies, spell, true);
                else
                    EnchantmentCalculations(enemies, spell);
            }
        }
        var singleSpells = new Dictionary<BattleUnit, TempSpellContainer>();
        foreach (var u in allUnits)
        {
            u.meleeRank += u.maxSpellMelee;
            u.rangedRank += u.maxSpellRanged;
            u.tankRank += u.maxSpellTank;
            u.supportRank += u.maxSpellSupport;
            var pts = 0f;
            singleSpells[u] = MostEfficientSpell(u, out pts);
            if (singleSpells.ContainsKey(u) && singleSpells[u].spell != null)
                singleSpells[u].points = pts;
        }
        if (singleSpells.Count > 0)
        {
            var spell = singleSpells.Values.OrderByDescending(a => a.points).FirstOrDefault();
            localSpell = spell.spell;
            localTarget = singleSpells.Where(a => a.Value == spell).FirstOrDefault().Key.position.tiles[0];
        }
        if (localSpell != null)
        {
            BattleGlobal.currentSpell = localSpell;
            BattleGlobal.spellReadyToCast = true;
            BattleGlobal.abilityCaster = unit;
            yield return StartCoroutine(localSpell.Cast(localTarget, null));
        }
        else
            spellCast = true;
    }

    /// <summary>
    /// Unit version of the damage chooser. Unlike the lord's, it also scores own units, where
    /// SingleTargetEffectiveness is positive only for spells that would heal them. It keeps only
    /// positive scores and casts the single most effective choice across all targets instead of the
    /// cheapest.
    /// </summary>
    public IEnumerator DamageSpellcasting(BattleUnit caster)
    {
        BattleGlobal.unitsMenager.CalculateThreatLevels();
        BattleGlobal.unitsMenager.RefreshUnitsRanks();
        var potentialTargets = new List<BattleUnit>();
        TacticalSpell localSpell = null;
        BattleTile localTarget = null;
        var opposingUnits = BattleUnitsMenager.GetOppositeUnits(BattleTurnControl.currentFaction);
        var myUnits = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction);
        // Visibility is filtered once up front here rather than in each loop.
        opposingUnits = opposingUnits.Where(a => !a.isInvisible || myUnits.Where(b => b.Stats.CanSeeInvisible).Count() > 0).ToList();
        var possibleSpells = caster.Stats.loadedTacticalSpells
            .Where(a => a.descriptors.Contains(descriptorType.Damage) && !a.descriptors.Contains(descriptorType.AIIgnore) &&
                        a.ModifiedCastingCost <= caster.Stats.remainingMana)
            .ToList();
        if (BattleGlobal.me.combatFlags[2] > 0)
            possibleSpells = possibleSpells.Where(a => !a.spellCircles.Contains(SpellCircle.LIFE)).ToList();
        var singleTargetDamages = new Dictionary<BattleUnit, List<TempDamageSpellContainer>>();
        var aoeTargetDamages = new Dictionary<BattleUnit, List<TempDamageSpellContainer>>();
        foreach (var unit in opposingUnits)
        {
            foreach (var spell in possibleSpells)
            {
                if (spell.tacticalSpellAOE == SpellAreaOfEffect.SINGLE)
                {
                    if (!spell.GetTargetLegality(unit))
                        continue;
                    if (!singleTargetDamages.ContainsKey(unit))
                        singleTargetDamages[unit] = new List<TempDamageSpellContainer>();
                    singleTargetDamages[unit].Add(new TempDamageSpellContainer(spell,
                        SingleTargetEffectiveness(spell, unit.Stats), unit.threatLevel));
                }
                else
                {
                    var total = 0f;
                    total = AoeDamageEffectiveness(spell,
                        SpellManager.GetSpellTargets(unit.position.tiles[0], spell.tacticalSpellAOE, true, spell),
                        myUnits);
                    if (!singleTargetDamages.ContainsKey(unit))
                        singleTargetDamages[unit] = new List<TempDamageSpellContainer>();
                    singleTargetDamages[unit].Add(new TempDamageSpellContainer(spell, total, unit.threatLevel, true));
                }
            }
        }
        // A damage spell can be chosen for an own unit when GetSpellDamageAgainstTarget comes out
        // negative, such as NegativeEnergy on an Undead unit. Area spells centred on own units are
        // scored the same way as on enemies.
        foreach (var unit in myUnits)
        {
            foreach (var spell in possibleSpells)
            {
                if (spell.tacticalSpellAOE == SpellAreaOfEffect.SINGLE)
                {
                    if (!spell.GetTargetLegality(unit))
                        continue;
                    if (!singleTargetDamages.ContainsKey(unit))
                        singleTargetDamages[unit] = new List<TempDamageSpellContainer>();
                    singleTargetDamages[unit].Add(new TempDamageSpellContainer(spell,
                        SingleTargetEffectiveness(spell, unit.Stats, true), unit.threatLevel));
                }
                else
                {
                    var total = 0f;
                    total = AoeDamageEffectiveness(spell,
                        SpellManager.GetSpellTargets(unit.position.tiles[0], spell.tacticalSpellAOE, true, spell),
                        myUnits);
                    if (!singleTargetDamages.ContainsKey(unit))
                        singleTargetDamages[unit] = new List<TempDamageSpellContainer>();
                    singleTargetDamages[unit].Add(new TempDamageSpellContainer(spell, total, unit.threatLevel, true));
                }
            }
        }
        var spells = new Dictionary<BattleUnit, TempDamageSpellContainer>();
        foreach (var u in opposingUnits)
        {
            if (singleTargetDamages.ContainsKey(u))
            {
                // Entries at or below zero are dropped, and a target with none left gets no spell.
                var highestEfficiency =
                    singleTargetDamages[u].Where(a => a.effectiveness > 0).OrderByDescending(a => a.effectiveness).FirstOrDefault();
                if (highestEfficiency == null)
                {
                    continue;
                }
                var otherCandidates = singleTargetDamages[u]
                    .Where(a => highestEfficiency.effectiveness <= a.effectiveness*2 && a.effectiveness > 0 && highestEfficiency.totalCost <= a.totalCost*1.5f).ToList();
                var finalSpell = (TempDamageSpellContainer) null;
                if (otherCandidates.Count > 0)
                {
                    finalSpell = otherCandidates.OrderByDescending(a => a.effectiveness).FirstOrDefault();
                }
                else
                    finalSpell = highestEfficiency;
                spells[u] = finalSpell;
            }
        }
        foreach (var u in myUnits)
        {
            if (singleTargetDamages.ContainsKey(u))
            {
                var highestEfficiency =
                    singleTargetDamages[u].Where(a => a.effectiveness > 0).OrderByDescending(a => a.effectiveness).FirstOrDefault();
                if (highestEfficiency == null)
                {
                    continue;
                }
                var otherCandidates = singleTargetDamages[u]
                    .Where(a => highestEfficiency.effectiveness <= a.effectiveness*2 && a.effectiveness > 0 && highestEfficiency.totalCost <= a.totalCost*1.5f).ToList();
                var finalSpell = (TempDamageSpellContainer) null;
                if (otherCandidates.Count > 0)
                {
                    finalSpell = otherCandidates.OrderByDescending(a => a.effectiveness).FirstOrDefault();
                }
                else
                    finalSpell = highestEfficiency;
                spells[u] = finalSpell;
            }
        }
        // The highest effectiveness wins across enemies and own units together.
        var tempContainer = spells.Values.OrderByDescending(a => a.effectiveness).FirstOrDefault();
        if (tempContainer != null && tempContainer.spell != null)
        {
            localSpell = tempContainer.spell;
            localTarget = spells
                .Where(a => a.Value == tempContainer).FirstOrDefault().Key.position.tiles[0];
        }
        if (localSpell != null)
        {
            BattleGlobal.currentSpell = localSpell;
            BattleGlobal.spellReadyToCast = true;
            BattleGlobal.abilityCaster = caster;
            yield return StartCoroutine(localSpell.Cast(localTarget, null));
        }
        else
        {
            spellCast = true;
            yield break;
        }
    }

    public IEnumerator UnitAbilities()
    {
        yield break;
    }

    /// <summary>
    /// For each unit, records per role (melee, ranged, tank, support) the best value any spell
    /// offers and which spell gives it. The value is the role effectiveness times
    /// CalculateChanceModifier. Units already carrying the spell as a tactical or strategic effect,
    /// matched by id, are skipped, as are illegal targets. Example: meleeEffectiveness 2 with a
    /// modifier of 0.5 gives 1.0, which replaces a stored maxSpellMelee of 0.8 and sets meleeSpell.
    /// </summary>
    public void EnchantmentCalculations(List<BattleUnit> units, TacticalSpell spell, bool mindControl = false)
    {
        foreach (var b in units)
        {
            if (b.currentTacticalSpells.Any(a => a.id == spell.id))
                continue;
            if (b.currentStrategicSpells.Any(a => a.id == spell.id))
                continue;
            if (mindControl)
            {
                if (b.enchantmentsCharacter <= ignoreMindControlThreshold)
                    continue;
                if (!b.Stats.MindAffectable)
                    continue;
            }
            if (!spell.GetTargetLegality(b))
                continue;
            // A strictly greater value is required, so a later spell with an equal value does not
            // replace the stored one.
            if (spell.meleeEffectiveness*CalculateChanceModifier(b.Stats, spell) > b.maxSpellMelee)
            {
                b.maxSpellMelee = spell.meleeEffectiveness*CalculateChanceModifier(b.Stats, spell);
                b.meleeSpell = spell;
            }
            if (spell.rangedEffectiveness*CalculateChanceModifier(b.Stats, spell) > b.maxSpellRanged)
            {
                b.maxSpellRanged = spell.rangedEffectiveness*CalculateChanceModifier(b.Stats, spell);
                b.rangedSpell = spell;
            }
            if (spell.tankEffectiveness*CalculateChanceModifier(b.Stats, spell) > b.maxSpellTank)
            {
                b.maxSpellTank = spell.tankEffectiveness*CalculateChanceModifier(b.Stats, spell);
                b.tankSpell = spell;
            }
            if (spell.supportEffectiveness*CalculateChanceModifier(b.Stats, spell) > b.maxSpellSupport)
            {
                b.maxSpellSupport = spell.supportEffectiveness*CalculateChanceModifier(b.Stats, spell);
                b.supportSpell = spell;
            }
        }
    }

    /// <summary>
    /// Maps the lord's WEAK_STRONG_TARGET slider, or a random roll in custom battles, to 0 to 4.
    /// -75 or less gives 4, -50 or less 3, -25 or less 2, and below 0 gives 1. Zero or more, and
    /// any non-sorcerer faction, give 0. Example: -60 gives 3.
    /// </summary>
    public float CalculateWeakTargetMagnitude()
    {
        if (BattleTurnControl.currentFaction.IsSorcerer)
        {
            var pref =
                BattleGlobal.isCustomBattle
                    ? UnityEngine.Random.Range(-100, 100)
                    : (BattleTurnControl.currentFaction as WorldSorcererLord).AIStats
                        .BaseSliders[AIBaseSliderType.WEAK_STRONG_TARGET].value;
            if (pref <= -75)
                return 4;
            else if (pref <= -50)
                return 3;
            else if (pref <= -25)
                return 2;
            else if (pref < 0)
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// For each role, counts how many of the other three ranks it equals or beats (0 to 3), adds
    /// the unit's value for that role and scales by the share of figures left. It returns the best
    /// role that has a spell, and magnitude receives the same points. Example: ranks melee 5,
    /// ranged 3, tank 5, support 1 give counts 3, 1, 3, 0, so at 6 of 10 figures melee scores (3 +
    /// meleeValue) × 0.6.
    /// </summary>
    public TempSpellContainer MostEfficientSpell(BattleUnit u, out float magnitude)
    {
        var melee = 0;
        if (u.meleeRank >= u.rangedRank)
            melee++;
        if (u.meleeRank >= u.tankRank)
            melee++;
        if (u.meleeRank >= u.supportRank)
            melee++;
        var ranged = 0;
        if (u.rangedRank >= u.meleeRank)
            ranged++;
        if (u.rangedRank >= u.supportRank)
            ranged++;
        if (u.rangedRank >= u.tankRank)
            ranged++;
        var tank = 0;
        if (u.tankRank >= u.meleeRank)
            tank++;
        if (u.tankRank >= u.rangedRank)
            tank++;
        if (u.tankRank >= u.supportRank)
            tank++;
        var support = 0;
        if (u.supportRank >= u.meleeRank)
            support++;
        if (u.supportRank >= u.rangedRank)
            support++;
        if (u.supportRank >= u.tankRank)
            support++;
        var temp = new List<TempSpellContainer>()
        {
            new TempSpellContainer((melee + u.meleeValue)*((float) u.Stats.squadCount/u.Stats.maxSquadCount),
                u.meleeSpell, CalculateChanceModifier(u.Stats, u.meleeSpell)),
            new TempSpellContainer((ranged + u.rangedValue)*((float) u.Stats.squadCount/u.Stats.maxSquadCount),
                u.rangedSpell, CalculateChanceModifier(u.Stats, u.rangedSpell)),
            new TempSpellContainer((tank + u.tankValue)*((float) u.Stats.squadCount/u.Stats.maxSquadCount), u.tankSpell,
                CalculateChanceModifier(u.Stats, u.tankSpell)),
            new TempSpellContainer((support + u.supportValue)*((float) u.Stats.squadCount/u.Stats.maxSquadCount),
                u.supportSpell, CalculateChanceModifier(u.Stats, u.supportSpell))
        };
        // OrderByDescending is stable, so on equal points the order melee, ranged, tank, support
        // decides. Roles without a spell are dropped after sorting.
        var temp1 = temp.OrderByDescending(a => a.points).ToList().Where(b => b.spell != null).ToList();
        if (temp1 != null && temp1.Count > 0)
            magnitude = temp1[0].points;
        else
            magnitude = 0;
        if (temp1 != null && temp1.Count > 0)
            return temp1.FirstOrDefault();
        else
            return new TempSpellContainer(0, null, 0);
    }

    /// <summary>
    /// Integer division of the target's hitPoints by the expected damage: 25 hit points against 10
    /// damage gives 2. Spells that do no damage, or that heal, give 10000.
    /// </summary>
    public int CalculateCastsToKill(D20Stats target, TacticalSpell sp)
    {
        var dmg = GetSpellDamageAgainstTarget(target, sp);
        if (dmg <= 0)
            return 10000;
        return target.hitPoints/dmg;
    }

    /// <summary>
    /// Expected damage of the spell against the target, summed over damage types; a negative total
    /// means the spell heals. A failed special restriction returns 0 before any dice are read.
    /// </summary>
    public static int GetSpellDamageAgainstTarget(D20Stats target, TacticalSpell spell)
    {
        if (!SpellManager.GetSpecialRestriction(spell.abilityRestriction, target))
            return 0;
        var dies = new List<DamageDie>();
        foreach (var eff in spell.effects)
        {
            // GetType() equality matches only objects whose exact type is DamageEffect or
            // DamageOverTimeEffect, not types derived from them.
            if (eff.GetType() == typeof (DamageEffect))
                dies.AddRange((eff as DamageEffect).damageDies);
            if (eff.GetType() == typeof (DamageOverTimeEffect))
                dies.AddRange((eff as DamageOverTimeEffect).damageDies);
        }
        int realDamage = 0;
        var temp = new Dictionary<DamageType,int>();
        foreach (var die in dies)
        {
            // A die type of 1 is a flat amount. Other dice count at their average, truncated per
            // entry: 3 dice of 6 give (int)(3 × 3.5) = 10.
            if (die.dieType == 1)
            {
                if (temp.ContainsKey(die.damageType))
                    temp[die.damageType] += die.count*die.dieType;
                else
                    temp[die.damageType] = die.count * die.dieType;
            }
            else
            {
                if (temp.ContainsKey(die.damageType))
                    temp[die.damageType] += (int)(die.count * ((1 + die.dieType) / 2.0f));
                else
                    temp[die.damageType] = (int)(die.count * ((1 + die.dieType) / 2.0f));
            }
        }
        var resistance = 0;
        int amount;
        var vulnerability = 0f;
        foreach (var kvp in temp)
        {
            if (target.HasDamageImmunity(kvp.Key))
                continue;
            var damageNumber = (float) kvp.Value;
            // NegativeEnergy doubles and flips sign on Undead, so 10 becomes -20, and is zero on
            // Construct. PositiveEnergy is zero on Construct and doubles and flips sign on
            // anything not Undead.
            if (kvp.Key == DamageType.NegativeEnergy)
            {
                if (target.HasAbility(SpecialAbility.Undead))
                    damageNumber = -2f * damageNumber;
                if (target.HasAbility(SpecialAbility.Construct))
                    damageNumber = 0;
            }
            if (kvp.Key == DamageType.PositiveEnergy)
            {
                if (target.HasAbility(SpecialAbility.Construct))
                    damageNumber = 0;
                if (!target.HasAbility(SpecialAbility.Undead))
                    damageNumber = -2f*damageNumber;
            }
            // Resistance subtracts a flat amount. A vulnerability recomputes the value from the
            // raw total kvp.Value times 1 + vulnerability, in place of the value adjusted above:
            // 10 with 0.5 gives 15.
            if (target.GetDamageResistance(kvp.Key, out resistance, out amount))
                damageNumber -= resistance;
            if (target.GetDamageVulnerability(kvp.Key, out vulnerability, out amount))
                damageNumber = (int)(kvp.Value * (1 + vulnerability));
            // Each type's value is truncated to int before it is added.
            realDamage += (int) damageNumber;
        }
        return realDamage;
    }

    /// <summary>
    /// Scales a spell's value by how likely it is to land; null gives 0, so a role with no spell
    /// scores nothing. When the spell allows spell resistance, a resistance of 90 or more sets the
    /// factor to 0, 50 or more to 0.5, and 25 or more to 0.75. The saving-throw block then compares
    /// the target's save plus 15, 10 or 5 with the spell DC.
    /// </summary>
    public float CalculateChanceModifier(D20Stats target, TacticalSpell spell)
    {
        if (spell == null)
            return 0;
        var modifier = 1f;
        if (spell.allowsSpellResistance)
        {
            if (target.spellResistance >= 90)
                modifier = 0;
            else if (target.spellResistance >= 50)
                modifier = 0.5f;
            else if (target.spellResistance >= 25)
                modifier = 0.75f;
        }
        if (spell.allowsSavingThrow)
        {
            switch (spell.savingThrowTypes)
            {
                case SavingThrowEnum.Fortitude:
                    if (15 + target.savingThrows.fortitude > spell.DC)
                        modifier = modifier;
                    else if (10 + target.savingThrows.fortitude > spell.DC)
                        modifier -= 0.5f;
                    else if (5 + target.savingThrows.fortitude > spell.DC)
                        modifier -= 0.25f;
                    break;
                case SavingThrowEnum.Reflex:
                    if (15 + target.savingThrows.reflex > spell.DC)
                        modifier = modifier;
                    else if (10 + target.savingThrows.reflex > spell.DC)
                        modifier -= 0.5f;
                    else if (5 + target.savingThrows.reflex > spell.DC)
                        modifier -= 0.75f;
                    break;
                case SavingThrowEnum.Will:
                    if (15 + target.savingThrows.will > spell.DC)
                        modifier = modifier;
                    else if (10 + target.savingThrows.will > spell.DC)
                        modifier -= 0.5f;
                    else if (5 + target.savingThrows.will > spell.DC)
                        modifier -= 0.75f;
                    break;
            }
        }
        return modifier;
    }

    /// <summary>
    /// Net score of an area spell: each unit on an affected tile adds 1 when the expected damage
    /// kills it, otherwise the fraction of its maximum figures lost, and own units subtract
    /// instead. Tiles with zero expected damage are skipped. Example: 40 hit points, 10 damage and
    /// 10 figures give 30/40 = 0.75, Lerp gives 7.75, rounded to 8, so 2 figures die and the tile
    /// scores 0.2.
    /// </summary>
    public float AoeDamageEffectiveness(TacticalSpell spell, List<BattleTile> targets, List<BattleUnit> myUnits)
    {
        var result = 0f;
        foreach (var tile in targets)
        {
            if (tile.unit == null)
                continue;
            var totalDamage = GetSpellDamageAgainstTarget(tile.unit.Stats, spell);
            if (totalDamage == 0)
                continue;
            var killedFigures = 0;
            var killed = false;
            if (tile.unit.Stats.hitPoints - totalDamage <= 0)
            {
                killedFigures = tile.unit.Stats.squadCount;
                killed = true;
            }
            else
            {
                var residualHP = tile.unit.Stats.hitPoints - totalDamage;
                // Figures left are interpolated from 1 to maxSquadCount by the share of hit points
                // remaining, and Mathf.Lerp clamps that share to 0..1.
                var residualFigures = Mathf.RoundToInt(Mathf.Lerp(1, tile.unit.Stats.maxSquadCount,
                    (float) residualHP/tile.unit.Stats.hitPoints));
                killedFigures = tile.unit.Stats.squadCount - residualFigures;
            }
            if (myUnits.Contains(tile.unit))
            {
                result -= killed ? 1 : killedFigures*(1.0f/tile.unit.Stats.maxSquadCount);
            }
            else
            {
                result += killed ? 1 : killedFigures*(1.0f/tile.unit.Stats.maxSquadCount);
            }
        }
        return result;
    }

    /// <summary>
    /// Score of one spell on one unit. On an own unit only healing, meaning a negative damage
    /// result, scores: -1 above 75% hit points, 1 from above 25% up to 75%, and 3 at 25% or less;
    /// any damage on an own unit is -1. On an enemy, healing is -1 and damage scores as in
    /// AoeDamageEffectiveness: 1 for a kill, or the lost fraction of maximum figures.
    /// </summary>
    public float SingleTargetEffectiveness(TacticalSpell spell, D20Stats target, bool onMyUnit = false)
    {
        var result = 0f;
        var totalDamage = GetSpellDamageAgainstTarget(target, spell);
        if (totalDamage < 0)
        {
            if (onMyUnit)
            {
                if (target.HitPointsPercentage > 0.75f)
                    return -1f;
                else if (target.HitPointsPercentage <= 0.75f && target.HitPointsPercentage > 0.25f)
                {
                    return 1;
                }
                else
                {
                    return 3;
                }
            }
            return -1;
        }
        if (onMyUnit)
        {
            return -1;
        }
        var killedFigures = 0;
        var killed = false;
        if (target.hitPoints - totalDamage <= 0)
        {
            killedFigures = target.squadCount;
            killed = true;
        }
        else
        {
            var residualHP = target.hitPoints - totalDamage;
            var residualFigures = Mathf.RoundToInt(Mathf.Lerp(1, target.maxSquadCount,
                (float)residualHP / target.hitPoints));
            killedFigures = target.squadCount - residualFigures;
        }
        result += killed ? 1 : killedFigures * (1.0f / target.maxSquadCount);
        return result;
    }

    public int GetKilledFigures(int currentHP, int maxHP, int currentFigures, int maxFigures)
    {
        var killedFigures = 0;
        var valuePerFigure = maxHP/maxFigures;
        return killedFigures;
    }

    public bool OHKOAvailable(BattleUnit attacker, BattleUnit defender)
    {
        return false;
    }

    /// <summary>
    /// Refreshes the kill lists and takes the first enemy in enemies that some own unit can kill.
    /// It attacks that enemy with the entry of lowest totalEffectiveness among those able, and
    /// repeats until RefreshOHKOTargets reports none or no enemy entry is left. When only walls
    /// have entries, Find returns null and the loop ends.
    /// </summary>
    public IEnumerator OHKOPhase()
    {
        while (true)
        {
            if (RefreshOHKOTargets())
            {
                var enemy = enemies.Find(a => a.unitsThatCanKillMe.Count > 0);
                if (enemy == null)
                    break;
                if (enemy.unitsThatCanKillMe.Count == 0)
                    break;
                yield return
                    StartCoroutine(enemy.unitsThatCanKillMe.OrderBy(a => a.totalEffectiveness).ToList()[0].attacker.Attack(enemy));
            }
            else
                break;
        }
    }

    /// <summary>
    /// Makes attacks that carry little risk, with threat lists rebuilt one-sided from own units
    /// outward. Ranged units not in contact shoot their most effective target when no non-ranged
    /// unit is among their threatenedBy entries, or that unit when there is exactly one. Melee
    /// units in contact strike the best adjacent target they can hit. Free melee units may, by a
    /// roll against the AGGRESIVE_PASSIVE slider, join a nearby fight or cover exposed ranged
    /// units.
    /// </summary>
    public IEnumerator SafePhase()
    {
        friendlies = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction);
        for (var i = 0; i < friendlies.Count; i++)
        {
            friendlies[i].threatens.Clear();
            yield return StartCoroutine(FindThreats(friendlies[i], false));
        }
        var tempList = new List<UnitEffectivenessAgainst>();
        //first ranged friendlies
        var currentBatchOfFriendlies =
            friendlies.Where(a => a.Stats.HasRanged && a.threatenedBy.Count() <= 1).ToList();
        for (var i = currentBatchOfFriendlies.Count - 1; i >= 0; i--)
        {
            if (currentBatchOfFriendlies[i].EnemyInContact)
                continue;
            tempList = currentBatchOfFriendlies[i].threatenedBy.Where(b => !b.attacker.Stats.HasRanged).ToList();
            if (tempList.Count == 0)
            {
                if (currentBatchOfFriendlies[i].threatens.Count > 0)
                {
                    yield return StartCoroutine(
                        currentBatchOfFriendlies[i].Attack(
                            currentBatchOfFriendlies[i].threatens.OrderByDescending(a => a.totalEffectiveness).ToList()[
                                0].attacker));
                }
            }
            else if (tempList.Count == 1)
                yield return StartCoroutine(currentBatchOfFriendlies[i].Attack(tempList[0].attacker));
        }
        var units = new List<BattleUnit>();
        currentBatchOfFriendlies = friendlies.Where(a => !a.Stats.HasRanged).ToList();
        for (var i = currentBatchOfFriendlies.Count - 1; i >= 0; i--)
        {
            if (currentBatchOfFriendlies[i].EnemyInContact)
            {
                units.Clear();
                // Neighbouring units are gathered once each through the Contains check. Flying
                // units are left out unless this unit can hit flying units in melee.
                foreach (var t in currentBatchOfFriendlies[i].position.Neighbours)
                {
                    if (t != null && t.unit != null && !units.Contains(t.unit))
                    {
                        if (t.unit.worldUnit.HasFlying && !currentBatchOfFriendlies[i].Stats.CanHitFlyingUnitsInMelee)
                            continue;
                        units.Add(t.unit);
                    }
                }
                if (currentBatchOfFriendlies.Count > 0)
                {
                    var tmpUEA =
                        currentBatchOfFriendlies[i].threatens.Where(a => units.Contains(a.attacker))
                            .OrderByDescending(b => b.totalEffectiveness).FirstOrDefault();
                    if (tmpUEA != null)
                        yield return StartCoroutine(currentBatchOfFriendlies[i].Attack(tmpUEA.attacker));
                }
            }
            else if (!currentBatchOfFriendlies[i].EnemyInContact)
            {
                currentBatchOfFriendlies[i].RefreshEnemiesInSight();
                currentBatchOfFriendlies[i].RefreshFriendliesInSight();
                // Collects the units standing next to any in-range friend that is in contact,
                // which are the fights this unit could join.
                var friendliesInMelee = new List<BattleUnit>();
                foreach (var u in currentBatchOfFriendlies[i].friendliesInRange)
                {
                    if (u.EnemyInContact)
                    {
                        foreach (var un in u.position.Neighbours)
                        {
                            if (un.unit != null && !friendliesInMelee.Contains(un.unit))
                                friendliesInMelee.Add(un.unit);
                        }
                    }
                }
                var threathsToRanged = new List<BattleUnit>();
                // Ranged units that nearby enemies have in range and that still have a free
                // neighbouring tile count as exposed.
                foreach (var u in currentBatchOfFriendlies[i].enemiesInRange)
                {
                    foreach (var un in u.enemiesInRange)
                    {
                        if (un.Stats.HasRanged && un.position.Neighbours.Any(a => a.unit == null))
                            threathsToRanged.Add(un);
                    }
                }
                // One roll serves both choices below. Outside custom battles, roll plus
                // AGGRESIVE_PASSIVE below zero means joining a fight, above zero means covering a
                // ranged unit, and exactly zero means neither; custom battles add a fresh roll
                // each time instead of the slider. Example: roll 30 with slider -50 gives -20, so
                // the unit joins a fight.
                var decisionRandom = UnityEngine.Random.Range(-100, 100);
                var enemiesToConsider = new List<UnitEffectivenessAgainst>();
                if (friendliesInMelee.Count > 0 && currentAIFaction.AIStats != null)
                {
                    if (decisionRandom +
                        (BattleGlobal.isCustomBattle ? UnityEngine.Random.Range(-100, 100) : currentAIFaction.AIStats.BaseSliders[AIBaseSliderType.AGGRESIVE_PASSIVE].value) < 0f)
                    {
                        if (friendliesInMelee.Count == 1)
                        {
                            foreach (var tile in friendliesInMelee[0].position.Neighbours)
                            {
                                // Candidates are non-friendly units around that friend that lie
                                // within this unit's movement points, by straight-line
                                // LogicPosition distance.
                                if (tile.unit != null &&
                                    !friendlies.Contains(tile.unit) &&
                                    Vector3.Distance(tile.LogicPosition,
                                        currentBatchOfFriendlies[i].position.tiles[0].LogicPosition) <=
                                    currentBatchOfFriendlies[i].CurrentMovementPoints)
                                {
                                    enemiesToConsider.Add(AEffectivenessAgainstB(currentBatchOfFriendlies[i],
                                        tile.unit));
                                }
                            }
                            if (enemiesToConsider.Count > 0)
                            {
                                //filter out units that can not get to their enemies
                                enemiesToConsider = enemiesToConsider.Where(a => a.attacker.position.Neighbours.Any(b => b.unit == null)).ToList();
                                if (enemiesToConsider.Count > 0)
                                    yield return
                                        StartCoroutine(
                                            currentBatchOfFriendlies[i].Attack(
                                                (enemiesToConsider.OrderByDescending(a => a.totalEffectiveness) as
                                                    IEnumerable<UnitEffectivenessAgainst>).ToList()[0].attacker));
                            }
                        }

                        else
                        {
                            // With several fights, only the one nearest this unit is considered.
                            foreach (var tile in
                                (friendliesInMelee.OrderBy(
                                    a => Vector3.Distance(a.position.tiles[0].LogicPosition,
                                        currentBatchOfFriendlies[i].position.tiles[0].LogicPosition)) as
                                    IEnumerable<BattleUnit>).ToList()[0].position.Neighbours)
                            {
                                if (tile.unit != null &&
                                    !friendlies.Contains(tile.unit) &&
                                    Vector3.Distance(tile.LogicPosition,
                                        currentBatchOfFriendlies[i].position.tiles[0].LogicPosition) <=
                                    currentBatchOfFriendlies[i].CurrentMovementPoints)
                                {
                                    enemiesToConsider.Add(AEffectivenessAgainstB(currentBatchOfFriendlies[i],
                                        tile.unit));
                                }
                            }
                            if (enemiesToConsider.Count > 0)
                            {
                                //filter out units that can not get to their enemies
                                enemiesToConsider = enemiesToConsider.Where(a => a.attacker.position.Neighbours.Any(b => b.unit == null)).ToList();
                                if (enemiesToConsider.Count > 0)
                                    yield return
                                        StartCoroutine(
                                            currentBatchOfFriendlies[i].Attack(
                                                (enemiesToConsider.OrderByDescending(a => a.totalEffectiveness) as
                                                    IEnumerable<UnitEffectivenessAgainst>).ToList()[0].attacker));
                            }
                        }
                    }
                }
                enemiesToConsider.Clear();
                if (threathsToRanged.Count > 0 && currentAIFaction.AIStats != null)
                {
                    if (decisionRandom +
                        (BattleGlobal.isCustomBattle ? UnityEngine.Random.Range(-100, 100) : currentAIFaction.AIStats.BaseSliders[AIBaseSliderType.AGGRESIVE_PASSIVE].value) > 0f)
                    {
                        if (threathsToRanged.Count == 1)
                        {
                            // Candidates are units around the exposed ranged unit that are not
                            // friendly and lie within this unit's movement points.
                            foreach (var tile in threathsToRanged[0].position.Neighbours)
                            {
                                if (tile != null && tile.unit != null &&
                                    !friendlies.Contains(tile.unit) &&
                                    Vector3.Distance(tile.LogicPosition,
                                        currentBatchOfFriendlies[i].position.tiles[0].LogicPosition) <=
                                    currentBatchOfFriendlies[i].CurrentMovementPoints)
                                {
                                    enemiesToConsider.Add(AEffectivenessAgainstB(currentBatchOfFriendlies[i],
                                        tile.unit));
                                }
                            }
                            if (enemiesToConsider.Count > 0)
                                yield return
                                    StartCoroutine(
                                        currentBatchOfFriendlies[i].Attack(
                                            (enemiesToConsider.OrderByDescending(a => a.totalEffectiveness) as
                                                IEnumerable<UnitEffectivenessAgainst>).ToList()[0].attacker));
                        }
                        else
                        {
                            // With several exposed ranged units, only the one nearest this unit is
                            // considered.
                            foreach (var tile in
                                (threathsToRanged.OrderBy(
                                    a => Vector3.Distance(a.position.tiles[0].LogicPosition,
                                        currentBatchOfFriendlies[i].position.tiles[0].LogicPosition)) as
                                    IEnumerable<BattleUnit>).ToList()[0].position.Neighbours)
                            {
                                if (tile != null && tile.unit != null &&
                                    !friendlies.Contains(tile.unit) &&
                                    Vector3.Distance(tile.LogicPosition,
                                        currentBatchOfFriendlies[i].position.tiles[0].LogicPosition) <=
                                    currentBatchOfFriendlies[i].CurrentMovementPoints)
                                {
                                    enemiesToConsider.Add(AEffectivenessAgainstB(currentBatchOfFriendlies[i],
                                        tile.unit));
                                }
                            }
                            if (enemiesToConsider.Count > 0)
                            {
                                yield return
                                    StartCoroutine(
                                        currentBatchOfFriendlies[i].Attack(
                                            (enemiesToConsider.OrderByDescending(a => a.totalEffectiveness) as
                                                IEnumerable<UnitEffectivenessAgainst>).ToList()[0].attacker));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Last pass for units still able to act; units below 1000 movement points are skipped. Ranged
    /// units in contact attack the nearest enemy, and other ranged units shoot their most effective
    /// living target. Melee units attack their most effective living target that can be reached.
    /// </summary>
    public IEnumerator DefaultPhase()
    {
        friendlies = BattleUnitsMenager.GetFactionUnits(currentAIFaction);
        for (var i = friendlies.Count - 1; i >= 0; i--)
        {
            if (friendlies[i].CurrentMovementPoints < 1000)
                continue;
            friendlies[i].threatens.Clear();
            yield return StartCoroutine(FindThreats(friendlies[i], false));
            if (friendlies[i].Stats.HasRanged)
            {
                if (friendlies[i].EnemyInContact)
                    yield return StartCoroutine(AttackNearest(friendlies[i]));
                else
                {
                    var ab = friendlies[i].threatens.Where(a => a.attacker.IsAlive).OrderByDescending(
                        b => b.totalEffectiveness).FirstOrDefault();
                    if (ab != null)
                        yield return StartCoroutine(friendlies[i].Attack(ab.attacker));
                }
                continue;
            }
            // A melee target qualifies when one of its neighbouring tiles is empty and walkable,
            // or holds this unit, which means the two are already adjacent.
            var potentials =
                friendlies[i].threatens.Where(a => a.attacker.IsAlive && a.attacker.position.Neighbours.Any(c => (c.unit == null && c.graphNode.walkable) || (c.unit != null && c.unit == friendlies[i]))).OrderByDescending(b => b.totalEffectiveness).ToList();
            if (potentials.Count > 0)
            {
                yield return StartCoroutine(friendlies[i].Attack(potentials[0].attacker));
                continue;
            }
        }
    }

    /// <summary>
    /// Rebuilds every enemy's unitsThatCanKillMe from the own units that
    /// GetFriendlyUnitsForOHKOPhase picks, and returns whether any enemy, or in a siege any wall,
    /// has an entry. EffectivenessAgainstMe adds the entries; this method decides which pairs it is
    /// called for. It also resets the enemies field.
    /// </summary>
    public bool RefreshOHKOTargets()
    {
        var more = false;
        enemies = BattleUnitsMenager.GetOppositeUnits(BattleTurnControl.currentFaction);
        var friendlies = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction);
        friendlies.ForEach(a => a.RefreshEnemiesInSight());
        var searchPool = GetFriendlyUnitsForOHKOPhase();
        foreach (var enemy in enemies)
        {
            enemy.unitsThatCanKillMe.Clear();
            foreach (var friendly in searchPool)
            {
                if (enemy.isInvisible && !friendly.Stats.CanSeeInvisible)
                    continue;
                // City defence as defender: ranged units always count. Before the wall is
                // breached, melee units count only when the defender-to-attacker strength ratio is
                // above defenderActionThreshold; after the breach they always count.
                if (BattleGlobal.isDefendCityBattle && currentAIFaction == BattleTurnControl.defenderFaction)
                {
                    if (friendly.Stats.HasRanged)
                        enemy.EffectivenessAgainstMe(friendly);
                    else if (!BattleGlobal.wallBreached)
                    {
                        if (BattleUnitsMenager.defender.GetArmyStrength() /
                             BattleUnitsMenager.attacker.GetArmyStrength() > BattleGlobal.defenderActionThreshold)
                            enemy.EffectivenessAgainstMe(friendly);
                        else
                            continue;
                    }
                    else
                        enemy.EffectivenessAgainstMe(friendly);
                }
                else if (BattleGlobal.isDefendCityBattle && currentAIFaction == BattleTurnControl.attackerFaction)
                {
                    if (BattleGlobal.wallBreached || friendly.Stats.HasRanged || friendly.CanCrossWalls)
                        enemy.EffectivenessAgainstMe(friendly);
                    else if (BattleUnitsMenager.AttackersInsideWalls.Contains(friendly))
                        enemy.EffectivenessAgainstMe(friendly);
                }
                else
                    enemy.EffectivenessAgainstMe(friendly);
            }
            if (enemy.unitsThatCanKillMe.Count > 0)
                more = true;
        }
        // In a siege the attacker also rebuilds each wall's list from the units in enemies whose
        // CanDamageWalls is true.
        if (BattleGlobal.isDefendCityBattle && currentAIFaction == BattleTurnControl.attackerFaction)
        {
            foreach (var wall in BattleGlobal.me.walls)
            {
                wall.unitsThatCanKillMe.Clear();
                foreach (var enemy in enemies)
                {
                    if (enemy.CanDamageWalls)
                        wall.EffectivenessAgainstMe(enemy);
                }
                if (wall.unitsThatCanKillMe.Count > 0)
                    more = true;
            }
        }
        return more;
    }

    /// <summary>
    /// Own units that can act in the kill phase: ranged ones not in contact and melee ones with an
    /// enemy in sight.
    /// </summary>
    public List<BattleUnit> GetFriendlyUnitsForOHKOPhase()
    {
        var friendlies = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction);
        friendlies = friendlies.Where(
            a =>
                (a.Stats.HasRanged && !a.EnemyInContact) || (!a.Stats.HasRanged && a.EnemyInSight)).ToList();
        return friendlies;
    }

    /// <summary>
    /// Adds threat entries between myUnit and each enemy it can see. In a siege before the breach,
    /// it also adds them between myUnit and each wall when myUnit can damage walls. The attacker's
    /// threatens and the target's threatenedBy get the same object. With fillBothSides false only
    /// myUnit's attacks are recorded, and the callers in this class pass false; the lists are not
    /// cleared here.
    /// </summary>
    public IEnumerator FindThreats(BattleUnit myUnit, bool fillBothSides = true)
    {
        foreach (var u in enemies)
        {
            if (u.isInvisible && !myUnit.Stats.CanSeeInvisible)
                continue;
            if (!myUnit.Stats.HasRanged)
            {
                // A melee myUnit is paired with an enemy within that enemy's
                // ModifiedMaxMovementPoints, and each direction also needs Utils.ACanAttakB. A
                // ranged enemy farther away can still threaten it.
                if (Vector3.Distance(u.position.tiles[0].LogicPosition, myUnit.position.tiles[0].LogicPosition) <=
                    u.ModifiedMaxMovementPoints)
                {
                    //melee movement + melee attack
                    if (fillBothSides && Utils.ACanAttakB(u, myUnit))
                    {
                        var uea = AEffectivenessAgainstB(u, myUnit);
                        myUnit.threatenedBy.Add(uea);
                        u.threatens.Add(uea);
                    }
                    if (Utils.ACanAttakB(myUnit, u))
                    {
                        var uea = AEffectivenessAgainstB(myUnit, u);
                        myUnit.threatens.Add(uea);
                        u.threatenedBy.Add(uea);
                    }
                }
                //ranged movement + attack
                else if (u.Stats.HasRanged && fillBothSides)
                {
                    var uea = AEffectivenessAgainstB(u, myUnit);
                    myUnit.threatenedBy.Add(uea);
                    u.threatens.Add(uea);
                }
            }
            else if (!u.Stats.HasRanged)
            {
                var uea = AEffectivenessAgainstB(myUnit, u);
                myUnit.threatens.Add(uea);
                u.threatenedBy.Add(uea);
            }
            else
            {
                //ranged threatens both
                if (fillBothSides)
                {
                    var uea = AEffectivenessAgainstB(u, myUnit);
                    myUnit.threatenedBy.Add(uea);
                    u.threatens.Add(uea);
                }
                var uea1 = AEffectivenessAgainstB(myUnit, u);
                myUnit.threatens.Add(uea1);
                u.threatenedBy.Add(uea1);
            }
        }
        //wall logic
        if (BattleGlobal.isDefendCityBattle && currentAIFaction == BattleTurnControl.attackerFaction &&
            !BattleGlobal.WallBreached)
        {
            // The same pattern is applied to walls, without the ACanAttakB check.
            foreach (var u in BattleGlobal.me.walls)
            {
                if (!myUnit.CanDamageWalls)
                    continue;
                if (!myUnit.Stats.HasRanged)
                {
                    if (Vector3.Distance(u.position.tiles[0].LogicPosition, myUnit.position.tiles[0].LogicPosition) <=
                        u.ModifiedMaxMovementPoints)
                    {
                        //melee movement + melee attack
                        if (fillBothSides)
                        {
                            var uea = AEffectivenessAgainstB(u, myUnit);
                            myUnit.threatenedBy.Add(uea);
                            u.threatens.Add(uea);
                        }
                        var uea1 = AEffectivenessAgainstB(myUnit, u);
                        myUnit.threatens.Add(uea1);
                        u.threatenedBy.Add(uea1);
                    }
                    //ranged movement + attack
                    else if (u.Stats.HasRanged && fillBothSides)
                    {
                        var uea = AEffectivenessAgainstB(u, myUnit);
                        myUnit.threatenedBy.Add(uea);
                        u.threatens.Add(uea);
                    }
                }
                else if (!(u.Stats.HasRanged))
                {
                    var uea1 = AEffectivenessAgainstB(myUnit, u);
                    myUnit.threatens.Add(uea1);
                    u.threatenedBy.Add(uea1);
                }
                else
                {
                    if (fillBothSides)
                    {
                        var uea = AEffectivenessAgainstB(u, myUnit);
                        myUnit.threatenedBy.Add(uea);
                        u.threatens.Add(uea);
                    }
                    var uea1 = AEffectivenessAgainstB(myUnit, u);
                    myUnit.threatens.Add(uea1);
                    u.threatenedBy.Add(uea1);
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Scores how hard a hits b. It runs three simulated attacks through D20CombatEngine.Attack,
    /// using a's ranged attack (RangedNormal first, then RangedMagical) or MeleeNormal. The sum is
    /// divided by 10 and by b's hitPoints. Example: 6 + 8 + 7 = 21, over 10 gives 2.1, and over 30
    /// hit points gives 0.07. The returned entry is constructed with b.
    /// </summary>
    public UnitEffectivenessAgainst AEffectivenessAgainstB(BattleUnit a, BattleUnit b)
    {
        AttackResults temp = null;
        float avgDamage = 0;
        for (var i = 0; i < 3; i++)
        {
            if (a.Stats.HasRanged)
            {
                if (a.Stats.HasAttacks(AttackType.RangedNormal))
                    temp = D20CombatEngine.Attack(a.Stats, b.Stats, AttackType.RangedNormal, false, false, 0, false,
                        false, false, -1, -1, false, false);
                else if (a.Stats.HasAttacks(AttackType.RangedMagical))
                    temp = D20CombatEngine.Attack(a.Stats, b.Stats, AttackType.RangedMagical, false, false, 0, false,
                        false, false, -1, -1, false, false);
            }
            else
                temp = D20CombatEngine.Attack(a.Stats, b.Stats, AttackType.MeleeNormal, false, false, 0, false, false,
                    false, -1, -1, false, false);
            avgDamage += temp.totalDamage;
        }
        // In a siege before the breach, an attacking b that can damage walls scores double, and
        // one that can cross walls scores 1.5 times, so such units rank higher as targets.
        if (BattleGlobal.isDefendCityBattle && !BattleGlobal.WallBreached &&
            BattleUnitsMenager.AttackerAliveUnits.Contains(b))
        {
            if (b.CanDamageWalls)
                avgDamage *= 2;
            else if (b.CanCrossWalls)
                avgDamage *= 1.5f;
        }

        // Wall and gate objects score 50 times before the breach, under either branch.
        if (BattleGlobal.isDefendCityBattle && !BattleGlobal.WallBreached)
        {
            if (b.IsWall || b.IsGate)
            {
                if (BattleGlobal.me.destroyedWallObjects.Contains(b.position.tiles[0].left) &&
                    BattleGlobal.me.destroyedWallObjects.Contains(b.position.tiles[0].right))
                    avgDamage *= 50;
                else if (!BattleGlobal.WallBreached)
                    avgDamage *= 50;
            }
        }
        var uea = new UnitEffectivenessAgainst(b, avgDamage/10f/(float) b.Stats.hitPoints);
        return uea;
    }
}
