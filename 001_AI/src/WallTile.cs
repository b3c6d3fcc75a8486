/*
 * Keeps the rubble piece on one battle tile in step with its neighbours. Once the tile has no wall
 * unit, Refresh or FakeRefresh works out which sides still hold walls. On a change, it replaces
 * the spawned rubble with the matching variant from BattleGlobal.me.destroyedWallsGOs, and
 * AdjustGO places it on the tile. The two refresh methods differ only in which race and rubble
 * level select the prefab set.
 */
using UnityEngine;

public class WallTile : MonoBehaviour
{
	/// <summary>
	/// DEFAULT matches none of the four shapes, so the first refresh that finds no wall unit always
	/// spawns a piece.
	/// </summary>
	public WallRubbleType type = WallRubbleType.DEFAULT;
	public BattleTile tile;
	public bool destroyed = false;
	/// <summary>
	/// Rubble instance currently shown; it is destroyed and replaced whenever the shape changes.
	/// </summary>
	public GameObject go = null;

	public WallTile(BattleTile t)
	{
		tile = t;
	}

	/// <summary>
	/// Does nothing while the tile still holds a wall unit.
	/// </summary>
	public void Refresh()
	{
		if(tile.unit == null || (tile.unit != null && !tile.unit.IsWall))
		{
			bool leftDestroyed = false;
			bool rightDestroyed = false;
			
			// A side counts as broken when its neighbour exists and has no wall unit. A missing
			// neighbour counts as intact.
			if(tile.left != null)
			{
				if(tile.left.unit == null || (tile.left.unit != null && !tile.left.unit.IsWall))
				{
					leftDestroyed = true;
				}
			}
			if(tile.right != null)
			{
				if(tile.right.unit == null || (tile.right.unit != null && !tile.right.unit.IsWall))
				{
					rightDestroyed = true;
				}
			}

			// Both sides broken gives NONE, only the left gives R, only the right gives L, and
			// neither gives LR. An unchanged shape returns before any object is touched.
			if(leftDestroyed && rightDestroyed)
			{
				if(type == WallRubbleType.NONE)
				{
					return;
				}
				else
				{
					type = WallRubbleType.NONE;
				}
			}
			else if(leftDestroyed)
			{
				if(type == WallRubbleType.R)
				{
					return;
				}
				else
				{
					type = WallRubbleType.R;
				}
			}
			else if(rightDestroyed)
			{
				if(type == WallRubbleType.L)
				{
					return;
				}
				else
				{
					type = WallRubbleType.L;
				}
			}
			else
			{
				if(type == WallRubbleType.LR)
				{
					return;
				}
				else
				{
					type = WallRubbleType.LR;
				}
			}

		}
		else
		{
			return;
		}

		if(go != null) Destroy(go);
		// Picks the prefab set by defender race and the battle city's WallLevel, falling back to
		// HIGH_MEN level 0.
		DestroyedWall wallGO = BattleGlobal.me.destroyedWallsGOs.Find(a => a.race == BattleTurnControl.defenderFaction.race && a.rubbleLevel == (WorldCombatManager.battleTile.worldFeature as WFCity).WallLevel);
		if(wallGO == null)
		{
			wallGO = BattleGlobal.me.destroyedWallsGOs.Find(a => a.race == FactionRace.HIGH_MEN && a.rubbleLevel == 0);
		}

		switch(type)
		{
			case WallRubbleType.L: go = Instantiate(wallGO.L); break;
			case WallRubbleType.R: go = Instantiate(wallGO.R); break;
			case WallRubbleType.LR: go = Instantiate(wallGO.LR); break;
			case WallRubbleType.NONE: go = Instantiate(wallGO.NONE); break;
		}
		
		
		AdjustGO();
	}

	public void FakeRefresh()
	{
		if(tile.unit == null || (tile.unit != null && !tile.unit.IsWall))
		{
			bool leftDestroyed = false;
			bool rightDestroyed = false;
			
			if(tile.left != null)
			{
				if(tile.left.unit == null || (tile.left.unit != null && !tile.left.unit.IsWall))
				{
					leftDestroyed = true;
				}
			}
			if(tile.right != null)
			{
				if(tile.right.unit == null || (tile.right.unit != null && !tile.right.unit.IsWall))
				{
					rightDestroyed = true;
				}
			}

			if(leftDestroyed && rightDestroyed)
			{
				if(type == WallRubbleType.NONE)
				{
					return;
				}
				else
				{
					type = WallRubbleType.NONE;
				}
			}
			else if(leftDestroyed)
			{
				if(type == WallRubbleType.R)
				{
					return;
				}
				else
				{
					type = WallRubbleType.R;
				}
			}
			else if(rightDestroyed)
			{
				if(type == WallRubbleType.L)
				{
					return;
				}
				else
				{
					type = WallRubbleType.L;
				}
			}
			else
			{
				if(type == WallRubbleType.LR)
				{
					return;
				}
				else
				{
					type = WallRubbleType.LR;
				}
			}
			
		}
		else
		{
			return;
		}
		
		if(go != null) Destroy(go);
		// Picks the prefab set by the first attacker unit's race and
		// BattleGlobal.me.fakeWallsLevel, falling back to HIGH_MEN level 1.
		DestroyedWall wallGO = BattleGlobal.me.destroyedWallsGOs.Find(a => a.race == BattleUnitsMenager.attacker.units[0].stats.race && a.rubbleLevel == BattleGlobal.me.fakeWallsLevel);
		if(wallGO == null)
		{
			wallGO = BattleGlobal.me.destroyedWallsGOs.Find(a => a.race == FactionRace.HIGH_MEN && a.rubbleLevel == 1);
		}

		switch(type)
		{
			case WallRubbleType.L: go = Instantiate(wallGO.L); break;
			case WallRubbleType.R: go = Instantiate(wallGO.R); break;
			case WallRubbleType.LR: go = Instantiate(wallGO.LR); break;
			case WallRubbleType.NONE: go = Instantiate(wallGO.NONE); break;
		}
		
		
		AdjustGO();
	}

	/// <summary>
	/// Needs go to have been spawned by a refresh first.
	/// </summary>
	public void AdjustGO()
	{
		go.transform.position = tile.transform.position;
	}
}
