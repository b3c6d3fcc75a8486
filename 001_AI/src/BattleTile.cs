/*
 * Board tile component holding grid coordinates, links to its eight neighbours, the occupying
 * unit, deployment flags, tactical-spell state and a fog countdown. Neighbour links are filled at
 * runtime and may be null at board edges. Queries such as NeighboursS2x2, HasUnit and
 * NeighboursXxX walk those links. Distances use LogicPosition, which places y on the world z axis.
 */
using System.Linq;
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

public class BattleTile : MonoBehaviour
{
    /// <summary>
    /// Not serialized by Unity, so these links exist only after runtime setup code assigns them.
    /// </summary>
    [System.NonSerialized]
    public BattleTile left;
    [System.NonSerialized]
    public BattleTile up;
    [System.NonSerialized]
    public BattleTile right;
    [System.NonSerialized]
    public BattleTile down;

    [System.NonSerialized]
    public BattleTile upLeft;
    [System.NonSerialized]
    public BattleTile upRight;
    [System.NonSerialized]
    public BattleTile downRight;
    [System.NonSerialized]
    public BattleTile downLeft;

    public bool sthPlaced = false;

    public Node graphNode;
    public int x;
    public int y;
    public BattleUnit unit;
    public bool lightUp;
    public bool lightUp2x2 = false;
    public uint additionalPenalty = 0;
    public bool disabled = false;
	
	/// <summary>
	/// Deployment is allowed only when the flag is set, no unit stands here and the tile is not in
	/// the global obstacle list. The setter changes only the flag.
	/// </summary>
	public bool AttackerDeployEnabled
    {
		get
		{
			return unit == null && !this.Obstacle && attackerDeployEnabled;
		}
		set
		{
			attackerDeployEnabled = value;
		}
	}
	public bool DefenderDeployEnabled
    {
		get
		{
			return unit == null && !this.Obstacle && defenderDeployEnabled;
		}
		set
		{
			defenderDeployEnabled = value;
		}
	}
	
	/// <summary>
	/// Builds a fresh array on each call, in clockwise order starting at left. Missing edge
	/// neighbours stay null.
	/// </summary>
	public BattleTile[] Neighbours8 {
		get {
			BattleTile[] results = new BattleTile[8];
			results[0] = left;
			results[1] = upLeft;
			results[2] = up;
			results[3] = upRight;
			results[4] = right;
			results[5] = downRight;
			results[6] = down;
			results[7] = downLeft;
			return results;
		}
	}

    public bool IsNeighbour(BattleTile tile)
    {
        List<BattleTile> neighbours = new List<BattleTile>(Neighbours8);
        return neighbours.Contains(tile);
    }

    public bool IsNeighbour(BattleTile[] tiles)
    {
        List<BattleTile> neighbours = new List<BattleTile>(Neighbours8);
        bool neigh = false;
        foreach (BattleTile tile in tiles)
        {
            if (neighbours.Contains(tile))
            {
                neigh = true;
                return neigh;
            }
        }
        return neigh;
    }

    /// <summary>
    /// The other three tiles of a 2x2 block anchored here, skipping any that are off the board.
    /// </summary>
    public List<BattleTile> NeighboursS2x2 {
		get {
			List<BattleTile> results = new List<BattleTile>();
			if (up != null) results.Add(up);
			if (upRight != null) results.Add(upRight);
			if (right != null) results.Add(right);
			return results;
		}
	}

	/// <summary>
	/// Collects a dist-by-dist square centred on this tile, clamped at board edges. It first walks
	/// up to dist/2 steps left and then down, counting only the steps actually taken. It then scans
	/// columns rightward and rows upward from that corner. Example: dist 3 in open ground gives x =
	/// 1, one step left and one down, then 3 columns by 3 rows, which is nine tiles including this
	/// one.
	/// </summary>
	public List<BattleTile> NeighboursXxX(int dist)
    {
        if (dist == 1) return Neighbours8.ToList();
		if (dist % 2 == 0)
		{
			Debug.LogError("You can only use odd numbers as an argument! Increasing by 1.");
			dist++;
		}
		int x = dist / 2;
		List<BattleTile> results = new List<BattleTile>();
		BattleTile startTile = this;
		int right = 0;
		int down = 0;
		for (int i = 0; i < x; i++)
		{
			if (startTile.left != null)
			{
				startTile = startTile.left;
				right++;
			}
		}
		for (int i = 0; i < x; i++)
		{
			if (startTile.down != null)
			{
				startTile = startTile.down;
				down++;
			}
		}
		// The column and row counts add the steps actually taken, so near a left or bottom edge
		// fewer tiles are collected on that side.
		for (int i = 0; i <= x + right; i++)
		{
			BattleTile newStartTile = startTile;
			for (int j = 0; j <= x + down; j++)
			{
				results.Add(newStartTile);
				if (newStartTile.up != null)
				{
					newStartTile = newStartTile.up;
				}
			}
			if (startTile.right != null)
			{
				startTile = startTile.right;
			}
		}
		return results;
	}
	
	/// <summary>
	/// S2x2 checks this tile plus the three block tiles above and to the right. S2x1 and any other
	/// size fall through to false.
	/// </summary>
	public bool HasUnit(UnitSize size)
    {
		switch (size)
		{
			case UnitSize.S1x1:
				return !(unit == null);
			case UnitSize.S2x2:
				if (unit != null) return true;
				foreach(BattleTile tile in NeighboursS2x2)
				{
					if (tile.unit != null) return true;
				}
				return false;
		}
		return false;
	}

    public Vector3 LogicPosition
    {
        get { return new Vector3(x, 0, y); }
    }

    /// <summary>
    /// Euclidean distance rounded to an int. A diagonal neighbour gives 1.41, rounded to 1, and
    /// (0,0) to (2,2) gives 2.83, rounded to 3.
    /// </summary>
    public static int Distance(BattleTile A, BattleTile B)
    {
        return Mathf.RoundToInt(Vector3.Distance(A.LogicPosition, B.LogicPosition));
    }

    public static float FloatDistance(BattleTile A, BattleTile B)
    {
        return Vector3.Distance(A.LogicPosition, B.LogicPosition);
    }

	public BattleUnit Unit {
		get {
			return unit;
		}
		set {
			unit = value;
		}
	}
	
	/// <summary>
	/// A tile counts as an obstacle only by membership in BattleGlobal.obstaclesTiles. The covering
	/// object plays no part here.
	/// </summary>
	public bool Obstacle
    {
		get {
			return BattleGlobal.obstaclesTiles.Contains(this);
		}
	}
	public GameObject tileFog;
	public int fogCooldown;
	public bool fogActive;
    public List<TacticalSpell> currentTacticalSpells = new List<TacticalSpell>();
	public bool attackerDeployEnabled = false;
	public bool defenderDeployEnabled = false;
    public float avgDeployLength = 0f;
    public SpellResolutionResults resolutionResults;

    /// <summary>
    /// The countdown drops once per frame, so fogCooldown is measured in frames. At zero or below,
    /// the fog object is hidden and the countdown stops.
    /// </summary>
    void Update()
    {
        if (fogActive)
        {
            if (fogCooldown <= 0)
            {
                tileFog.SetActive(false);
                fogActive = false;
            }
            else
                fogCooldown--;
        }
    }
}
