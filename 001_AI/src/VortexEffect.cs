using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using UnityEngine;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[DesignerCategoryAttribute("code")]
public class VortexEffect : SpellEffect
{
    [XmlElementAttribute("damageDice")]
    public DamageDie[] damageDice;
    SSOVortex tornado;
    bool movedThisTurn;
    [XmlIgnoreAttribute()]
    int finalPower;
    public VortexEffect()
    {

    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (!added)
        {
            added = true;
            tornado = GameObject.Instantiate(SpellManager.Me.specialObjects.Find(a => a.type == SSOEnum.VORTEX)) as SSOVortex;
            tornado.tile = targetTile;
            tornado.gameObject.transform.position = new Vector3(tornado.tile.LogicPosition.x, BattleGlobal.SampleHeight(tornado.tile.LogicPosition), tornado.tile.LogicPosition.z);
            AddItself(targetTile);
        }
        if (added)
        {
            yield return SpellManager.Me.StartCoroutine(MoveTornado());
        }
        FinishApplying();
    }

    public override IEnumerator CEApply(BattleTile targetTIle, TacticalSpell originalSpell)
    {
        movedThisTurn = false;
        for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++)
        {
            yield return SpellManager.Me.StartCoroutine(MoveStep());
        }
    }

    public override IEnumerator OnTurnStart(WorldTileData tile)
    {
        movedThisTurn = false;
        for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++)
        {
            yield return SpellManager.Me.StartCoroutine(MoveStep());
        }
    }

    public IEnumerator MoveTornado()
    {
        movedThisTurn = true;
        for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++)
        {
            yield return SpellManager.Me.StartCoroutine(MoveStep());
        }
    }
    public IEnumerator MoveStep()
    {
        if ((tornado.tile.up == null || !tornado.tile.up.graphNode.walkable) && (tornado.tile.right == null || !tornado.tile.right.graphNode.walkable)
            && (tornado.tile.down == null || !tornado.tile.down.graphNode.walkable) && (tornado.tile.left == null || !tornado.tile.left.graphNode.walkable))
            yield break;
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0: //Go Up
                if (tornado.tile.up != null && tornado.tile.up.graphNode.walkable)
                {
                    yield return BattleGlobal.unitsMenager.StartCoroutine(MoveObject(tornado.tile, tornado.tile.up, 1, 0));
                    RefreshTornadoParent(tornado.tile.up);
                }
                else { yield return BattleGlobal.unitsMenager.StartCoroutine(MoveStep()); yield break; }
                break;
            case 1: //Go Right
                if (tornado.tile.right != null && tornado.tile.right.graphNode.walkable)
                {
                    yield return BattleGlobal.unitsMenager.StartCoroutine(MoveObject(tornado.tile, tornado.tile.right, 1, 1));
                    RefreshTornadoParent(tornado.tile.right);
                }
                else { yield return BattleGlobal.unitsMenager.StartCoroutine(MoveStep()); yield break; }
                break;
            case 2: //Go Down
                if (tornado.tile.down != null && tornado.tile.down.graphNode.walkable)
                {
                    yield return BattleGlobal.unitsMenager.StartCoroutine(MoveObject(tornado.tile, tornado.tile.down, 1, 2));
                    RefreshTornadoParent(tornado.tile.down);
                }
                else { yield return BattleGlobal.unitsMenager.StartCoroutine(MoveStep()); yield break; }

                break;
            case 3: //Go Left
                if (tornado.tile.left != null && tornado.tile.left.graphNode.walkable)
                {
                    yield return BattleGlobal.unitsMenager.StartCoroutine(MoveObject(tornado.tile, tornado.tile.left, 1, 3));
                    RefreshTornadoParent(tornado.tile.left);
                }
                else { yield return BattleGlobal.unitsMenager.StartCoroutine(MoveStep()); yield break; }
                break;
        }
        if (tornado.tile.unit != null)
        {
            MoveBack(tornado.tile.unit);
            yield return BattleGlobal.unitsMenager.StartCoroutine(Damage(tornado.tile.unit));
        }
    }

    void MoveBack(BattleUnit unit)
    {
        if (unit.Stats.size == UnitSizeEnum.MEDIUM)
        {
            if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], 1, DirectionsEnum.DOWN);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit);
                    Vector3 start = unit.position.tiles[0].transform.position;
                    Vector3 finish = BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y - finalPower].transform.position;
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(start, finish, unit, false));
                }
            }
            else
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], 1, DirectionsEnum.UP);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit);
                    Vector3 start = unit.position.tiles[0].transform.position;
                    Vector3 finish = BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y + finalPower].transform.position;
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(start, finish, unit, true));
                }
            }
        }

        else
        {
            if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], 1, DirectionsEnum.DOWN);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit);
                    Vector3 start = GetMiddleGroundPosition2x2(unit.position.tiles[0]);
                    Vector3 finish = GetMiddleGroundPosition2x2(BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y - finalPower]);
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(start, finish, unit, false));
                }
            }
            else
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], 1, DirectionsEnum.UP);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit);
                    int y = unit.position.tiles[0].y;
                    for (int i = 0; i < 4; i++)
                    {
                        if (unit.position.tiles[i].y < y)
                        {
                            y = unit.position.tiles[i].y;
                            break; 
                        }
                    }

                    Vector3 start = GetMiddleGroundPosition2x2(unit.position.tiles[0]);
                    Vector3 finish = GetMiddleGroundPosition2x2(BattleGlobal.tiles[unit.position.tiles[0].x, y + finalPower]);
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(start, finish, unit, true));
                }
            }
        }
    }

    int GetMaxWalkableTiles(BattleTile start, int max, DirectionsEnum direction)
    {
        start.unit.UpdateGraphForMe(true,true);
        BattleTile currentTile = start;
        int maxWalkable = 0;
        while (true)
        {
            if (maxWalkable == max)
                return maxWalkable;
            switch (direction)
            {
                case DirectionsEnum.DOWN:
                    if (currentTile.down != null && currentTile.down.unit == null && currentTile.down.graphNode.walkable)
                    {
                        currentTile = currentTile.down;
                        maxWalkable++;
                    }
                    else return maxWalkable;
                    break;
                case DirectionsEnum.UP:
                    if (currentTile.up != null && currentTile.up.unit == null && currentTile.up.graphNode.walkable)
                    {
                        currentTile = currentTile.up;
                        maxWalkable++;
                    }
                    else return maxWalkable;
                    break;
                case DirectionsEnum.LEFT:
                    if (currentTile.left != null && currentTile.left.unit == null && currentTile.left.graphNode.walkable)
                    {
                        currentTile = currentTile.left;
                        maxWalkable++;
                    }
                    else return maxWalkable;
                    break;
                case DirectionsEnum.RIGHT:
                    if (currentTile.right != null && currentTile.down.right == null && currentTile.right.graphNode.walkable)
                    {
                        currentTile = currentTile.right;
                        maxWalkable++;
                    }
                    else return maxWalkable;
                    break;
            }
        }
    }

    IEnumerator MoveObject(BattleTile source, BattleTile target, float overTime, int mode)
    {
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            tornado.transform.position = Vector3.Lerp(source.LogicPosition, target.LogicPosition, (Time.time - startTime) / overTime);
            yield return null;
        }
        tornado.gameObject.transform.position = new Vector3(tornado.tile.LogicPosition.x, BattleGlobal.SampleHeight(tornado.tile.LogicPosition), tornado.tile.LogicPosition.z);
    }
    public IEnumerator UnitMover(Vector3 start, Vector3 finish, BattleUnit unit, bool increase)
    {
        float startTime = Time.time;
        float length = Vector3.Distance(start, finish);
        float speed = 5.0f;
        bool destinationReached = false; 
        while (!destinationReached)
        {
            float distCovered = (Time.time - startTime) * speed;
            float fracJourney = distCovered / length;
            unit.transform.position = Vector3.Lerp(start, finish, fracJourney);
            yield return new WaitForSeconds(0.03f);
            foreach (var item in unit.Members)
            {
                item.transform.position = new Vector3(item.transform.position.x, BattleGlobal.SampleHeight(item.transform.position), item.transform.position.z);
            }
            if (unit.transform.position == finish)
            {
                destinationReached = true;
            }
        }
        if(increase)
            unit.position.SetPosition(BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y + finalPower]);
        else
            unit.position.SetPosition(BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y - finalPower]);
        if (!unit.IsPlayer)
            BattleGlobal.battleProjector.MarkTile(unit, TileColorEnum.ENEMY);
        else BattleGlobal.battleProjector.MarkTile(unit, true);
    }

    public Vector3 GetMiddleGroundPosition2x2(BattleTile tile)
    {
        float _x = tile.x;
        float _y = tile.y;
        return new Vector3(_x, 0, _y);
    }

    public void RefreshTornadoParent(BattleTile target)
    {
        tornado.tile = target;
        tornado.transform.localPosition = new Vector3(target.x, tornado.transform.localPosition.y, target.y);
    }

    public IEnumerator Damage(BattleUnit unit)
    {
        SpellResolutionResults resResults = D20SpellEngine.ResolveSpell(unit.Stats, spellToResolveForLater);
        if (SpellManager.CheckResolution(unit, resResults,savedBehaviour))
        {
            AttackResults dmg = D20SpellEngine.CalculateSpellDamage(unit.Stats, SpellManager.DieConverter(damageDice), resResults);

            BattleGlobal.unitsMenager.StartCoroutine(unit.SpellDamage(dmg));
        }
        yield break;
    }
    public override void Remove(WorldTileData targetTile)
    {
        foreach (var item in tornado.particles)
        {
            item.enableEmission = false;
        }
    }
    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectVortex";
            effectDescription.args.Clear();
            effectDescription.args.Add(D20Utils.DiceToString(damageDice.ToList<DamageDie>()));
            effectDescription.args.Add("1");
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectVortex";
        effectDescription.args.Clear();
        effectDescription.args.Add(D20Utils.DiceToString(damageDice.ToList<DamageDie>()));
        effectDescription.args.Add("1");
        return effectDescription;
    }
}
