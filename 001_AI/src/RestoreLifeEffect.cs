using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable]
[DesignerCategory("code")]
public class RestoreLifeEffect : SpellEffect {
    public override IEnumerator CEApply(TacticalSpell originalSpell) {
        List<WorldUnitData> unitsToResurrectAttacker = new List<WorldUnitData>();
        List<WorldUnitData> unitsToResurrectDefender = new List<WorldUnitData>();
        if ((object)BattleTurnControl.currentFaction == (object)BattleTurnControl.attackerFaction) {
            for (int index = BattleUnitsMenager.attackerDefeatedUnits.Count - 1; index >= 0; index--) {
                if (!BattleUnitsMenager.attackerDefeatedUnits[index].Stats.HasAbility(SpecialAbility.Undead) && !BattleUnitsMenager.attackerDefeatedUnits[index].Stats.HasAbility(SpecialAbility.Construct) && !BattleUnitsMenager.attackerSummonedUnits.Contains(BattleUnitsMenager.attackerDefeatedUnits[index])) {
                    unitsToResurrectAttacker.Add(BattleUnitsMenager.attackerDefeatedUnits[index].worldUnit);
                    BattleUnitsMenager.attackerDefeatedUnits[index].Stats.hitPoints = BattleUnitsMenager.attackerDefeatedUnits[index].Stats.MaxHitPoints;
                    BattleUnitsMenager.attackerDefeatedUnits.RemoveAt(index);
                }
            }
        } else {
            for (int index = BattleUnitsMenager.defenderDefeatedUnits.Count - 1; index >= 0; index--) {
                if (!BattleUnitsMenager.defenderDefeatedUnits[index].Stats.HasAbility(SpecialAbility.Undead) && !BattleUnitsMenager.defenderDefeatedUnits[index].Stats.HasAbility(SpecialAbility.Construct) && !BattleUnitsMenager.defenderSummonedUnits.Contains(BattleUnitsMenager.defenderDefeatedUnits[index])) {
                    BattleUnitsMenager.defenderDefeatedUnits[index].Stats.hitPoints = BattleUnitsMenager.defenderDefeatedUnits[index].Stats.MaxHitPoints;
                    unitsToResurrectDefender.Add(BattleUnitsMenager.defenderDefeatedUnits[index].worldUnit);
                    BattleUnitsMenager.defenderDefeatedUnits.RemoveAt(index);
                }
            }
        }
        this.DeployAuto(unitsToResurrectAttacker, unitsToResurrectDefender, BattleGlobal.mapWidth, BattleGlobal.mapHeight, false);
        yield break;
    }

    private void DeployAuto(List<WorldUnitData> attackerUnits, List<WorldUnitData> defenderUnits, int width, int height, bool aiOnly) {
        List<WorldUnitData> attackerRangedLarge = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)attackerUnits, (Func<WorldUnitData, bool>)(u => {
            if (u.stats.size == UnitSize.S2x2 && u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null))
                return true;
            else
                return false;
        })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> attackerRangedSmall = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)attackerUnits, (Func<WorldUnitData, bool>)(u => { if ((int)u.stats.size == 0 && u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> attackerMeleeLarge = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)attackerUnits, (Func<WorldUnitData, bool>)(u => { if (u.stats.size == UnitSize.S2x2 && !u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> attackerMeleeSmall = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)attackerUnits, (Func<WorldUnitData, bool>)(u => { if ((int)u.stats.size == 0 && !u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> defenderRangedLarge = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)defenderUnits, (Func<WorldUnitData, bool>)(u => { if (u.stats.size == UnitSize.S2x2 && u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> defenderRangedSmall = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)defenderUnits, (Func<WorldUnitData, bool>)(u => { if ((int)u.stats.size == 0 && u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> defenderMeleeLarge = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)defenderUnits, (Func<WorldUnitData, bool>)(u => { if (u.stats.size == UnitSize.S2x2 && !u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<WorldUnitData> defenderMeleeSmall = Enumerable.ToList<WorldUnitData>(Enumerable.OrderBy<WorldUnitData, float>(Enumerable.Where<WorldUnitData>((IEnumerable<WorldUnitData>)defenderUnits, (Func<WorldUnitData, bool>)(u => { if ((int)u.stats.size == 0 && !u.HasRanged && (u.stats.type != UnitType.SHIP && u.directDeploy == null)) return true; else return false; })), (Func<WorldUnitData, float>)(u => u.GetUnitStrength(false))));
        List<BattleTile> attackerTiles = new List<BattleTile>();
        List<BattleTile> defenderTiles = new List<BattleTile>();
        foreach (BattleTile battleTile in BattleGlobal.tiles) {
            if (battleTile.attackerDeployEnabled && (UnityEngine.Object)battleTile.unit == (UnityEngine.Object)null)
                attackerTiles.Add(battleTile);
            if (battleTile.defenderDeployEnabled && (UnityEngine.Object)battleTile.unit == (UnityEngine.Object)null)
                defenderTiles.Add(battleTile);
        }
        foreach (BattleTile deployTile in attackerTiles) {
            BattleTile tile = deployTile;
            tile.avgDeployLength = defenderTiles.Count == 0 ? 0f : (float)Enumerable.Average<BattleTile>((IEnumerable<BattleTile>)defenderTiles, (Func<BattleTile, int>)(t => BattleTile.Distance(t, tile)));
        }
        foreach (BattleTile deployTile in defenderTiles) {
            BattleTile tile = deployTile;
            tile.avgDeployLength = attackerTiles.Count == 0 ? 0f : (float)Enumerable.Average<BattleTile>((IEnumerable<BattleTile>)attackerTiles, (Func<BattleTile, int>)(t => BattleTile.Distance(t, tile)));
        }
        attackerTiles = Enumerable.ToList<BattleTile>(Enumerable.OrderByDescending<BattleTile, float>((IEnumerable<BattleTile>)attackerTiles, (Func<BattleTile, float>)(t => t.avgDeployLength)));
        defenderTiles = Enumerable.ToList<BattleTile>(Enumerable.OrderByDescending<BattleTile, float>((IEnumerable<BattleTile>)defenderTiles, (Func<BattleTile, float>)(t => t.avgDeployLength)));
        List<BattleTile> attackerLargeTiles = Enumerable.ToList<BattleTile>(Enumerable.Where<BattleTile>((IEnumerable<BattleTile>)attackerTiles, (Func<BattleTile, bool>)(t => {
            if ((UnityEngine.Object)t.up != (UnityEngine.Object)null && t.up.AttackerDeployEnabled && (UnityEngine.Object)t.upRight != (UnityEngine.Object)null && (t.upRight.AttackerDeployEnabled && (UnityEngine.Object)t.right != (UnityEngine.Object)null) && t.right.AttackerDeployEnabled)
                return true;
            else
                return false;
        })));
        List<BattleTile> defenderLargeTiles = Enumerable.ToList<BattleTile>(Enumerable.Where<BattleTile>((IEnumerable<BattleTile>)defenderTiles, (Func<BattleTile, bool>)(t => {
            if ((UnityEngine.Object)t.up != (UnityEngine.Object)null && t.up.DefenderDeployEnabled && ((UnityEngine.Object)t.upRight != (UnityEngine.Object)null && t.upRight.DefenderDeployEnabled) && ((UnityEngine.Object)t.right != (UnityEngine.Object)null && t.right.DefenderDeployEnabled))
                return true;
            else
                return false;
        })));
        int attackerLargeIndex = 0;
        foreach (WorldUnitData data in attackerRangedLarge)
        {
            while (attackerLargeIndex <= attackerLargeTiles.Count - 1 && !this.IsLargeTileFree(attackerLargeTiles[attackerLargeIndex]))
                ++attackerLargeIndex;
            if (attackerLargeIndex <= attackerLargeTiles.Count - 1) {
                BattleTile battleTile = attackerLargeTiles[attackerLargeIndex];
                if ((UnityEngine.Object)battleTile.up.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.upRight.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.right.unit == (UnityEngine.Object)null) {
                    BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                    ++attackerLargeIndex;
                } else
                    ++attackerLargeIndex;
            } else
                break;
        }
        int defenderLargeIndex = 0;
        foreach (WorldUnitData data in defenderRangedLarge) {
            while (defenderLargeIndex <= defenderLargeTiles.Count - 1 && !this.IsLargeTileFree(defenderLargeTiles[defenderLargeIndex]))
                ++defenderLargeIndex;
            if (defenderLargeIndex <= defenderLargeTiles.Count - 1)
            {
                BattleTile battleTile = defenderLargeTiles[defenderLargeIndex];
                if ((UnityEngine.Object)battleTile.up.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.upRight.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.right.unit == (UnityEngine.Object)null) {
                    BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                    ++defenderLargeIndex;
                } else
                    ++defenderLargeIndex;
            } else
                break;
        }
        foreach (WorldUnitData data in attackerMeleeLarge) {
            while (attackerLargeIndex <= attackerLargeTiles.Count - 1 && !this.IsLargeTileFree(attackerLargeTiles[attackerLargeIndex]))
                ++attackerLargeIndex;
            if (attackerLargeIndex <= attackerLargeTiles.Count - 1) {
                BattleTile battleTile = attackerLargeTiles[attackerLargeIndex];
                if ((UnityEngine.Object)battleTile.up.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.upRight.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.right.unit == (UnityEngine.Object)null) {
                    BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                    ++attackerLargeIndex;
                } else
                    ++attackerLargeIndex;
            } else
                break;
        }
        foreach (WorldUnitData data in defenderMeleeLarge) {
            while (defenderLargeIndex <= defenderLargeTiles.Count - 1 && !this.IsLargeTileFree(defenderLargeTiles[defenderLargeIndex]))
                ++defenderLargeIndex;
            if (defenderLargeIndex <= defenderLargeTiles.Count - 1) {
                BattleTile battleTile = defenderLargeTiles[defenderLargeIndex];
                if ((UnityEngine.Object)battleTile.up.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.upRight.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.right.unit == (UnityEngine.Object)null)
                {
                    BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                    ++defenderLargeIndex;
                }
                else
                    ++defenderLargeIndex;
            } else
                break;
        }
        List<BattleTile> attackerFreeTiles = Enumerable.ToList<BattleTile>(Enumerable.OrderByDescending<BattleTile, float>((IEnumerable<BattleTile>)Enumerable.Where<BattleTile>((IEnumerable<BattleTile>)attackerTiles, (Func<BattleTile, bool>)(t => {
            if ((UnityEngine.Object)t.unit == (UnityEngine.Object)null)
                return true;
            else
                return false;
        })), (Func<BattleTile, float>)(t => t.avgDeployLength)));
        List<BattleTile> defenderFreeTiles = Enumerable.ToList<BattleTile>(Enumerable.OrderByDescending<BattleTile, float>((IEnumerable<BattleTile>)Enumerable.Where<BattleTile>((IEnumerable<BattleTile>)defenderTiles, (Func<BattleTile, bool>)(t => {
            if ((UnityEngine.Object)t.unit == (UnityEngine.Object)null)
                return true;
            else
                return false;
        })), (Func<BattleTile, float>)(t => t.avgDeployLength)));
        int attackerFreeIndex = 0;
        foreach (WorldUnitData data in attackerRangedSmall) {
            if (attackerFreeIndex <= attackerFreeTiles.Count - 1) {
                BattleTile battleTile = attackerFreeTiles[attackerFreeIndex];
                BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                ++attackerFreeIndex;
            } else
                break;
        }
        foreach (WorldUnitData data in attackerMeleeSmall) {
            if (attackerFreeIndex <= attackerFreeTiles.Count - 1)
            {
                BattleTile battleTile = attackerFreeTiles[attackerFreeIndex];
                BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                ++attackerFreeIndex;
            } else
                break;
        }
        int defenderFreeIndex = 0;
        foreach (WorldUnitData data in defenderRangedSmall) {
            if (defenderFreeIndex <= defenderFreeTiles.Count - 1)
            {
                BattleTile battleTile = defenderFreeTiles[defenderFreeIndex];
                BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                ++defenderFreeIndex;
            }
            else
                break;
        }
        foreach (WorldUnitData data in defenderMeleeSmall) {
            if (defenderFreeIndex <= defenderFreeTiles.Count - 1)
            {
                BattleTile battleTile = defenderFreeTiles[defenderFreeIndex];
                BattleGlobal.unitsMenager.CreateUnit(data, battleTile.x, battleTile.y, false, false, false);
                ++defenderFreeIndex;
            } else
                break;
        }
    }

    private bool IsLargeTileFree(BattleTile battleTile) {
        return (UnityEngine.Object)battleTile.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.up.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.upRight.unit == (UnityEngine.Object)null && (UnityEngine.Object)battleTile.right.unit == (UnityEngine.Object)null;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectRestoreLife";
        return this.effectDescription;
    }
}
