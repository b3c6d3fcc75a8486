/*
 * Tracks which board tiles a unit occupies and keeps each tile's unit reference in step with it.
 * The array has one slot for S1x1, two for S2x1 and four for S2x2, with slot 0 as the lower-left
 * anchor, and SetPosition fills it. In auto mode only the anchor is stored and no tile is claimed.
 * The neighbour and containment queries work over that array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattlePosition
{
	private UnitSize mySize;
	private BattleUnit myUnit;

	public BattleTile[] tiles;

	public BattlePosition(BattleUnit unit, BattleTile startTile, bool auto = false)
	{
		mySize = unit.Stats.size;
		myUnit = unit;
		// Auto positions always get a single slot, whatever the unit's size.
		if (!auto)
		{
			switch (mySize)
			{
				case UnitSize.S1x1:
					tiles = new BattleTile[1];
					break;
				case UnitSize.S2x2:
					tiles = new BattleTile[4];
					break;
				case UnitSize.S2x1:
					tiles = new BattleTile[2];
					break;
			}
		}
		else
		{
			tiles = new BattleTile[1];
		}
		SetPosition(startTile, auto);
	}

	/// <summary>
	/// Anchor tile. The other slots lie to the right of it and above it.
	/// </summary>
	public BattleTile Tile {
		get {
			return tiles [0];
		}
		set {
			tiles [0] = value;
		}
	}

	/// <summary>
	/// Union of the eight-way neighbours of every occupied tile, with duplicates removed and edge
	/// nulls dropped. For a multi-tile unit it also holds the unit's own tiles, since the anchor's
	/// right neighbour is slot 1.
	/// </summary>
	public List<BattleTile> Neighbours
	{
		get {
			List<BattleTile> results = new List<BattleTile>();
			foreach(BattleTile tile in tiles)
			{
				results.AddRange(tile.Neighbours8);
			}
			return results.Distinct().Where(a => a != null).ToList();
		}
	}

	/// <summary>
	/// True if any tile of the other position is in that set, so overlap with a multi-tile unit's
	/// own tiles also counts.
	/// </summary>
	public bool IsNeighbour(BattlePosition position)
	{
		List<BattleTile> neighbours = Neighbours;

		foreach (BattleTile tile in position.tiles)
		{
			if (neighbours.Contains(tile)) return true;
		}
		return false;
	}

	public bool IsNeighbour(BattleTile tile)
    {
        return Neighbours.Contains(tile);
    }

	public bool Contains(BattlePosition position, bool full)
	{
		return Contains(position.tiles.ToList(), full);
	}

	/// <summary>
	/// With full set, returns true only if all of the given tiles lie in this position; an empty
	/// list gives true with full and false without.
	/// </summary>
	public bool Contains(List<BattleTile> tiles, bool full)
	{
		bool atLeastOne = true;
		foreach (BattleTile tile in tiles)
		{
			if (this.tiles.Contains(tile))
			{
				if (!full) return true;
			}
			else atLeastOne = false;
		}
		return full ? atLeastOne : false;
	}

	/// <summary>
	/// Compares straight-line board distance, and a tie keeps the earlier slot because the
	/// comparison is strict. Example: slots (2,2) and (3,2) with target (5,2) give distances 3 and
	/// 2, so (3,2) is returned.
	/// </summary>
	public BattleTile GetNearestTile(BattleTile tile)
	{
		float minDistance = float.MaxValue;
		int id = 0;
		int nearestTile = 0;
		foreach(BattleTile positionTile in tiles)
		{
			float distance = Vector3.Distance(positionTile.LogicPosition, tile.LogicPosition);
			if (distance < minDistance)
			{
				nearestTile = id;
				minDistance = distance;
			}
			id++;
		}
		return tiles[nearestTile];
	}

	public void SetPosition(BattleTile newStartPosition, bool isAuto = false)
    {
		// Old tiles are released before new ones are claimed. A move that overlaps the old
		// footprint, such as a 2x2 unit stepping one tile right, therefore leaves the shared tiles
		// owned by the unit rather than cleared.
		if (!isAuto)
		{
			foreach (BattleTile tile in tiles)
			{
				if (tile != null)
				{
					tile.unit = null;
				}
			}
			switch (mySize)
			{
				case UnitSize.S1x1:
					tiles[0] = newStartPosition;
					tiles[0].unit = myUnit;
					break;
				case UnitSize.S2x1:
					tiles[0] = newStartPosition;
					tiles[0].unit = myUnit;
					tiles[1] = newStartPosition.right;
					tiles[1].unit = myUnit;
					break;
				case UnitSize.S2x2:
					tiles[0] = newStartPosition;
					tiles[1] = newStartPosition.right;
					tiles[2] = newStartPosition.up;
					tiles[3] = newStartPosition.upRight;
					tiles[0].unit = myUnit;
					tiles[1].unit = myUnit;
					tiles[2].unit = myUnit;
					tiles[3].unit = myUnit;
					break;
			}
		}
		else
		{
			tiles[0] = newStartPosition;
		}
    }

    /// <summary>
    /// With tilesOnly the stored tile references stay in place. Otherwise they are replaced by an
    /// empty array of the same length.
    /// </summary>
    public void ClearPosition(bool tilesOnly)
	{
		foreach (BattleTile tile in tiles)
		{
			tile.unit = null;
		}
		if (!tilesOnly)
		{
			tiles = new BattleTile[tiles.Length];
		}
	}
}
