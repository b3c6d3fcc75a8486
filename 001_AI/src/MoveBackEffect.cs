using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Collections;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MoveBackEffect : SpellEffect
{
    public int rangeDie;
    public int rangeDieCount;

    [XmlIgnore()]
    private int power;
    [XmlIgnore()]
    private int finalPower;

    public MoveBackEffect()
    {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
        {
            power = 0;
            for (int i = 0; i < rangeDieCount; i++)
            {
                power += Random.Range(1, rangeDie + 1);
            }
            MoveBack(targetTile.unit);
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectMoveBack";

        effectDescription.args.Clear();
        effectDescription.args.Add(rangeDieCount.ToString() + "d" + rangeDie.ToString());
        return effectDescription;
    }

    private void MoveBack(BattleUnit unit)
    {
        if(unit.Stats.size == UnitSizes.SMALL)
        {
            if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], power, DirectionsEnum.DOWN);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit, false);
                    Vector3 startVector = unit.position.tiles[0].transform.position;
                    Vector3 finishVector = BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y - finalPower].transform.position;
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(startVector, finishVector, unit, false));
                }
            }
            else
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], power, DirectionsEnum.UP);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit, false);
                    Vector3 startVector = unit.position.tiles[0].transform.position;
                    Vector3 finishVector = BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y + finalPower].transform.position;
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(startVector, finishVector, unit, true));
                }
            }
        }
        else
        {
            if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], power, DirectionsEnum.DOWN);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit, false);
                    Vector3 startVector = GetMiddleGroundPosition2x2(unit.position.tiles[0]);
                    Vector3 finishVector = GetMiddleGroundPosition2x2(BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y - finalPower]);
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(startVector, finishVector, unit, false));
                }
            }
            else
            {
                finalPower = GetMaxWalkableTiles(unit.position.tiles[0], power, DirectionsEnum.UP);
                if (finalPower > 0)
                {
                    BattleGlobal.battleProjector.UnMarkTile(unit, false);
                    int minY = unit.position.tiles[0].y;
                    for (int i = 0; i < 4; i++)
                    {
                        if (unit.position.tiles[i].y < minY)
                        {
                            minY = unit.position.tiles[i].y;
                            break;
                        }

                    }
                    Vector3 startVector = GetMiddleGroundPosition2x2(unit.position.tiles[0]);
                    Vector3 finishVector = GetMiddleGroundPosition2x2(BattleGlobal.tiles[unit.position.tiles[0].x, minY + finalPower]);
                    BattleGlobal.unitsMenager.StartCoroutine(UnitMover(startVector, finishVector, unit, true));
                }
            }
        }
    }

    public IEnumerator UnitMover(Vector3 start, Vector3 finish, BattleUnit unit, bool increase)
    {
        float startTime = Time.time;
        float length = Vector3.Distance(start, finish);
        float speed = 5;
        bool destinationReached = false;

        while (!destinationReached)
        {
            float distCovered = (Time.time - startTime) * speed;
            float fracJourney = distCovered / length;
            unit.transform.position = Vector3.Lerp(start, finish, fracJourney);
            yield return new WaitForSeconds(0.03f);

            foreach (GameObject member in unit.Members)
            {
                member.transform.position = new Vector3(member.transform.position.x, BattleGlobal.SampleHeight(member.transform.position), member.transform.position.z);
            }
            if (unit.transform.position == finish)
            {
                destinationReached = true;
            }
        }

        if (increase)
        {
            unit.position.SetPosition(BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y + finalPower]);
        }
        else
        {
            unit.position.SetPosition(BattleGlobal.tiles[unit.position.tiles[0].x, unit.position.tiles[0].y - finalPower]);
        }
        if(!unit.IsPlayer)
            BattleGlobal.battleProjector.MarkTile(unit, TileColorEnum.ENEMY);
        else
            BattleGlobal.battleProjector.MarkTile(unit, true);
        yield break;
    }


    public Vector3 GetMiddleGroundPosition2x2(BattleTile tile)
    {
        float x = tile.x;
        float z = tile.y;

        return new Vector3(x, 0, z);
    }

    private int GetMaxWalkableTiles(BattleTile start, int max, DirectionsEnum direction)
    {
        start.unit.UpdateGraphForMe();
        BattleTile tempTile = start;
        int m = 0;
        while (true)
        {
            if (m == max)
                return m;
            switch (direction)
            {
                case DirectionsEnum.DOWN:
                    if (tempTile.down != null && tempTile.down.unit == null && tempTile.down.graphNode.walkable)
                    {
                        tempTile = tempTile.down;
                        m++;
                    }
                    else return m;
                    break;
                case DirectionsEnum.UP:
                    if (tempTile.up != null && tempTile.up.unit == null && tempTile.up.graphNode.walkable)
                    {
                        tempTile = tempTile.up;
                        m++;
                    }
                    else return m;
                    break;
                case DirectionsEnum.LEFT:
                    if (tempTile.left != null && tempTile.left.unit == null && tempTile.left.graphNode.walkable)
                    {
                        tempTile = tempTile.left;
                        m++;
                    }
                    else return m;
                    break;
                case DirectionsEnum.RIGHT:
                    if (tempTile.right != null && tempTile.down.right == null && tempTile.right.graphNode.walkable)
                    {
                        tempTile = tempTile.right;
                        m++;
                    }
                    else return m;
                    break;
            }
        }
    }
}
