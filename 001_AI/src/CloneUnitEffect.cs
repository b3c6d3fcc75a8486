using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class CloneUnitEffect : SpellEffect {
    [XmlIgnoreAttribute()]
    private BattleUnit tempBattleUnit;
    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget;

    public CloneUnitEffect() {
    }    

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null)
        {
            WorldUnitData tempUnit = null;
            BattleTile tempTile = FindNearestTile(targetTile, targetTile.unit.Stats.size);
            if (tempTile == null)
            {
                BattleGlobal.unitsMenager.RefreshAuras();
                FinishApplying();
                yield break;
            }

            tempUnit = new WorldUnitData(targetTile.unit.worldUnit);

            if (BattleTurnControl.currentFaction == BattleTurnControl.defenderFaction)
            {
                tempBattleUnit = BattleGlobal.unitsMenager.CreateUnit(tempUnit, tempTile.x, tempTile.y, true, true, false);
                tempBattleUnit.Stats.AddAbility(SpecialAbility.SummonedCreature);
                BattleUnitsMenager.defenderSummonedUnits.Add(tempBattleUnit);
            }
            else
            {
                tempBattleUnit = BattleGlobal.unitsMenager.CreateUnit(tempUnit, tempTile.x, tempTile.y, true, true, true);
                tempBattleUnit.Stats.AddAbility(SpecialAbility.SummonedCreature);
                BattleUnitsMenager.attackerSummonedUnits.Add(tempBattleUnit);
            }

            tempBattleUnit.Stats.SetLevel(targetTile.unit.Stats.level);
            tempBattleUnit.Stats.hitPoints = targetTile.unit.Stats.hitPoints;
            tempBattleUnit.Stats.currentAmmo = targetTile.unit.Stats.currentAmmo;
            BattleGlobal.unitsMenager.StartCoroutine(tempBattleUnit.UpdateSquadCount());
            BattleGlobal.battleProjector.MarkTile(tempBattleUnit, true);
        }

        BattleGlobal.unitsMenager.RefreshAuras();

        FinishApplying();
        yield break;
    }

    public BattleTile FindNearestTile(BattleTile start, UnitSize size)
    {
        BattleTile resultTile = null;
        float distance = 10000.0f;

        if (size == UnitSize.S1x1)
        {
            foreach (BattleTile t in start.NeighboursXxX(13))
            {
                if(!t.graphNode.walkable)                
                    continue;
                
                    float tempDistance = Vector3.Distance(start.LogicPosition, t.LogicPosition);

                    if (tempDistance < distance && t.unit == null && t != start)
                    {
                        distance = tempDistance;
                        resultTile = t;
                    }                
            }
            if (resultTile != null)
                return resultTile;
        }
        else if (size == UnitSize.S2x2)
        {
            foreach (BattleTile t in start.NeighboursXxX(13))
            {
                if (!t.graphNode.walkable)
                    continue;

                if (t.unit == null && t.up != null && t.up.graphNode.walkable && t.up.unit == null && t.upRight != null && t.upRight.graphNode.walkable && t.upRight.unit == null && t.right != null && t.right.graphNode.walkable && t.right.unit == null && t != start)
                {
                    float tempDistance = Vector3.Distance(start.LogicPosition, t.LogicPosition);

                    if (tempDistance < distance)
                    {
                        distance = tempDistance;
                        resultTile = t;
                    }
                }
            }
            if (resultTile != null)
                return resultTile;
        }
        return resultTile;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCloneUnit";

        return effectDescription;
    }
}
