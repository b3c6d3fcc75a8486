/*
 * Manages spells on both the battle map and the world map. It filters spellbooks into what a
 * faction can learn or research, works out which tiles an area spell covers, spawns spell visuals
 * and then applies each effect to every target tile, and computes casting cost and save DC. A
 * tactical cast runs from ApplyVisual, which sets canContinue false and spawns a prefab, into
 * ApplyLogical, which waits on canContinue and activeEffectCounter before it moves on. Most state
 * is static and shared between calls, and SingletonClean restores much of it to its start values.
 * AI research draws random spells by tier, weighted by GetTierChances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Other code mostly reaches this class through Singleton&lt;SpellManager&gt;.Me. Nearly every
/// member is static, so the instance mainly holds the public prefab fields and the visual list,
/// runs Update, and hosts coroutines started with StartCoroutine.
/// </summary>
public class SpellManager : Singleton<SpellManager>, IManager
{
    #region General fields
    /// <summary>
    /// Source for GetTacticalSpells, GetStrategicSpells, GetTacticalAbilities and
    /// GetStrategicAbilities. It has no initializer here, so it must be set before any of them is
    /// called, or their foreach fails on the null reference.
    /// </summary>
    public static globalSpellbook spellsAndAbilities;
    public bool visualAdded;
    public List<SpecialSpellObject> specialObjects = new List<SpecialSpellObject>();

    /// <summary>
    /// Read by GetSpellsOfCircleAndTier and so by GetRandomSpellsForHero. It has no initializer
    /// here, so it must be filled before those run.
    /// </summary>
    public static Dictionary<int, TacticalSpell> tacticalSpellDictionary;
    public static Dictionary<int, StrategicSpell> strategicSpellDictionary;
    public static Dictionary<int, StrategicAbility> strategicAbilities = new Dictionary<int, StrategicAbility>();
    public static Dictionary<int, TacticalAbility> tacticalAbilities = new Dictionary<int, TacticalAbility>();
    /// <summary>
    /// The Spell_Visual_Effect Script
    /// </summary>
    public List<SpellVisualEffect> spellVisualEffects;
    /// <summary>
    /// Fallback effectID. Every ApplyVisual overload instantiates the entry with this id when no
    /// entry matches the spell's spellVisualID, so spellVisualEffects must contain it.
    /// </summary>
    public static int defaultVisualID = 1000;

    /// <summary>
    /// This needs to include all effects that apply anything beyond HP change.
    /// </summary>
    public static int activeEffectCounter = 0;
    /// <summary>
    /// Gate between visual and logic. ApplyVisual sets it false, and ApplyLogical polls it every
    /// 0.03 s outside automatic combat, going on only once it is true again. The world overload of
    /// ApplyVisual sets it true itself when it has nothing to show.
    /// </summary>
    public static bool canContinue = true;

    [NonSerialized]
    public static List<SpellEffect> effectsToRemove = new List<SpellEffect>();
    /// <summary>
    /// Queue of ongoing effects to drop from BattleGlobal.currentOngoingEffects.
    /// BattlefieldEffectRemover removes them all in one pass and empties the queue.
    /// </summary>
    public static List<OngoingEffect> battlefieldEffectsToRemove = new List<OngoingEffect>();
    /// <summary>
    /// Cleared at the end of ApplyLogical and ApplyLogicalAuto and by SingletonClean.
    /// </summary>
    public static GeneralSpell currentlyApplyingSpell;

    /// <summary>
    /// False from the start of each tactical ApplyVisual until ApplyLogical has finished its
    /// per-tile pass, just before the ongoing effects are started.
    /// </summary>
    public static bool canApplyDelayed = false;

    /// <summary>
    /// Restores the static flags, removal queues, click targets and current spell to their start
    /// values; being static, they otherwise keep whatever the last battle left. The spell
    /// dictionaries, activeEffectCounter and waitingForTileClick are not touched here.
    /// </summary>
    public void SingletonClean()
    {
        canContinue = true;
        effectsToRemove.Clear();
        battlefieldEffectsToRemove.Clear();
        canApplyDelayed = false;
        ignoreVisuals = false;

        lastClickedBattleUnit = null;
        lastClickedTile = null;

        currentlyApplyingSpell = null;
        skipRemoval = false;
    }

    /// <summary>
    /// Starts a world-map spell aimed at a city once a feature is selected. isBeingCast is set
    /// before StartCoroutine so that later frames, which run this check again, do not start the
    /// same cast a second time while it is still in progress.
    /// </summary>
    private void Update()
    {
        if (WorldGlobal.currentSpell != null && WorldGlobal.currentSpell.target == worldTargetEnum.City && !WorldGlobal.currentSpell.isBeingCast && WorldGlobal.selectedFeature != null)
        {
            WorldGlobal.currentSpell.isBeingCast = true;
            StartCoroutine(WorldGlobal.currentSpell.Cast(WorldGlobal.selectedFeature as WFCity));
        }
    }

    /// <summary>
    /// Reset to false by RestoreVisualStatus one second after that coroutine starts, and by
    /// SingletonClean.
    /// </summary>
    public static bool ignoreVisuals = false;
    public static bool skipRemoval = false;

    /// <summary>
    /// Use these to get targetable units and tiles.
    /// </summary>
    public static BattleUnit lastClickedBattleUnit;
    public static WorldTileData lastClickedTile;
    /// <summary>
    /// Not reset by SingletonClean, unlike the two click targets above.
    /// </summary>
    public static bool waitingForTileClick = false;

    /// <summary>
    /// Various Display objects
    /// </summary>
    public GameObject spellNameHUD;
    public GameObject spellNameHUDTarget;
    /// <summary>
    /// Prefab that SpawnProjectilePortal instantiates at the map edge as the start point for spell
    /// projectiles.
    /// </summary>
    public GameObject projectilePortal;
    #endregion
    #region AI SpellCasting
    /// <summary>
    /// Loads spells that are available from current set of research path flags.
    /// </summary>
    /// <param name="tiers">Path flags.</param>
    /// <param name="spellbook">A set of spells in game.</param>
    public Dictionary<string, GeneralSpell> LoadPotentialSpells(int[] tiers, Dictionary<string, GeneralSpell> spellbook)
    {
        // A spell qualifies when the research levels of all its circles, added together, reach its
        // tier. For example, circles FIRE and AIR with tiers[FIRE] = 2 and tiers[AIR] = 1 give 3,
        // enough for a tier 3 spell but not tier 4. Entries are the spellbook's own objects, not
        // clones, and tiers must have an index for every circle a spell lists.
        Dictionary<string, GeneralSpell> foundSpells = new Dictionary<string, GeneralSpell>();
        foreach (KeyValuePair<string, GeneralSpell> spell in spellbook)
        {
            int tier = 0;
            foreach (SpellCircle spellCircle in spell.Value.spellCircles)
            {
                tier += tiers[(int)spellCircle];
            }

            if (tier >= spell.Value.tier)
            {
                foundSpells.Add(spell.Key, spell.Value);
            }
        }

        return foundSpells;
    }

    public Dictionary<int, TacticalSpell> LoadPotentialTacticalSpells(int[] tiers, Dictionary<int, TacticalSpell> spellbook)
    {
        Dictionary<int, TacticalSpell> foundSpells = new Dictionary<int, TacticalSpell>();
        foreach (KeyValuePair<int, TacticalSpell> spell in spellbook)
        {
            // Ids of 1000 or more are skipped here, in LoadPotentialStrategicSpells and in
            // LoadAllPotentialSpells.
            if (spell.Key >= 1000) continue;

            int tier = 0;
            bool isArcane = false;
            foreach (SpellCircle spellCircle in spell.Value.spellCircles)
            {
                // ARCANE adds nothing to the sum, but any spell that has it and a tier above 0
                // passes whatever the other circles give. So ARCANE plus FIRE at tier 5 passes
                // even with tiers[FIRE] = 0, and an ARCANE-only tier 0 spell passes because 0 >=
                // 0.
                if (spellCircle == SpellCircle.ARCANE) isArcane = true;
                else tier += tiers[(int)spellCircle];
            }

            if (tier >= spell.Value.tier || (isArcane && spell.Value.tier > 0))
            {
                // The result holds values made with Clone, unlike LoadPotentialSpells, which
                // stores the spellbook's own objects.
                foundSpells.Add(spell.Key, spell.Value.Clone());
            }
        }

        return foundSpells;
    }

    /// <summary>
    /// Same filter as LoadPotentialTacticalSpells: ids of 1000 or more skipped, ARCANE left out of
    /// the sum, and arcane spells above tier 0 always accepted; it stores clones of strategic
    /// spells.
    /// </summary>
    public Dictionary<int, StrategicSpell> LoadPotentialStrategicSpells(int[] tiers, Dictionary<int, StrategicSpell> spellbook)
    {
        Dictionary<int, StrategicSpell> foundSpells = new Dictionary<int, StrategicSpell>();
        foreach (KeyValuePair<int, StrategicSpell> spell in spellbook)
        {
            if (spell.Key >= 1000) continue;

            int tier = 0;
            bool isArcane = false;
            foreach (SpellCircle spellCircle in spell.Value.spellCircles)
            {
                if (spellCircle == SpellCircle.ARCANE) isArcane = true;
                else tier += tiers[(int)spellCircle];
            }

            if (tier >= spell.Value.tier || (isArcane && spell.Value.tier>0))
            {
                foundSpells.Add(spell.Key, spell.Value.Clone());
            }
        }

        return foundSpells;
    }

    /// <summary>
    /// Gets all potential spells based on one set.
    /// </summary>
    /// <returns>The all potential spells.</returns>
    /// <param name="spellbook1">Spellbook1.</param>
    public Dictionary<int, GeneralSpell> LoadAllPotentialSpells(Dictionary<int, TacticalSpell> spellbook1, Dictionary<int, StrategicSpell> spellbook2, bool isPlayer)
    {
        // Merges both books into one id-keyed map. AI factions skip spells marked AIIgnore, arcane
        // tier 0 spells are left out, and ids of 1000 or more are dropped. Tactical spells go in
        // first, so when a tactical and a strategic spell share an id the tactical one is kept.
        // Values are the passed objects, not clones.
        Dictionary<int, GeneralSpell> foundSpells = new Dictionary<int, GeneralSpell>();
        foreach (KeyValuePair<int, TacticalSpell> spell in spellbook1)
        {
            if (!isPlayer && spell.Value.descriptors.Contains(descriptorType.AIIgnore))
            {
                continue;
            }

            if (spell.Value.spellCircles.Contains(SpellCircle.ARCANE) && spell.Value.tier==0)
            {
                //arcane t0 spells are already known from the beginning.
                continue;
            }
            if (!foundSpells.ContainsKey(spell.Key) && spell.Key < 1000)
            {
                foundSpells.Add(spell.Key, spell.Value);
            }
        }

        foreach (KeyValuePair<int, StrategicSpell> spell in spellbook2)
        {
            if (!isPlayer && spell.Value.descriptors.Contains(descriptorType.AIIgnore))
            {
                continue;
            }

            if (spell.Value.spellCircles.Contains(SpellCircle.ARCANE) && spell.Value.tier == 0)
            {
                continue;
            }

            if (!foundSpells.ContainsKey(spell.Key) && spell.Key < 1000)
            {
                foundSpells.Add(spell.Key, spell.Value);
            }
        }
        return foundSpells;
    }

    /// <summary>
    /// Kind of simulates research - sorts possible spells into tiers and then gets random spells in amount limited by max.
    /// </summary>
    /// <returns>The spell to research.</returns>
    public Dictionary<int, GeneralSpell> LoadSpellToResearch(Dictionary<int, GeneralSpell> potentialSpells, Dictionary<int, GeneralSpell> SpellsToResearch, int researchedSpells)
    {
        // The weights depend on how many spells are already researched; see GetTierChances for the
        // bands.
        int[] tierChances = GetTierChances(researchedSpells);

        // Working copy, so the removals below leave potentialSpells unchanged. Each picked spell
        // is removed from it, so no spell can be chosen twice.
        Dictionary<int, GeneralSpell> targetList = new Dictionary<int, GeneralSpell>(potentialSpells);
        Dictionary<int, GeneralSpell> possibles = new Dictionary<int, GeneralSpell>();

        // Spells already queued are kept and count toward the limit. With 5 carried over and
        // maxSpellsToResearch at 8, at most 3 new ones are drawn.
        foreach (KeyValuePair<int, GeneralSpell> pair in SpellsToResearch)
        {
            possibles.Add(pair.Key, pair.Value);
            targetList.Remove(pair.Key);
        }
        //remove t0 arcane spells
        List<GeneralSpell> tier0 = targetList.Values.Where(a => a.tier == 0 && a.spellCircles[0] == SpellCircle.ARCANE).ToList();
        // The filter above checks only the first entry of spellCircles, so every spell here needs
        // at least one circle. An arcane tier 0 spell whose ARCANE circle is not listed first
        // stays in.
        foreach (GeneralSpell tierZero in tier0)
        {
            targetList.Remove(tierZero.id);
        }

        // Tiers found to have no spells are remembered here so later rolls stop landing on them.
        List<int> ignoredTiers = new List<int>();

        //returns total of 8 spells to research.
        while (possibles.Count < maxSpellsToResearch && targetList.Count > 0)
        {
            // The roll runs from 1 to 100 inclusive, because the int overload of Random.Range
            // excludes its maximum.
            int picker = UnityEngine.Random.Range(1, 101);
            int chosenTier = 1;
            int sum = 0;

            //finds highest chances which can fit random roll
            for (int i = 1; i < 10; i++)
            {
                // The running sum includes ignored tiers, so an ignored tier's share passes to the
                // next tier that is not ignored. With 10 researched spells the weights are 40, 30,
                // 20, 8, 2: a roll of 75 passes 40 and 70 and lands on tier 3 at 90, and if tier 3
                // is ignored it lands on tier 4 at 98. When no tier that is not ignored is
                // reached, chosenTier stays 1.
                sum += tierChances[i];
                if (ignoredTiers.Contains(i)) continue;
                if (picker <= sum)
                {
                    chosenTier = i;
                    break;
                }
            }

            //we gathered spells wich fits required points from selectedspells
            List<GeneralSpell> selectedSpells = targetList.Values.Where(a => a.tier == chosenTier).ToList();

            // An empty tier is ignored from then on, and the loop rolls again without adding
            // anything.
            if (selectedSpells.Count == 0)
            {
                ignoredTiers.Add(chosenTier);
                continue;
            }

            int randomed = UnityEngine.Random.Range(0, selectedSpells.Count);

            // A clone is stored and the spell is removed from the working copy, so targetList
            // shrinks and the loop ends when it runs out.
            possibles.Add(selectedSpells[randomed].id, selectedSpells[randomed].Clone());
            targetList.Remove(selectedSpells[randomed].id);
        }

        return possibles;
    }

    /// <summary>
    /// Picks one spell id from potentialSpells with the same tier roll as LoadSpellToResearch, but
    /// scans only tiers 1 to 8 and neither clones nor removes anything. Tier 9's weight is never
    /// scanned: above 130 researched spells, tiers 1 to 8 sum to 79, so rolls of 80 to 100 reach no
    /// tier and fall back to tier 1.
    /// </summary>
    public int GetRandomSpellReward(Dictionary<int, GeneralSpell> potentialSpells, int researchedSpells)
    {
        int[] tierChances = GetTierChances(researchedSpells);

        Dictionary<int, GeneralSpell> targetList = new Dictionary<int, GeneralSpell>(potentialSpells);
        List<int> ignoredTiers = new List<int>();
        // Becomes true once every tier from 1 to 8 has been marked empty, which ends the loop.
        bool loop = false;

        while (!loop)
        {
            int picker = UnityEngine.Random.Range(1, 101);
            int chosenTier = 1;
            int sum = 0;

            //finds highest chances which can fit random roll
            for (int i = 1; i < 9; i++)
            {
                sum += tierChances[i];
                if (ignoredTiers.Contains(i)) continue;
                if (picker <= sum)
                {
                    chosenTier = i;
                    break;
                }
            }

            //we gathered spells wich fits required points from selectedspells
            List<GeneralSpell> selectedSpells = targetList.Values.Where(a => a.tier == chosenTier).ToList();

            if (selectedSpells.Count == 0)
            {
                ignoredTiers.Add(chosenTier);
                // Enumerable.Range(1, 8) yields 1 through 8, the same tiers the inner loop scans.
                loop = Enumerable.Range(1, 8).All(ignoredTiers.Contains);
                continue;
            }

            int randomed = UnityEngine.Random.Range(0, selectedSpells.Count);
            return selectedSpells[randomed].id;
        }
        // Reached only when tiers 1 to 8 hold no spells.
        return -1;
    }

    /// <summary>
    /// Removes already known spells from all potential spells.
    /// </summary>
    /// <param name="allPotentialSpells">All potential spells.</param>
    /// <param name="learnedTactical">Learned tactical.</param>
    /// <param name="learnedStrategic">Learned strategic.</param>
    public static void GetCleanedPotentialSpells(Dictionary<int,GeneralSpell> allPotentialSpells, Dictionary<int, TacticalSpell> learnedTactical, Dictionary<int, StrategicSpell> learnedStrategic)
    {
        // Edits allPotentialSpells in place and returns nothing. Every learned tactical or
        // strategic id is removed, except learned arcane tier 0 spells, which are skipped;
        // LoadAllPotentialSpells already leaves those out.
        foreach (KeyValuePair<int, TacticalSpell> spell in learnedTactical)
        {
            if (spell.Value.spellCircles.Contains(SpellCircle.ARCANE) && spell.Value.tier == 0)
            {
                continue;
            }
            if (allPotentialSpells.ContainsKey(spell.Key))
            {
                allPotentialSpells.Remove(spell.Key);
            }
        }

        foreach (KeyValuePair<int, StrategicSpell> spell in learnedStrategic)
        {
            if (spell.Value.spellCircles.Contains(SpellCircle.ARCANE) && spell.Value.tier == 0)
            {
                continue;
            }
            if (allPotentialSpells.ContainsKey(spell.Key))
            {
                allPotentialSpells.Remove(spell.Key);
            }
        }
    }
    #endregion
    #region General Functions
    /// <summary>
    /// Filters targets so there won't be any duplicates.
    /// </summary>
    /// <returns>The clean targets.</returns>
    /// <param name="list">List.</param>
    public static List<BattleTile> GetCleanTargets(List<BattleTile> list)
    {
        // Keeps one tile per unit. Null tiles are dropped, tiles without a unit are all kept, and
        // when several tiles report the same unit only the first in list order survives. Order is
        // preserved: for tiles A (unit X), B (empty) and C (unit X), the result is A, B.
        List<BattleUnit> clean = new List<BattleUnit>();
        List<BattleTile> finalList = new List<BattleTile>();

        foreach (BattleTile tile in list)
        {
            if (tile == null) continue;

            if (tile.unit != null)
            {
                if (!clean.Contains(tile.unit))
                {
                    finalList.Add(tile);
                    clean.Add(tile.unit);
                }
            }
            else
            {
                finalList.Add(tile);
            }
        }

        return finalList;
    }

    /// <summary>
    /// Gets all possible tiles that will be targeted by AOE
    /// </summary>
    /// <returns>The targets.</returns>
    /// <param name="target">Target.</param>
    /// <param name="area">Area.</param>
    public static List<BattleTile> GetSpellTargets(BattleTile target, SpellAreaOfEffect area, bool uniqueUnits = true, TacticalSpell spell = null)
    {
        // In automatic combat the target is swapped for the tile at the same coordinates in
        // BattleGlobal.autoTiles, so every neighbour walk below runs on that grid instead of
        // BattleGlobal.tiles.
        if (Singleton<WorldCombatManager>.Me.automatic)
        {
            target = BattleGlobal.autoTiles[target.x, target.y];
        }

        switch (area)
        {
            // Any area not handled by a case below yields an empty list.
            default:
                return new List<BattleTile>();
            case SpellAreaOfEffect.SINGLE:
                List<BattleTile> single = new List<BattleTile>();

                single.Add(target);
                if (uniqueUnits)
                {
                    return GetCleanTargets(single);
                }
                else
                {
                    return single;
                }
            // Adds the neighbours that exist, clockwise from up, with the target last. At an edge
            // the missing neighbours are left out, so a corner target gives four tiles.
            case SpellAreaOfEffect.A3x3:
                List<BattleTile> threeByThreeList = new List<BattleTile>();
                if (target.up != null)
                {
                    threeByThreeList.Add(target.up);
                }
                if (target.upRight != null)
                {
                    threeByThreeList.Add(target.upRight);
                }
                if (target.right != null)
                {
                    threeByThreeList.Add(target.right);
                }
                if (target.downRight != null)
                {
                    threeByThreeList.Add(target.downRight);
                }
                if (target.down != null)
                {
                    threeByThreeList.Add(target.down);
                }
                if (target.downLeft != null)
                {
                    threeByThreeList.Add(target.downLeft);
                }
                if (target.left != null)
                {
                    threeByThreeList.Add(target.left);
                }
                if (target.upLeft != null)
                {
                    threeByThreeList.Add(target.upLeft);
                }
                if (target != null)
                {
                    threeByThreeList.Add(target);
                }
                if (uniqueUnits)
                {
                    return GetCleanTargets(threeByThreeList);
                }
                else
                {
                    return threeByThreeList;
                }
            // Builds the square from chains of at most two neighbour links per direction. If each
            // link moves one step in its named direction, the 25 chains end on 25 different cells,
            // so a full square yields 25 tiles with no repeats. A second step is tried only when
            // its first link exists, and the target goes first.
            case SpellAreaOfEffect.A5x5:
                List<BattleTile> fiveByFiveList = new List<BattleTile>();
                fiveByFiveList.Add(target);

                if (target.left != null)
                {
                    fiveByFiveList.Add(target.left);
                    if (target.left.left != null)
                    {
                        fiveByFiveList.Add(target.left.left);
                    }
                    if (target.left.upLeft != null)
                    {
                        fiveByFiveList.Add(target.left.upLeft);
                    }
                }

                if (target.upLeft != null)
                {
                    fiveByFiveList.Add(target.upLeft);
                    if (target.upLeft.up != null)
                    {
                        fiveByFiveList.Add(target.upLeft.up);
                    }
                    if (target.upLeft.upLeft != null)
                    {
                        fiveByFiveList.Add(target.upLeft.upLeft);
                    }
                }

                if (target.up != null)
                {
                    fiveByFiveList.Add(target.up);
                    if (target.up.up != null)
                    {
                        fiveByFiveList.Add(target.up.up);
                    }
                }
                if (target.right != null)
                {
                    fiveByFiveList.Add(target.right);
                    if (target.right.right != null)
                    {
                        fiveByFiveList.Add(target.right.right);
                    }
                    if (target.right.upRight != null)
                    {
                        fiveByFiveList.Add(target.right.upRight);
                    }
                }

                if (target.upRight != null)
                {
                    fiveByFiveList.Add(target.upRight);
                    if (target.upRight.up != null)
                    {
                        fiveByFiveList.Add(target.upRight.up);
                    }
                    if (target.upRight.upRight != null)
                    {
                        fiveByFiveList.Add(target.upRight.upRight);
                    }

                }

                if (target.downRight != null)
                {
                    fiveByFiveList.Add(target.downRight);
                    if (target.downRight.right != null)
                    {
                        fiveByFiveList.Add(target.downRight.right);
                    }
                    if (target.downRight.downRight != null)
                    {
                        fiveByFiveList.Add(target.downRight.downRight);
                    }
                    if (target.downRight.down != null)
                    {
                        fiveByFiveList.Add(target.downRight.down);
                    }
                }

                if (target.down != null)
                {
                    if (target.down != null)
                    {
                        fiveByFiveList.Add(target.down);
                    }
                    if (target.down.down != null)
                    {
                        fiveByFiveList.Add(target.down.down);
                    }

                }

                if (target.downLeft != null)
                {
                    fiveByFiveList.Add(target.downLeft);
                    if (target.downLeft.down != null)
                    {
                        fiveByFiveList.Add(target.downLeft.down);
                    }
                    if (target.downLeft.left != null)
                    {
                        fiveByFiveList.Add(target.downLeft.left);
                    }
                    if (target.downLeft.downLeft != null)
                    {
                        fiveByFiveList.Add(target.downLeft.downLeft);
                    }
                }
                if (uniqueUnits)
                {
                    return GetCleanTargets(fiveByFiveList);
                }
                else
                {
                    return fiveByFiveList;
                }

            case SpellAreaOfEffect.A7x7: //for future
                List<BattleTile> sevenBySeven = new List<BattleTile>();

                if (uniqueUnits)
                {
                    return GetCleanTargets(sevenBySeven);
                }
                else
                {
                    return sevenBySeven;
                }
            // Like A3x3 but without the target tile: up to eight tiles, fewer at edges and
            // corners.
            case SpellAreaOfEffect.A3x3NOCENTRE:

                List<BattleTile> threeByThreeExceptCentreList = new List<BattleTile>();
                if (target.up != null)
                {
                    threeByThreeExceptCentreList.Add(target.up);
                }
                if (target.upRight != null)
                {
                    threeByThreeExceptCentreList.Add(target.upRight);
                }
                if (target.right != null)
                {
                    threeByThreeExceptCentreList.Add(target.right);
                }
                if (target.downRight != null)
                {
                    threeByThreeExceptCentreList.Add(target.downRight);
                }
                if (target.down != null)
                {
                    threeByThreeExceptCentreList.Add(target.down);
                }
                if (target.downLeft != null)
                {
                    threeByThreeExceptCentreList.Add(target.downLeft);
                }
                if (target.left != null)
                {
                    threeByThreeExceptCentreList.Add(target.left);
                }
                if (target.upLeft != null)
                {
                    threeByThreeExceptCentreList.Add(target.upLeft);
                }

                if (uniqueUnits)
                {
                    return GetCleanTargets(threeByThreeExceptCentreList);
                }
                else
                {
                    return threeByThreeExceptCentreList;
                }
            // Up, upRight, right and the target, which gives a 2x2 block with the target at its
            // lower-left when the links point their named ways. Tiles are fewer at the top or
            // right edge.
            case SpellAreaOfEffect.A2x2:
                List<BattleTile> twoByTwoList = new List<BattleTile>();
                if (target.up != null)
                {
                    twoByTwoList.Add(target.up);
                }
                if (target.upRight != null)
                {
                    twoByTwoList.Add(target.upRight);
                }
                if (target.right != null)
                {
                    twoByTwoList.Add(target.right);
                }

                twoByTwoList.Add(target);

                if (uniqueUnits)
                {
                    return GetCleanTargets(twoByTwoList);
                }
                else
                {
                    return twoByTwoList;
                }
            // Every tile of the grid in use, column by column: autoTiles in automatic combat,
            // tiles otherwise. The target's position plays no part.
            case SpellAreaOfEffect.ALL:

                List<BattleTile> all = new List<BattleTile>();
                if (Singleton<WorldCombatManager>.me.automatic)
                {
                    BattleTile tile;
                    for (int x = 0, len = BattleGlobal.autoTiles.GetLength(0); x < len; ++x)
                    {
                        for (int y = 0, len2 = BattleGlobal.autoTiles.GetLength(1); y < len2; ++y)
                        {
                            tile = BattleGlobal.autoTiles[x, y];
                            all.Add(tile);
                        }
                    }
                }
                else
                {
                    BattleTile otile;
                    for (int x = 0, len = BattleGlobal.tiles.GetLength(0); x < len; ++x)
                    {
                        for (int y = 0, len2 = BattleGlobal.tiles.GetLength(1); y < len2; ++y)
                        {
                            otile = BattleGlobal.tiles[x, y];
                            all.Add(otile);
                        }
                    }
                }
                if (uniqueUnits)
                {
                    return GetCleanTargets(all);
                }
                else
                {
                    return all;
                }
            // Walks straight up from the target, adding up to eight tiles and returning at the
            // first missing one. The target itself is not in the list, and the list never goes
            // through GetCleanTargets, so uniqueUnits has no effect here.
            case SpellAreaOfEffect.A1x9:
                List<BattleTile> line = new List<BattleTile>();
                if (target.up != null)
                {
                    line.Add(target.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up != null)
                {
                    line.Add(target.up.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up.up != null)
                {
                    line.Add(target.up.up.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up.up.up != null)
                {
                    line.Add(target.up.up.up.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up.up.up.up != null)
                {
                    line.Add(target.up.up.up.up.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up.up.up.up.up != null)
                {
                    line.Add(target.up.up.up.up.up.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up.up.up.up.up.up != null)
                {
                    line.Add(target.up.up.up.up.up.up.up);

                }
                else
                {
                    return line;
                }
                if (target.up.up.up.up.up.up.up.up != null)
                {
                    line.Add(target.up.up.up.up.up.up.up.up);
                }
                return line;
            // Spreads sideways from the target, alternating right then left, for spell.lineLength
            // steps, so the spell argument is required. With lineLength 4 the list is the target,
            // right, left, right-right, then left-left. A step whose neighbour is missing still
            // uses up a count, so near an edge that side ends early and the other side is not
            // extended; uniqueUnits is ignored.
            case SpellAreaOfEffect.LINE:
                List<BattleTile> azure = new List<BattleTile>();
                BattleTile temp = target;
                BattleTile temp2 = target;
                int goThroughTiles = spell.lineLength;
                azure.Add(target);

                bool flip = false;
                while (goThroughTiles > 0)
                {
                    goThroughTiles -= 1;
                    if (flip)
                    {
                        flip = false;
                        if (temp.left != null)
                        {
                            azure.Add(temp.left);
                            temp = temp.left;
                        }
                    }
                    else
                    {
                        flip = true;
                        if (temp2.right != null)
                        {
                            azure.Add(temp2.right);
                            temp2 = temp2.right;
                        }
                    }
                }
                return azure;
        }
    }

    /// <summary>
    /// Returns new DamageDie instances in input order, with count, damageType, dieType and
    /// weaponType copied from each input. Any other field of DamageDie keeps its default value.
    /// </summary>
    public static List<DamageDie> DieConverter(DamageDie[] dies)
    {
        List<DamageDie> converted = new List<DamageDie>();
        foreach (DamageDie die in dies)
        {
            DamageDie copy = new DamageDie();
            copy.count = die.count;
            copy.damageType = die.damageType;
            copy.dieType = die.dieType;
            copy.weaponType = die.weaponType;
            converted.Add(copy);
        }
        return converted;
    }

    /// <summary>
    /// Same as the overload above, except every copy's count is replaced by forceCount. A three-die
    /// entry and a two-die entry both become one die of their own type when forceCount is 1.
    /// </summary>
    public static List<DamageDie> DieConverter(DamageDie[] dies, int forceCount)
    {
        List<DamageDie> converted = new List<DamageDie>();
        foreach (DamageDie die in dies)
        {
            DamageDie copy = new DamageDie();
            copy.count = forceCount;
            copy.damageType = die.damageType;
            copy.dieType = die.dieType;
            copy.weaponType = die.weaponType;
            converted.Add(copy);
        }
        return converted;
    }

    /// <summary>
    /// Compares the occupant's army faction with BattleTurnControl.currentFaction: Enemy needs a
    /// different faction, Friendly the same one, Unit accepts any, and every other kind returns
    /// false. Enemy and Friendly read targetTile.unit, so the tile must hold a unit.
    /// </summary>
    public static bool GetCorrectFaction(BattleTargetEnum fac, BattleTile targetTile)
    {
        switch (fac)
        {
            case BattleTargetEnum.Enemy:
                if (targetTile.unit.worldUnit.army.faction != BattleTurnControl.currentFaction)
                {
                    return true;
                }
                return false;
            case BattleTargetEnum.Friendly:
                if (targetTile.unit.worldUnit.army.faction == BattleTurnControl.currentFaction)
                {
                    return true;
                }
                return false;
            case BattleTargetEnum.Unit:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Waits 0.1 s, then casts BattleGlobal.currentSpell at the target and clears it. If it was
    /// cleared during the wait, nothing is cast.
    /// </summary>
    public static IEnumerator WaitForSpell(BattleTile target)
    {
        yield return new WaitForSeconds(0.1f);
        if (BattleGlobal.currentSpell != null)
        {
            BattleGlobal.currentSpell.Cast(target, null, false);
            BattleGlobal.currentSpell = null;
        }
    }

    /// <summary>
    /// Applies the queued removals in one pass and empties the queue. This lets code that walks
    /// currentOngoingEffects queue removals instead of changing that list while it iterates.
    /// </summary>
    public static void BattlefieldEffectRemover()
    {
        foreach (OngoingEffect effect in battlefieldEffectsToRemove)
        {
            BattleGlobal.currentOngoingEffects.Remove(effect);
        }
        battlefieldEffectsToRemove.Clear();
    }
    #endregion
    #region Spell application - tactical 
    /// <summary>
    /// Yields until all spell effects are finished (that's what activeEffectCounter is for). Remember to set spell action to 0 after casting.
    /// </summary>
    /// <returns>The applying all.</returns>
    public static IEnumerator ApplyVisual(VisualType type, BattleTile targetTile, TacticalSpell spell, bool isAbility = false, float waitTime = 0, bool applyLogical = true)
    {
        // Both flags drop before any visual exists. canContinue stays false until something sets
        // it back, and outside automatic combat ApplyLogical waits for that.
        canApplyDelayed = false;
        //cant continue until the visual effect ends.
        canContinue = false;
        SpellVisualEffect tempEffect = null;
        // Find returns null when no entry matches spellVisualID, which sends each case below into
        // its else branch and the defaultVisualID prefab.
        tempEffect = Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == spell.spellVisualID);

        switch (type)
        {
            case VisualType.Global:
                if (tempEffect != null)
                {
                    GameObject instantglobal = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    instantglobal.GetComponent<SpellVisualEffect>().target = targetTile;
                    // Global visuals are placed on tile [7, 7] whatever the target, and the lines
                    // below set their battleTarget to that tile's LogicPosition.
                    instantglobal.transform.position = new Vector3(BattleGlobal.tiles[7, 7].transform.position.x, BattleGlobal.tiles[7, 7].transform.position.y, BattleGlobal.tiles[7, 7].transform.position.z);
                    instantglobal.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    instantglobal.GetComponent<SpellVisualEffect>().canUpdate = true;
                    instantglobal.GetComponent<SpellVisualEffect>().battleTarget = BattleGlobal.tiles[7, 7].LogicPosition;
                }
                else
                {
                    GameObject instantglobal = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    instantglobal.GetComponent<SpellVisualEffect>().target = targetTile;
                    instantglobal.transform.position = new Vector3(BattleGlobal.tiles[7, 7].transform.position.x, BattleGlobal.tiles[7, 7].transform.position.y, BattleGlobal.tiles[7, 7].transform.position.z);
                    instantglobal.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    instantglobal.GetComponent<SpellVisualEffect>().canUpdate = true;
                    instantglobal.GetComponent<SpellVisualEffect>().battleTarget = BattleGlobal.tiles[7, 7].LogicPosition;
                }
                break;

            case VisualType.Projectile:
            case VisualType.ExplodingProjectile:
                // Abilities launch from the caster's position at the ground height sampled there.
                // Spells launch from a newly spawned portal at the map edge, with a 0.2 s pause
                // before the projectile is created.
                Vector3 projectileOrigin;
                if (isAbility)
                {
                    Vector3 user = BattleGlobal.abilityCaster.transform.position;
                    projectileOrigin = new Vector3(user.x, BattleGlobal.SampleHeight(user), user.z);
                }
                else
                {
                    projectileOrigin = Singleton<SpellManager>.Me.SpawnProjectilePortal();
                    yield return new WaitForSeconds(0.2f);
                }

                if (tempEffect != null)
                {
                    GameObject exploding = UnityEngine.Object.Instantiate(tempEffect.gameObject, projectileOrigin, Quaternion.identity) as GameObject;
                    // A spell-specific projectile aims at the tile itself for EmptyTile spells or
                    // when the tile has no unit, and at the unit's middle position otherwise.
                    if (spell.tacticalTarget == BattleTargetEnum.EmptyTile || targetTile.unit == null)
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.transform.position;
                    }
                    else
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                    }
                    exploding.GetComponent<SpellVisualEffect>().canUpdate = true;

                }
                else
                {
                    GameObject exploding = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject, projectileOrigin, Quaternion.identity) as GameObject;
                    // With the default prefab, Unit-targeted spells also aim at the tile rather
                    // than at the unit.
                    if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.EmptyTile || targetTile.unit == null)
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.transform.position;
                    }
                    else
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                    }
                    exploding.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;

            case VisualType.Instant:
                if (tempEffect != null)
                {
                    GameObject temp = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    temp.GetComponent<SpellVisualEffect>().target = targetTile;
                    // A spell-specific instant effect sits on the unit's middle position when the
                    // tile holds a unit; the default prefab below always sits on the tile.
                    if (targetTile.unit != null)
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                        temp.transform.position = targetTile.unit.GetMiddlePosition();
                    }
                    else
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.LogicPosition;
                        temp.transform.position = targetTile.transform.position;
                    }

                    temp.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                else
                {
                    GameObject temp = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.EmptyTile || targetTile.unit == null)
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.transform.position;
                    }
                    else
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                    }
                    temp.transform.position = targetTile.transform.position;
                    temp.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;
        }

        // waitTime delays the logic after the visual is spawned. With applyLogical false the
        // coroutine ends here and this call applies no effects.
        yield return new WaitForSeconds(waitTime);

        if (applyLogical)
        {
            // Yielding on the started coroutine makes this ApplyVisual finish only after
            // ApplyLogical does, so a caller that yields on ApplyVisual resumes once the effects
            // have resolved.
            yield return BattleGlobal.me.StartCoroutine(ApplyLogical(targetTile, spell, isAbility));
        }
    }

    /// <summary>
    /// Use this overload for instating spell visual on features.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="targetTile">Target tile.</param>
    /// <param name="spell">Spell.</param>
    /// <param name="feature">Feature.</param>
    public static IEnumerator ApplyVisual(VisualType type, BattleTile targetTile, TacticalSpell spell, GenericBattleFeature feature)
    {
        // Same flow as the overload above, except that projectiles start at the feature's position
        // and there is no waitTime. ApplyLogical is started without waiting, so this coroutine
        // ends at once and the logic always runs with isAbility false.
        canApplyDelayed = false;
        //cant continue until the visual effect ends.
        canContinue = false;
        SpellVisualEffect tempEffect = null;
        tempEffect = Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == spell.spellVisualID);

        switch (type)
        {
            case VisualType.Global:
                if (tempEffect != null)
                {
                    GameObject instantglobal = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    instantglobal.GetComponent<SpellVisualEffect>().target = targetTile;
                    instantglobal.transform.position = new Vector3(BattleGlobal.tiles[7, 7].transform.position.x, BattleGlobal.tiles[7, 7].transform.position.y, BattleGlobal.tiles[7, 7].transform.position.z);
                    instantglobal.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    instantglobal.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                else
                {
                    GameObject instantglobal = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    instantglobal.GetComponent<SpellVisualEffect>().target = targetTile;
                    instantglobal.transform.position = new Vector3(BattleGlobal.tiles[7, 7].transform.position.x, BattleGlobal.tiles[7, 7].transform.position.y, BattleGlobal.tiles[7, 7].transform.position.z);
                    instantglobal.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    instantglobal.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;

            case VisualType.Projectile:
            case VisualType.ExplodingProjectile:
                if (tempEffect != null)
                {
                    GameObject exploding = UnityEngine.Object.Instantiate(tempEffect.gameObject, feature.transform.position, Quaternion.identity) as GameObject;
                    if (spell.tacticalTarget != BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.EmptyTile || targetTile.unit == null)
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.transform.position;
                    }
                    else
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                    }
                    exploding.GetComponent<SpellVisualEffect>().canUpdate = true;

                }
                else
                {
                    GameObject exploding = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.EmptyTile || targetTile.unit == null)
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.transform.position;
                    }
                    else
                    {
                        exploding.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                    }
                    exploding.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;

            case VisualType.Instant:
                if (tempEffect != null)
                {
                    GameObject temp = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    temp.GetComponent<SpellVisualEffect>().target = targetTile;
                    if (targetTile.unit != null)
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                        temp.transform.position = targetTile.unit.GetMiddlePosition();
                    }
                    else
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.LogicPosition;
                        temp.transform.position = targetTile.transform.position;
                    }

                    temp.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                else
                {
                    GameObject temp = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    if (spell.tacticalTarget == BattleTargetEnum.Unit || spell.tacticalTarget == BattleTargetEnum.EmptyTile || targetTile.unit == null)
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.transform.position;
                    }
                    else
                    {
                        temp.GetComponent<SpellVisualEffect>().battleTarget = targetTile.unit.GetMiddlePosition();
                    }
                    temp.transform.position = targetTile.transform.position;
                    temp.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;
        }

        // Started but not yielded on, so whoever yields on this overload resumes while the effects
        // are still resolving.
        BattleGlobal.me.StartCoroutine(ApplyLogical(targetTile, spell));
        yield break;
    }

    /// <summary>
    /// Use this one, if there is no feature involved and targeting will hit sim.
    /// </summary>
    /// <returns>The logical.</returns>
    /// <param name="targetTile">Target tile.</param>
    /// <param name="spell">Spell.</param>
    public static IEnumerator ApplyLogical(BattleTile targetTile, TacticalSpell spell, bool isAbility = false)
    {
        // Resets each occupant's effectCounter. In manual combat, for spells with a saving throw,
        // it also logs the save and resistance results already stored on each tile.
        foreach (BattleTile tile in spell.potentialTargets)
        {
            if (tile.unit != null)
            {
                tile.unit.effectCounter = 0;
                if (spell.allowsSavingThrow && !Singleton<WorldCombatManager>.Me.automatic)
                {
                    BattleGlobal.combatLog.LogSavingThrowResults(tile.resolutionResults, tile.unit, spell.allowsSpellResistance, spell.allowsSavingThrow);
                }
            }
        }

        // Holds the effects back until canContinue is released; automatic combat does not wait.
        if (!Singleton<WorldCombatManager>.Me.automatic)
        {
            while (!canContinue)
            {
                yield return new WaitForSeconds(0.03f);
            }
        }

        // Every target tile, and its unit if there is one, gets an empty copy of the spell pushed
        // onto its list before the effects run. After the effects finish, these copies are checked
        // as the last entry of each list.
        foreach (BattleTile tile in spell.potentialTargets)
        {
            //only add spell to unit if it has any persisting effect
            tile.currentTacticalSpells.Add(spell.EmptyClone());
            if (tile.unit != null)
                tile.unit.currentTacticalSpells.Add(spell.EmptyClone());


            List<SpellEffect> tempList = new List<SpellEffect>();

            // Each tile gets its own clones of the effects. For an applyOnce effect, alreadyAdded
            // is set on the spell's own effect object the first time, and that mark persists
            // across later tiles and later casts of the same spell object.
            foreach (SpellEffect spellEffect in spell.effects)
            {
                if (spellEffect.applyOnce && !spellEffect.alreadyAdded)
                {
                    spellEffect.alreadyAdded = true;
                    tempList.Add(spellEffect.Clone());
                }
                else
                {

                    tempList.Add(spellEffect.Clone());
                }
            }

            foreach (SpellEffect ef in tempList)
            {
                //ongoing effects are applied once per turn
                //ongoing AOE effects are created separately.
                if (ef.GetType() != typeof(OngoingAreaDamageEffect) && ef.GetType() != typeof(OngoingEffect))
                {
                    // Abilities skip the legality check. A unit is affected when it matches the
                    // spell's target kind and holds no spell entries, or when at most one of its
                    // entries carries this spell's name. An empty tile is affected only by effects
                    // aimed at a single target.
                    if (isAbility)
                    {
                        if ((tile.unit != null && ((GetCorrectFaction(spell.tacticalTarget, tile) && tile.unit.currentTacticalSpells.Count == 0) || (tile.unit.currentTacticalSpells.Count > 0 && tile.unit.currentTacticalSpells.Where(a => a.spellName.Equals(spell.spellName)).ToList().Count <= 1))) || (tile.unit == null && ef.effectTarget == SpellEffectTarget.Single))
                        {
                            // Non-delayed ability effects call StartApplying and run without
                            // waiting. Delayed ones skip StartApplying and are waited on only when
                            // pauseExecution is set.
                            if (!ef.delayed)
                            {
                                ef.StartApplying();
                                Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                            }
                            else
                            {
                                if (spell.pauseExecution)
                                {
                                    yield return Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                                }
                                else
                                {
                                    Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Dispel effects bypass the legality check and are always waited on; every
                        // other effect needs GetTargetLegality to pass for this tile.
                        if (ef.GetType() == typeof(DispelEffect))
                        {
                            yield return Singleton<WorldCombatManager>.me.StartCoroutine(ef.Apply(tile));
                        }
                        else //we only allow repetition if can target same tile
                        {
                            if (spell.GetTargetLegality(tile, false, true))
                            {
                                if (!ef.delayed)
                                {
                                    ef.StartApplying();
                                    // pauseExecution makes each effect finish before the next one
                                    // starts. Without it, a tile's effects run side by side, and
                                    // the counter wait below still holds the next tile back.
                                    if (spell.pauseExecution)
                                    {
                                        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                                    }
                                    else
                                    {
                                        Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                                    }
                                }
                                else
                                {
                                    if (spell.pauseExecution)
                                    {
                                        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                                    }
                                    else
                                    {
                                        Singleton<WorldCombatManager>.Me.StartCoroutine(ef.Apply(tile));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Polls every 0.1 s for activeEffectCounter to fall to zero before moving to the next
            // tile. After 300 polls, about 30 s, it logs an error and ends the coroutine. That
            // skips the remaining tiles and the cleanup at the end, so BattleGlobal.currentSpell
            // and currentAbility stay set.
            int debugCounter2 = 0;
            while (activeEffectCounter > 0)
            {
                debugCounter2++;
                if (debugCounter2 > 300)
                {
                    Debug.LogError("Stuck while casting " + spell.spellName);
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            // Zeroed so that a leftover count cannot stall the next tile or the next cast.
            activeEffectCounter = 0;
            // The copy pushed for this tile is still its last entry, and it is removed here if it
            // holds no effects.
            if (tile.currentTacticalSpells[tile.currentTacticalSpells.Count - 1].effects.Count == 0)
            {
                tile.currentTacticalSpells.RemoveAt(tile.currentTacticalSpells.Count - 1);
            }
            else
            {
                // Unlocks an achievement when a player-controlled faction with no ability caster
                // set casts spell 288 on a target whose world unit id is 153 and the spell left
                // effects on the tile.
                if (BattleTurnControl.currentFaction.isControledByPlayer && BattleGlobal.abilityCaster == null && targetTile.Unit != null && targetTile.Unit.worldUnit.id == 153 && spell.id == 288)
                {
                    StatsAndAchievements.UnlockAchievement("HOLY_ELEMENTAL");
                }
            }
            // The unit's copy is popped when it is empty, and only then is spell.character added
            // to enchantmentsCharacter.
            if (tile.unit != null)
            {
                if (tile.unit.currentTacticalSpells.Count > 0)
                {
                    if (tile.unit.currentTacticalSpells[tile.unit.currentTacticalSpells.Count - 1].effects.Count == 0)
                    {
                        tile.unit.currentTacticalSpells.RemoveAt(tile.unit.currentTacticalSpells.Count - 1);
                        tile.unit.enchantmentsCharacter += spell.character;
                    }
                }
            }
        }

        // From here on delayed effects may apply. The loop below handles ongoing effects once, on
        // the aimed tile, rather than once for each target.
        canApplyDelayed = true;
        List<SpellEffect> tempList2 = new List<SpellEffect>();
        foreach (SpellEffect spellEffect in spell.effects)
        {
            tempList2.Add(spellEffect.Clone());
        }
        foreach (SpellEffect ef in tempList2)
        {
            // Each effect gets its own empty copy on the aimed tile, and the copy is popped right
            // after if it is still empty.
            targetTile.currentTacticalSpells.Add(spell.EmptyClone());

            if (ef.GetType() == typeof(OngoingAreaDamageEffect) || ef.GetType() == typeof(OngoingEffect))
            {
                // An ongoing effect records the aimed tile as originalTarget and starts two
                // coroutines on unitsMenager, Apply and ApplyEffect, neither of which is waited
                // on.
                ef.StartApplying();
                ((OngoingEffect)ef).originalTarget = targetTile;
                BattleGlobal.unitsMenager.StartCoroutine(((OngoingEffect)ef).Apply(targetTile));
                BattleGlobal.unitsMenager.StartCoroutine(((OngoingEffect)ef).ApplyEffect());
            }
            //if all effects inside tile were removed
            if (targetTile.currentTacticalSpells[targetTile.currentTacticalSpells.Count - 1].effects.Count == 0)
            {
                targetTile.currentTacticalSpells.RemoveAt(targetTile.currentTacticalSpells.Count - 1);
            }
        }

        // Only manual combat sets the AI's spellCast flag. Both modes then clear the current
        // spell, the current ability and currentlyApplyingSpell.
        if (!Singleton<WorldCombatManager>.Me.automatic)
        {
            BattleGlobal.ai.spellCast = true;
        }
        BattleGlobal.currentSpell = null;
        BattleGlobal.currentAbility = null;
        currentlyApplyingSpell = null;
    }

    /// <summary>
    /// Applies spell automatically.
    /// </summary>
    /// <param name="targetTile">Target tile.</param>
    /// <param name="spell">Spell.</param>
    /// <param name="isAbility">If set to <c>true</c> is ability.</param>
    public static void ApplyLogicalAuto(BattleTile targetTile, TacticalSpell spell, bool isAbility = false)
    {
        // Synchronous version of ApplyLogical for automatic combat. Each tile gets the same push,
        // apply and pop, but effects run at once through AutoApply, with no waits, no saving-throw
        // log, no Dispel special case, no ongoing-effect pass and no AI flag.
        foreach (BattleTile tile in spell.potentialTargets)
        {
            if (tile.unit != null)
            {
                tile.unit.effectCounter = 0;
            }
        }

        foreach (BattleTile tile in spell.potentialTargets)
        {
            //only add spell to unit if it has any persisting effect
            tile.currentTacticalSpells.Add(spell.EmptyClone());
            if (tile.unit != null)
                tile.unit.currentTacticalSpells.Add(spell.EmptyClone());


            List<SpellEffect> tempList = new List<SpellEffect>();

            foreach (SpellEffect spellEffect in spell.effects)
            {
                // Same applyOnce marking on the spell's own effect objects as in ApplyLogical.
                if (spellEffect.applyOnce && !spellEffect.alreadyAdded)
                {
                    spellEffect.alreadyAdded = true;
                    tempList.Add(spellEffect.Clone());
                }
                else
                {
                    tempList.Add(spellEffect.Clone());
                }
            }
            foreach (SpellEffect ef in tempList)
            {
                //ongoing effects are applied once per turn
                //ongoing AOE effects are created separately.
                if (ef.GetType() != typeof(OngoingAreaDamageEffect) && ef.GetType() != typeof(OngoingEffect))
                {
                    if (isAbility)
                    {
                        // Same ability rule as in ApplyLogical: match the target kind with no
                        // entries, hold at most one entry of this name, or be an empty tile hit by
                        // a single-target effect.
                        if ((tile.unit != null && ((GetCorrectFaction(spell.tacticalTarget, tile) && tile.unit.currentTacticalSpells.Count == 0) || (tile.unit.currentTacticalSpells.Count > 0 && tile.unit.currentTacticalSpells.Where(a => a.spellName.Equals(spell.spellName)).ToList().Count <= 1))) || (tile.unit == null && ef.effectTarget == SpellEffectTarget.Single))
                        {
                            ef.AutoApply(tile);
                        }
                    }
                    else
                    {
                        if (spell.GetTargetLegality(tile, false, true))
                        {
                            ef.AutoApply(tile);
                        }
                    }
                }
            }

            // Empty copies are popped, the achievement is checked and enchantmentsCharacter is
            // updated exactly as in ApplyLogical.
            if (tile.currentTacticalSpells[tile.currentTacticalSpells.Count - 1].effects.Count == 0)
            {
                tile.currentTacticalSpells.RemoveAt(tile.currentTacticalSpells.Count - 1);
            }
            else
            {
                if (BattleTurnControl.currentFaction.isControledByPlayer && BattleGlobal.abilityCaster == null && targetTile.Unit != null && targetTile.Unit.worldUnit.id == 153 && spell.id == 288)
                {
                    StatsAndAchievements.UnlockAchievement("HOLY_ELEMENTAL");
                }
            }
            if (tile.unit != null)
            {
                if (tile.unit.currentTacticalSpells.Count > 0)
                {
                    if (tile.unit.currentTacticalSpells[tile.unit.currentTacticalSpells.Count - 1].effects.Count == 0)
                    {
                        tile.unit.currentTacticalSpells.RemoveAt(tile.unit.currentTacticalSpells.Count - 1);
                        tile.unit.enchantmentsCharacter += spell.character;
                    }
                }
            }
        }

        BattleGlobal.currentSpell = null;
        BattleGlobal.currentAbility = null;
        currentlyApplyingSpell = null;
    }
    #endregion
    #region Spell application - global
    public static IEnumerator ApplyVisual(VisualType type, WorldTileData targetTile, GeneralSpell spell)
    {
        // Without a tile patch no visual is made and canContinue is released at once. This
        // overload never sets canContinue false itself.
        if (targetTile.GetTilePatch() == null)
        {
            canContinue = true;
            yield break;
        }
        SpellVisualEffect tempEffect = null;

        tempEffect = Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == spell.spellVisualID);

        switch (type)
        {
            case VisualType.Global:
                if (tempEffect != null)
                {
                    GameObject instantglobal = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    // Global visuals are placed at the tile's DisplayPosition, which also serves
                    // as their worldTarget.
                    instantglobal.GetComponent<SpellVisualEffect>().worldTarget = targetTile.DisplayPosition;
                    instantglobal.transform.position = targetTile.DisplayPosition;
                    instantglobal.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    instantglobal.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                else
                {
                    GameObject instantglobal = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    instantglobal.GetComponent<SpellVisualEffect>().worldTarget = targetTile.DisplayPosition;
                    instantglobal.transform.position = targetTile.DisplayPosition;
                    instantglobal.transform.localRotation = new Quaternion(0, 0, 0, 0);
                    instantglobal.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;

            case VisualType.Projectile:
            case VisualType.ExplodingProjectile:
                if (tempEffect != null)
                {
                    GameObject exploding = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    exploding.GetComponent<SpellVisualEffect>().worldTarget = targetTile.DisplayPosition;
                    // Projectiles start 5 units along each axis from the tile's DisplayPosition,
                    // with worldTarget set to that position.
                    exploding.transform.position = new Vector3(targetTile.DisplayPosition.x + 5, targetTile.DisplayPosition.y + 5, targetTile.DisplayPosition.z + 5);
                    exploding.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                else
                {
                    GameObject exploding = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    exploding.GetComponent<SpellVisualEffect>().worldTarget = targetTile.DisplayPosition;
                    exploding.transform.position = new Vector3(targetTile.DisplayPosition.x + 5, targetTile.DisplayPosition.y + 5, targetTile.DisplayPosition.z + 5);
                    exploding.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                break;

            case VisualType.Instant:
                // A spell-specific instant effect needs the tile's GameObject. It is parented at
                // local zero under the world feature when the tile has one, else under the tile.
                // Otherwise the default prefab is placed, unparented, at the tile's Position.
                if (tempEffect != null && targetTile.tileGO != null)
                {
                    GameObject temp = UnityEngine.Object.Instantiate(tempEffect.gameObject) as GameObject;
                    temp.GetComponent<SpellVisualEffect>().worldTileTarget = targetTile;
                    if (targetTile.worldFeature != null)
                    {
                        temp.transform.parent = targetTile.worldFeature.transform;
                        temp.transform.localPosition = Vector3.zero;

                    }
                    else
                    {
                        temp.transform.parent = targetTile.tileGO.transform;
                        temp.transform.localPosition = Vector3.zero;
                    }
                    temp.GetComponent<SpellVisualEffect>().worldTarget = targetTile.DisplayPosition;
                    temp.GetComponent<SpellVisualEffect>().canUpdate = true;
                }
                else
                {
                    GameObject temp = UnityEngine.Object.Instantiate(Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == defaultVisualID).gameObject) as GameObject;
                    temp.GetComponent<SpellVisualEffect>().worldTarget = targetTile.DisplayPosition;
                    temp.transform.position = targetTile.Position;
                    temp.GetComponent<SpellVisualEffect>().canUpdate = true;
                }

                break;

            // Visual types not handled above create nothing and release canContinue at once.
            default:
                canContinue = true;
                break;
        }
    }
    #endregion
    #region General Tactical Spell functions
    /// <summary>
    /// Shows the damage roll above the unit, blue for Cold and red for Fire. Other damage types,
    /// and units without hudText, show nothing.
    /// </summary>
    public static void DrawSpellDamage(SingleDamageResult res, BattleUnit unit)
    {
        if (unit.hudText != null)
        {
            HUDText hud = unit.hudText;
            switch (res.damageType)
            {
                case DamageType.Cold:
                    hud.Add(res.damageRoll, Color.blue, 0.2f);
                    break;

                case DamageType.Fire:
                    hud.Add(res.damageRoll, Color.red, 0.2f);
                    break;
            }
        }
    }

    public static void DrawSpellDamage(int damage, BattleUnit unit)
    {
    }

    /// <summary>
    /// Gets the neccesary distance modifier for overland casting.
    /// </summary>
    /// <returns>The distance modifier.</returns>
    public static float GetDistanceModifier(WorldFaction faction)
    {
        // Multiplier on casting cost from the caster's distance to its city; custom battles always
        // return 1. faction must be a WorldSorcererLord, because the casts below are dereferenced
        // directly.
        if (BattleGlobal.isCustomBattle)
        {
            return 1;
        }

        if ((faction as WorldSorcererLord).flags[1] > 0)
        {
            //if citadel than doesnt matter
            return 1;
        }

        int distance = 0;

        // The distance is the attacker's or defender's stored city distance, or -1 when that side
        // is not on the correct plane.
        if (faction == BattleTurnControl.attackerFaction)
        {
            if (BattleGlobal.attackerOnCorrectPlane)
            {
                distance = BattleGlobal.attackerCityDistance;
            }
            else
            {
                distance = -1;
            }
        }
        else
        {
            if (BattleGlobal.defenderOnCorrectPlane)
            {
                distance = BattleGlobal.defenderCityDistance;
            }
            else
            {
                distance = -1;
            }
        }
        //AI indicator
        if (distance < 0) return 3f;
        //local battle
        if (distance <= 30) return 1f;

        // Each started step of 5 tiles beyond 30 adds multiplier, and the result is capped at 3.
        // So distance 33 gives 1 + 1 * 0.5 = 1.5, 40 gives 2.0, 50 gives 3.0, and anything farther
        // stays at 3. Battlecaster shrinks each step by disciplineBattlecasterDiscount.
        float multiplier = 0.5f;
        if ((faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Battlecaster))
        {
            multiplier *= 1 - Constants.DisciplineConsts.disciplineBattlecasterDiscount;
        }
        //every 5 x distant tiles modifier goes base 150% 200% 250% 300%.
        //so from 150% to 230% you will be ok, 235% to 265% will yield some chance of failure,
        //from 265% will be no chance, 290% you have 1 on 20 chance of success.
        //this kind of balances UW and Sky (150 distance)
        //two cities in immediate neighbourhood will require from 230% to 265% modifier, which means little chance of failure 
        float returnValue = 1 + (Mathf.Ceil((distance - 30) / 5f)) * multiplier;
        if (returnValue > 3)
        {
            returnValue = 3;
        }

        return returnValue;
    }

    public static int GetModifiedSpellCastingCost(int castingCost)
    {
        // Scales castingCost by the distance modifier of BattleTurnControl.currentFaction, which
        // must be a WorldSorcererLord; Channeler also multiplies by 1 -
        // disciplineChannelerDiscount. The (int) cast truncates, so cost 15 at modifier 1.5 gives
        // 22.5 and returns 22.
        int result = 0;
        if ((BattleTurnControl.currentFaction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Channeler))
        {
            result = (int)(castingCost * GetDistanceModifier(BattleTurnControl.currentFaction) *(1 - Constants.DisciplineConsts.disciplineChannelerDiscount));
        }
        else
        {
            result = (int)(castingCost * GetDistanceModifier(BattleTurnControl.currentFaction));
        }
        return result;
    }

    public static Dictionary<int, TacticalSpell> GetTacticalSpells()
    {
        // Builds an id-keyed map of clones from spellsAndAbilities. On a duplicate id the first
        // entry wins and the later one is only logged.
        Dictionary<int, TacticalSpell> temp = new Dictionary<int, TacticalSpell>();
        foreach (TacticalSpell spell in spellsAndAbilities.tacticalSpells)
        {
            if (temp.ContainsKey(spell.id))
            {
                Debug.Log(spell.id+" "+ spell.spellName + " previous: "+ temp[spell.id].spellName);
                continue;
            }
            temp.Add(spell.id, spell.Clone());
        }
        return temp;
    }

    public static Dictionary<int, StrategicSpell> GetStrategicSpells()
    {
        Dictionary<int, StrategicSpell> temp = new Dictionary<int, StrategicSpell>();
        foreach (StrategicSpell spell in spellsAndAbilities.strategicSpells)
        {
            if (temp.ContainsKey(spell.id))
            {
                Debug.Log(spell.id + " " + spell.spellName + " previous: " + temp[spell.id].spellName);
                continue;
            }
            temp.Add(spell.id, spell.Clone());
        }
        return temp;
    }

    public static Dictionary<int, TacticalAbility> GetTacticalAbilities()
    {
        // Same first-wins rule as GetTacticalSpells, keyed on ID; GetStrategicAbilities below does
        // the same for strategic abilities.
        Dictionary<int, TacticalAbility> temp = new Dictionary<int, TacticalAbility>();
        foreach (TacticalAbility spell in spellsAndAbilities.tacticalAbilities)
        {
            if (temp.ContainsKey(spell.ID))
            {
                Debug.Log(spell.name);
                continue;
            }
            temp.Add(spell.ID, spell.Clone());
        }
        return temp;
    }

    public static Dictionary<int, StrategicAbility> GetStrategicAbilities()
    {
        Dictionary<int, StrategicAbility> temp = new Dictionary<int, StrategicAbility>();
        foreach (StrategicAbility spell in spellsAndAbilities.strategicAbilities)
        {
            if (temp.ContainsKey(spell.ID))
            {
                Debug.Log(spell.ID);
                continue;
            }
            temp.Add(spell.ID, spell.Clone());
        }
        return temp;
    }
    /// <summary>
    /// Determines whether this target has requested special abilities.
    /// </summary>
    /// <returns><c>true</c> if this instance has special restriction the specified restrictions target; otherwise, <c>false</c>.</returns>
    /// <param name="restrictions">Restrictions.</param>
    /// <param name="target">Target.</param>
    public static bool GetSpecialRestriction(abilityRestriction[] restrictions, D20Stats target)
    {
        // No restrictions, or an empty array, passes. Include needs every listed ability and
        // Exclude forbids every listed one; a single failing restriction makes the result false,
        // and the default option adds nothing. For example, Include [A, B] fails on a target with
        // only A, while Exclude [C] passes on that target.
        if (restrictions == null) return true;
        bool returnValue = true;
        
        if (restrictions != null)
        {
            foreach (abilityRestriction restriction in restrictions)
            {
                switch (restriction.option)
                {
                    case specialRestrictionSwitch.@default:
                        break;
                    case specialRestrictionSwitch.Include:
                        foreach (SpecialAbility requiredAbility in restriction.condition)
                        {
                            if (!target.HasAbility(requiredAbility))
                            {
                                returnValue = false;
                            }
                        }
                        break;
                    case specialRestrictionSwitch.Exclude:
                        foreach (SpecialAbility requiredAbility in restriction.condition)
                        {
                            if (target.HasAbility(requiredAbility))
                            {
                                returnValue = false;
                            }
                        }
                        break;
                }
            }
        }

        return returnValue;
    }
    #endregion
    #region Strategic Spells
    /// <summary>
    /// Removes all spells from specified unit.
    /// </summary>
    /// <param name="unit">Unit.</param>
    public static void RemoveAllSpellsFromUnit(WorldUnitData unit)
    {
        // Detaches the unit from every default strategic spell. Shared unit-enchantment containers
        // drop the unit from managedSpells, and a container left with no units is flagged killMe
        // and collected for the loop below.
        List<GlobalUnitEnchantmentContainer> containers = new List<GlobalUnitEnchantmentContainer>();
        foreach (StrategicSpell spell in unit.defaultStrategicSpells)
        {
            if (spell.container.GetType() == typeof(GlobalUnitEnchantmentContainer))
            {
                (spell.container as GlobalUnitEnchantmentContainer).managedSpells.Remove(unit);
                if ((spell.container as GlobalUnitEnchantmentContainer).managedSpells.Count == 0)
                {
                    spell.container.killMe = true;
                    containers.Add(spell.container as GlobalUnitEnchantmentContainer);
                }
            }

            spell.RemoveSpell(unit);
        }

        // Walks the collected containers from last to first. Each is removed from its owner's
        // globalUnitEnchantments when listed there, otherwise from temporaryUnitEnchantments.
        for (int i = containers.Count; i > 0; i--)
        {
            if (containers[i - 1].owner.globalUnitEnchantments.Contains(containers[i - 1]))
            {
                containers[i - 1].owner.globalUnitEnchantments.Remove(containers[i - 1]);
            }
            else
            {
                containers[i - 1].owner.temporaryUnitEnchantments.Remove(containers[i - 1]);
            }
        }
    }
    #endregion
    #region Tactical Spells
    /// <summary>
    /// Removes all spell because of banishment, destruction or something similar.
    /// </summary>
    /// <param name="u">U.</param>
    public static IEnumerator RemoveAllSpellsFromUnit(BattleUnit u)
    {
        // Walks the unit's spells from the last index down, so removals at the end do not shift
        // entries not yet visited. After each removal coroutine, the entry is taken out only if
        // the list is still long enough, since the removal itself may already have shortened it.
        int x = u.currentTacticalSpells.Count-1;
        while (x >= 0)
        {
            u.currentTacticalSpells[x].RemoveSpell(u);
            yield return BattleGlobal.unitsMenager.StartCoroutine(u.currentTacticalSpells[x].RemoveSpell(u));
            if (u.currentTacticalSpells.Count > x)
            {
                u.currentTacticalSpells.RemoveAt(x);
            }
            --x;
        }
    }
    #endregion
    #region ValidateTiles
    public static bool FindEmptyTileForArmy(WorldTileData tile, out WorldTileData foundTile)
    {
        // Checks the neighbours in shuffled order so repeated calls do not always pick the same
        // side, and returns the first with no army in foundTile. When every neighbour holds an
        // army, foundTile is null and the result is false.
        List<WorldTileData> tileList = tile.Neighbours8.ToList();
        tileList.Shuffle();

        foreach (WorldTileData t in tileList)
        {
            if (t.army == null)
            {
                foundTile = t;
                return true;
            }
        }

        foundTile = null;
        return false;
    }
    #endregion
    #region Validate Unit
    public static IEnumerator RestoreVisualStatus()
    {
        // Waits one second before visuals are switched back on.
        yield return new WaitForSeconds(1.0f);
        ignoreVisuals = false;
        yield break;
    }

    /// <summary>
    /// Checks the flag logic for units - if resistance was sucessful than unit should not be targeted.
    /// </summary>
    /// <returns><c>true</c>, if resolution was checked, <c>false</c> otherwise.</returns>
    /// <param name="unit">Unit.</param>
    /// <param name="res">Res.</param>
    /// <param name="savingEffet">Sacred effect.</param>
    public static bool CheckResolution(BattleUnit unit, SpellResolutionResults res, SavingThrowEffect savingEffet)
    {
        // Decides whether a battle unit is affected once its save and resistance rolls are known.
        // A positive localFlags[10] ends the check before anything else.
        if (unit.Stats.localFlags[10] > 0)
        {
            //unit is immune to spells
            return false;
        }
        // A successful Reflex save against a half-damage effect becomes a full miss for a unit
        // with Evasion or Improved Evasion.
        if (savingEffet == SavingThrowEffect.HalfDamage && res.savingThrow == SavingThrowEnum.Reflex && res.Saved)
        {
            if (unit.Stats.HasAbility(SpecialAbility.Evasion) || unit.Stats.HasAbility(SpecialAbility.ImprovedEvasion))
            {
                //unit wasnt hit at all because of evasion
                return false;
            }
        }
        // Improved Evasion turns a failed Reflex save against a half-damage effect into a success
        // by setting res.Saved.
        if (savingEffet == SavingThrowEffect.HalfDamage && !res.Saved && res.savingThrow == SavingThrowEnum.Reflex && unit.Stats.HasAbility(SpecialAbility.ImprovedEvasion))
        {
            res.Saved = true;
        }

        // For units alive on the casting faction's side, resisted or negated spells miss, and
        // immunity blocks the spell unless Illusion is its only descriptor. An immune ally is
        // still hit by a spell whose descriptors are just [Illusion], but not by one that has
        // Illusion plus any other descriptor.
        if ((BattleTurnControl.currentFaction == BattleTurnControl.defenderFaction && BattleUnitsMenager.DefenderAliveUnits.Contains(unit)) || (BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction && BattleUnitsMenager.AttackerAliveUnits.Contains(unit)))
        {
            if (res.Resisted)
            {
                return false;
            }

            if (res.Saved && savingEffet == SavingThrowEffect.Negate)
            {
                return false;
            }


            if (!res.Immune)
            {
                return true;
            }

            if (res.spellInfo.descriptors.Length == 1 && res.spellInfo.descriptors.Contains(descriptorType.Illusion))
            {
                return true;
            }

            return false;
        }
        else
        {
            // For every other unit, immunity, resistance or a negating save makes the spell miss;
            // otherwise it hits.
            if (res.Immune)
            {
                return false;
            }
            if (res.Resisted)
            {
                return false;
            }
            if (res.Saved && savingEffet == SavingThrowEffect.Negate)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Checks the resolution for WorldUnitData
    /// </summary>
    /// <returns><c>true</c>, if resolution was checked, <c>false</c> otherwise.</returns>
    /// <param name="unit">Unit.</param>
    /// <param name="res">Res.</param>
    /// <param name="savingEffet">Saving effet.</param>
    public static bool CheckResolution(WorldUnitData unit, SpellResolutionResults res, SavingThrowEffect savingEffet)
    {
        // A unit counts as friendly when it belongs to any army of
        // WorldTurnManager.currentFaction. Friendly units ignore resistance and saves and are
        // blocked only by immunity, with the same sole-Illusion exception as the battle version;
        // others are blocked by immunity, resistance or a negating save.
        bool isFriendly = false;
        foreach (WorldArmyData army in WorldTurnManager.currentFaction.armies)
        {
            if (army.units.Contains(unit))
            {
                isFriendly = true;
                break;
            }
        }

        if (isFriendly)
        {
            if (!res.Immune)
            {
                return true;
            }

            if (res.spellInfo.descriptors.Length == 1 && res.spellInfo.descriptors.Contains(descriptorType.Illusion))
            {
                return true;
            }

            return false;
        }
        else
        {
            if (res.Immune)
            {
                return false;
            }
            if (res.Resisted)
            {
                return false;
            }
            if (res.Saved && savingEffet == SavingThrowEffect.Negate)
            {
                return false;
            }
            return true;
        }
    }
    #endregion

    /// <summary>
    /// Cap on the research list built by LoadSpellToResearch; spells already queued count toward
    /// it.
    /// </summary>
    private int maxSpellsToResearch = 8;


    #region Spell Names
    /// <summary>
    /// Spawns an anchor under the tile and a HUD text that follows it, then shows the localized
    /// spell name in cyan. It looks up scene objects named Camera and HUD root by name on each
    /// call, so both must exist.
    /// </summary>
    public void ShowSpellName(BattleTile tile, string spellName)
    {
        GameObject target = UnityEngine.Object.Instantiate(spellNameHUDTarget) as GameObject;
        target.transform.parent = tile.gameObject.transform;
        // The anchor's height comes from BattleGlobal.SampleHeight at its own world position, and
        // its scale is reset to one under the tile.
        target.transform.localPosition = new Vector3(0, BattleGlobal.SampleHeight(target.transform.position), 0);
        target.transform.localScale = Vector3.one;

        GameObject hudText = UnityEngine.Object.Instantiate(spellNameHUD) as GameObject;
        hudText.GetComponent<UIFollowTarget>().target = target.transform;
        hudText.GetComponent<UIFollowTarget>().enabled = true;
        hudText.GetComponent<UIFollowTarget>().uiCamera = GameObject.Find("Camera").GetComponent<Camera>();
        hudText.GetComponent<UIFollowTarget>().gameCamera = CameraControl.perspectiveCamera;
        hudText.transform.parent = GameObject.Find("HUD root").transform;
        hudText.transform.localPosition = Vector3.zero;
        hudText.transform.position = Vector3.zero;

        hudText.transform.localScale = new Vector3(20f, 20f, 1);
        hudText.GetComponent<HUDText>().Add(Localization.Localize(spellName), Color.cyan, .4f);

    }

    /// <summary>
    /// Same placement as ShowSpellName, but shows the localized spellFailed text formatted with the
    /// spell name, in red, and sets no gameCamera on the follower.
    /// </summary>
    public void SpellFailed(BattleTile tile, string spellName)
    {
        GameObject target = UnityEngine.Object.Instantiate(spellNameHUDTarget) as GameObject;
        target.transform.parent = tile.gameObject.transform;
        target.transform.localPosition = new Vector3(0, BattleGlobal.SampleHeight(target.transform.position), 0);
        target.transform.localScale = Vector3.one;

        GameObject hudText = UnityEngine.Object.Instantiate(spellNameHUD) as GameObject;
        hudText.GetComponent<UIFollowTarget>().target = target.transform;
        hudText.GetComponent<UIFollowTarget>().enabled = true;
        hudText.GetComponent<UIFollowTarget>().uiCamera = GameObject.Find("Camera").GetComponent<Camera>();
        hudText.transform.parent = GameObject.Find("HUD root").transform;
        hudText.transform.localPosition = Vector3.zero;
        hudText.transform.position = Vector3.zero;

        hudText.transform.localScale = new Vector3(20f, 20f, 1);
        hudText.GetComponent<HUDText>().Add(string.Format(Localization.Localize("spellFailed"), Localization.Localize(spellName)), Color.red, .4f);
    }
    #endregion
    #region Projectiles
    /// <summary>
    /// Spawns the projectile portal (only for tactical)
    /// </summary>
    /// <returns>The projectile portal.</returns>
    public Vector3 SpawnProjectilePortal()
    {
        Vector3 position;
        // Picks a random column from 0 to mapWidth - 1. Attacker spells open on row 0 and defender
        // spells on the last row, 1.5 above the sampled ground. Column and row are used directly
        // as world x and z, and the position is returned as the projectile's start.
        int offset = UnityEngine.Random.Range(0, BattleGlobal.mapWidth);
        //top lane
        if (BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction)
        {
            position = new Vector3(offset, BattleGlobal.SampleHeight(BattleGlobal.tiles[offset, 0].LogicPosition)+1.5f, 0);
        }
        //bottom lane
        else
        {
            position = new Vector3(offset, BattleGlobal.SampleHeight(BattleGlobal.tiles[offset, BattleGlobal.mapHeight - 1].LogicPosition)+1.5f, BattleGlobal.mapHeight - 1);
        }

        UnityEngine.Object.Instantiate(projectilePortal, position, Quaternion.identity);
        return position;
    }
    #endregion
    #region AI Strategic Spellcasting
    public int[] GetTierChances(int researchedSpellPoints)
    {
        // Weights for tiers 1 to 9 sit at indices 1 to 9, and index 0 is unused. Every band sums
        // to 100, matching the 1 to 100 roll, and more researched spells shift weight upward:
        // under 4 it is 90, 9 and 1 for tiers 1 to 3, while above 130 tier 9 alone gets 21.
        // Negative input falls into the first band.
        int[] tierChances = new int[10];
        //starting values
        if (researchedSpellPoints < 4)
        {
            tierChances[1] = 90;
            tierChances[2] = 9;
            tierChances[3] = 1;
            tierChances[4] = 0;
            tierChances[5] = 0;
            tierChances[6] = 0;
            tierChances[7] = 0;
            tierChances[8] = 0;
            tierChances[9] = 0;
        }
        else if (researchedSpellPoints >= 4 && researchedSpellPoints <= 8)
        {
            tierChances[1] = 65;
            tierChances[2] = 28;
            tierChances[3] = 5;
            tierChances[4] = 2;
            tierChances[5] = 0;
            tierChances[6] = 0;
            tierChances[7] = 0;
            tierChances[8] = 0;
            tierChances[9] = 0;
        }
        else if (researchedSpellPoints >= 9 && researchedSpellPoints <= 15)
        {
            tierChances[1] = 40;
            tierChances[2] = 30;
            tierChances[3] = 20;
            tierChances[4] = 8;
            tierChances[5] = 2;
            tierChances[6] = 0;
            tierChances[7] = 0;
            tierChances[8] = 0;
            tierChances[9] = 0;
        }
        else if (researchedSpellPoints >= 16 && researchedSpellPoints <= 25)
        {
            tierChances[1] = 20;
            tierChances[2] = 30;
            tierChances[3] = 25;
            tierChances[4] = 15;
            tierChances[5] = 8;
            tierChances[6] = 2;
            tierChances[7] = 0;
            tierChances[8] = 0;
            tierChances[9] = 0;
        }
        else if (researchedSpellPoints >= 26 && researchedSpellPoints <= 40)
        {
            tierChances[1] = 5;
            tierChances[2] = 20;
            tierChances[3] = 25;
            tierChances[4] = 25;
            tierChances[5] = 15;
            tierChances[6] = 8;
            tierChances[7] = 2;
            tierChances[8] = 0;
            tierChances[9] = 0;
        }
        else if (researchedSpellPoints >= 41 && researchedSpellPoints <= 60)
        {
            tierChances[1] = 1;
            tierChances[2] = 10;
            tierChances[3] = 15;
            tierChances[4] = 25;
            tierChances[5] = 25;
            tierChances[6] = 15;
            tierChances[7] = 8;
            tierChances[8] = 1;
            tierChances[9] = 0;
        }
        else if (researchedSpellPoints >= 61 && researchedSpellPoints <= 85)
        {
            tierChances[1] = 1;
            tierChances[2] = 1;
            tierChances[3] = 5;
            tierChances[4] = 15;
            tierChances[5] = 30;
            tierChances[6] = 25;
            tierChances[7] = 15;
            tierChances[8] = 7;
            tierChances[9] = 1;
        }
        else if (researchedSpellPoints >= 86 && researchedSpellPoints <= 110)
        {
            tierChances[1] = 1;
            tierChances[2] = 1;
            tierChances[3] = 1;
            tierChances[4] = 5;
            tierChances[5] = 20;
            tierChances[6] = 25;
            tierChances[7] = 25;
            tierChances[8] = 15;
            tierChances[9] = 7;
        }
        else if (researchedSpellPoints >= 111 && researchedSpellPoints <= 130)
        {
            tierChances[1] = 1;
            tierChances[2] = 1;
            tierChances[3] = 1;
            tierChances[4] = 1;
            tierChances[5] = 15;
            tierChances[6] = 20;
            tierChances[7] = 25;
            tierChances[8] = 25;
            tierChances[9] = 11;
        }
        else if (researchedSpellPoints > 130)
        {
            tierChances[1] = 1;
            tierChances[2] = 1;
            tierChances[3] = 1;
            tierChances[4] = 1;
            tierChances[5] = 5;
            tierChances[6] = 20;
            tierChances[7] = 25;
            tierChances[8] = 25;
            tierChances[9] = 21;
        }
        return tierChances;
    }
    #endregion

    #region AI Strategic spellcasting if banished
    public void AIStrategicCast(WorldSorcererLord caster)
    {
        //Banished stuff
        if (caster.banished && caster.cities.Count > 0)
        {
            // A banished caster with cities casts its stored spell with id 390 on a random city
            // and does nothing else this call.
            StrategicSpell banishSpell = caster.storedSpells.Find(a => a.id == 390);
            if (banishSpell != null)
            {
                // The city list is copied before shuffling so that caster.cities keeps its order.
                List<WFCity> chosenCity = new List<WFCity>(caster.cities);
                chosenCity.Shuffle();

                StartCoroutine(banishSpell.Cast(chosenCity[0]));
                return;
            }

        }

        // Otherwise nothing happens when there are no stored spells, or when the faction whose
        // turn it is has under 100 mana crystals; past that, the casting is left to
        // WorldGlobal.spellAI.
        if (caster.storedSpells.Count == 0) return;
        List<StrategicSpell> spells = new List<StrategicSpell>(caster.storedSpells);
        spells.Shuffle();

        bool spellsCasted = false;

        
        if ((WorldTurnManager.currentFaction as WorldSorcererLord).manaCrystals < 100)
        {
            return;
        }

        WorldGlobal.spellAI.StoredAISpellcasting();
    }
    #endregion
    #region Spell helpers
    /// <summary>
    /// Returns true for any spell, caster and target.
    /// </summary>
    public static bool CheckSpellDiplomacy(StrategicSpell spell, WorldSorcererLord caster, WorldFaction target)
    {
        return true;
    }
    /// <summary>
    /// Get a tactical spell ot tier and spellCircle.
    /// </summary>
    public static List<int> GetRandomSpellsForHero(D20Stats hero, int max = 1000)
    {
        // Collects ids of tactical spells the hero could know. For each circle ability the hero
        // holds, it takes every spell of that circle with a tier up to hero.level from
        // tacticalSpellDictionary. Heroes without the Caster ability get an empty list.
        List<int> temp = new List<int>();
        List<int> result = new List<int>();

        if (!hero.specialAbilites.Contains(SpecialAbility.Caster))
        {
            return temp;
        }

        if (hero.HasAbility(SpecialAbility.FireCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.FIRE,hero.level));
        }

        if (hero.HasAbility(SpecialAbility.WaterCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.WATER, hero.level));
        }

        if (hero.HasAbility(SpecialAbility.AirCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.AIR, hero.level));
        }
        if (hero.HasAbility(SpecialAbility.EarthCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.EARTH, hero.level));
        }

        if (hero.HasAbility(SpecialAbility.LifeCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.LIFE, hero.level));
        }

        if (hero.HasAbility(SpecialAbility.DeathCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.DEATH, hero.level));
        }

        if (hero.HasAbility(SpecialAbility.DestructionCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.DESTRUCTION, hero.level));
        }

        if (hero.HasAbility(SpecialAbility.BiomancyCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.BIOMANCY, hero.level));
        }

        if (hero.HasAbility(SpecialAbility.ProtectionCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.PROTECTION, hero.level));
        }
        if (hero.HasAbility(SpecialAbility.AugmentationCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.AUGMENTATION, hero.level));
        }
        if (hero.HasAbility(SpecialAbility.MentalismCircle))
        {
            temp.AddRange(GetSpellsOfCircleAndTier(SpellCircle.MENTALISM, hero.level));
        }

        // Spells the hero already knows are removed, and a spell listed under several circles is
        // counted once.
        temp = temp.Where(a => !hero.tacticalSpells.Contains(a)).Distinct().ToList<int>();
        // If max is above 100 (the default 1000 included) or at least the candidate count, every
        // candidate is returned. Otherwise max distinct ids are drawn at random, so 10 candidates
        // and max 3 give 3, and a max of 0 or less yields an empty list.
        if (max > 100)
        {
            return temp;
        }

        if (max >= temp.Count) return temp;

        while (result.Count < max)
        {
            temp.Shuffle();
            result.Add(temp[0]);
            temp.RemoveAt(0);
        }

        return result;
    }
    /// <summary>
    /// Gets the spells of circle and tier.
    /// </summary>
    /// <returns>The spells of circle and tier.</returns>
    /// <param name="circle">Circle.</param>
    /// <param name="tier">Tier.</param>
    public static List<int> GetSpellsOfCircleAndTier(SpellCircle circle, int tier)
    {
        // tier is a ceiling: every spell that lists the circle at that tier or lower is returned,
        // ids of 1000 or more included.
        List<int> returnValue = new List<int>();
        foreach (KeyValuePair<int, TacticalSpell> pair in tacticalSpellDictionary)
        {
            if (pair.Value.spellCircles.Contains(circle) && pair.Value.tier <= tier)
            {
                returnValue.Add(pair.Key);
            }
        }

        return returnValue;
    }
    /// <summary>
    /// Gets the tactical spell DC.
    /// </summary>
    /// <returns>The tactical spell DC.</returns>
    public static int GetTacticalSpellDC(GeneralSpell spell, WorldSorcererLord lord = null, D20Stats caster = null)
    {
        // Adds the spell's tier, dcBonus and spellDC to baseSpellDC; spell must be a TacticalSpell
        // or the cast throws. A battle at a node whose circle the spell shares adds nodeDCBonus.
        int returnDC = Constants.Other.baseSpellDC;

        returnDC += spell.tier;
        returnDC += spell.dcBonus;

        returnDC += ((TacticalSpell)spell).spellDC;
        if (BattleGlobal.isBattleNow && BattleGlobal.currentNode != null && spell.spellCircles.Contains(BattleGlobal.currentNodeCircle))
        {
            returnDC += Constants.Other.nodeDCBonus;
        }

        // A lord takes precedence over caster. It adds spellcraft divided by spellcraftDCModifier
        // with integer division, the Hypnotist bonus for mind-affecting spells, and one for each
        // of the spell's circles it has mastered. A FIRE and AIR spell with only FIRE mastered
        // gains 1.
        if (lord != null)
        {
            returnDC += lord.spellcraft / Constants.Other.spellcraftDCModifier;

            if (spell.descriptors.Contains(descriptorType.MindAffecting) && lord.disciplines.Contains(DisciplineEnum.Hypnotist))
            {
                returnDC += Constants.DisciplineConsts.disciplineHypnotistDCBonus;
            }
            foreach (SpellCircle circle in spell.spellCircles)
            {
                if (lord.masteries[(int)circle])
                {
                    returnDC++;
                }
            }
        }
        else if (caster != null)
        {
            // Without a lord, a hero caster adds its Enchanter tier and the ability bonus of its
            // first class: intelligence for Wizard; wisdom for Cleric, Druid and Paladin; charisma
            // for Bard and Sorcerer; none for other classes.
            returnDC += caster.AbTier(SpecialAbility.Enchanter);
            switch (caster.characterClasses[0].characterClass)
            {
                case CharacterClassEnum.Wizard:
                    returnDC += caster.abilityScores.intellegence.bonus;
                    break;

                case CharacterClassEnum.Cleric:
                case CharacterClassEnum.Druid:
                case CharacterClassEnum.Paladin:
                    returnDC += caster.abilityScores.wisdom.bonus;
                    break;

                case CharacterClassEnum.Bard:
                case CharacterClassEnum.Sorcerer:
                    returnDC += caster.abilityScores.charisma.bonus;
                    break;
            }
        }

        return returnDC;
    }

    /// <summary>
    /// Like the lord path of GetTacticalSpellDC, but with no dcBonus, spellDC or node bonus.
    /// Masteries are read from WorldTurnManager.currentFaction, not from lord.
    /// </summary>
    public static int GetStrategicSpellDC(GeneralSpell spell, WorldSorcererLord lord)
    {
        int returnDC = Constants.Other.baseSpellDC;

        returnDC += spell.tier;
        returnDC += lord.spellcraft / Constants.Other.spellcraftDCModifier;

        if (spell.descriptors.Contains(descriptorType.MindAffecting) && lord.disciplines.Contains(DisciplineEnum.Hypnotist))
        {
            returnDC += Constants.DisciplineConsts.disciplineHypnotistDCBonus;
        }

        foreach (SpellCircle circle in spell.spellCircles)
        {
            if ((WorldTurnManager.currentFaction as WorldSorcererLord).masteries[(int)circle])
            {
                returnDC++;
            }
        }

        return returnDC;
    }
    #endregion
}
