/*
 * Turns A* pathfinding results (ABPath) into lists of world tiles and per-step direction vectors,
 * and trims or merges tile lists in place. Tile paths come from mapping each path node's position
 * to a tile on a given plane. Direction paths are the differences between consecutive positions,
 * with long steps reduced to negated, clamped unit components. GetGatewaysPath walks only the
 * gateway nodes, ordering each gateway's two sides by the plane currently being crossed.
 */
using Pathfinding;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ABPathUtils {
	/// <summary>
	/// count must not exceed tilePath.Count; the result holds count-1 steps.
	/// </summary>
	public static List<Vector3> GetDirectionPath(List<WorldTileData> tilePath, int count) {
		return GetDirectionPath(tilePath.GetRange(0, count));
	}

	public static List<Vector3> GetDirectionPath(List<WorldTileData> tilePath) {
		List<Vector3> path = new List<Vector3>();

		for (int i = 0; i < tilePath.Count-1; i++) {
			path.Add(tilePath[i+1].Position - tilePath[i].Position);
			// Only steps longer than 2 are rewritten: each component above 1 in size becomes the
			// negated sign. For example, (5,0,-1) becomes (-1,0,-1).
			if (path[i].magnitude > 2) {
				float x = path[i].x; float y = path[i].z;
				if (Mathf.Abs(x) > 1) {
					x = - Mathf.Clamp(path[i].x, -1, 1);
				}
				if (Mathf.Abs(y) > 1) {
					y = - Mathf.Clamp(path[i].z, -1, 1);
				}
				path[i] = new Vector3(x, path[i].y, y);
			}
		}
		return path;
	}

	public static List<Vector3> GetDirectionPath(ABPath abPath) {
		List<Vector3> path = new List<Vector3>();

		for (int i = 0; i < abPath.vectorPath.Count-1; i++) {
			path.Add(abPath.vectorPath[i+1] - abPath.vectorPath[i]);
			if (path[i].magnitude > 2) {
				float x = path[i].x; float y = path[i].z;
				// This overload rewrites a component only when it is above 2 in size, where the
				// tile overload uses 1.
				if (Mathf.Abs(path[i].x) > 2) {
					x = - Mathf.Clamp(path[i].x, -1, 1);
				}
				if (Mathf.Abs(path[i].z) > 2) {
					y = - Mathf.Clamp(path[i].z, -1, 1);
				}
				path[i] = new Vector3(x, path[i].y, y);
			}
		}
		return path;
	}

	public static List<Vector3> GetRiverDirectionPath(List<WorldTileData> tilePath) {
		List<Vector3> path = new List<Vector3>();

		for (int i = 0; i < tilePath.Count - 1; i++) {
			path.Add(tilePath[i + 1].Position - tilePath[i].Position);
			if (path[i].magnitude > 2)
			{
                // Here both components are negated and clamped without a per-component test, so
                // (-4,0,1) becomes (1,0,-1).
                float x = -Mathf.Clamp(path[i].x, -1, 1);
                float y = -Mathf.Clamp(path[i].z, -1, 1);

                path[i] = new Vector3(x, path[i].y, y);
                
            }
		}
		return path;
	}

    public static List<Vector3> GetRiverDirectionPath(ABPath abPath, WorldPlaneData plane) {
        
        // The tile path stops at the first coast tile and has its loops removed before being
        // turned into directions.
        return GetRiverDirectionPath(GetTilePath(abPath,plane,true,true));
    }

    public static List<WorldTileData> GetGatewaysPath(ABPath abPath, WorldTileData entry)
    {
        List<WorldTileData> path = new List<WorldTileData>();
        var plane = entry.plane;

        int i = 0;
        // The exact type is compared, so subclasses of GatewayNode are skipped.
        List<GatewayNode> gateways = abPath.path.Where(gn => gn.GetType() == typeof(GatewayNode)).Cast<GatewayNode>().ToList();
        foreach (var g in gateways)
       {
            
            // The first and last gateways add only aSide. Middle gateways add the side on the
            // current plane first, then the other side, and move to the other side's plane.
            if (i == 0 || i == gateways.Count - 1 )
            {
                path.Add(g.aSide);
                
                i++;
                continue;
            }

            if (g.aSide.plane == plane)
            {
                path.Add(g.aSide);
                path.Add(g.bSide);
                plane = g.bSide.plane;
                
            }
            else
            {
                path.Add(g.bSide);
                path.Add(g.aSide);
                plane = g.aSide.plane;
                
            }

            i++;
        }
        return path;
        

        
    }

    /// <summary>
    /// count must not exceed abPath.path.Count.
    /// </summary>
    public static List<WorldTileData> GetTilePath(ABPath abPath, WorldPlaneData plane, int count)  {
		List<WorldTileData> path = new List<WorldTileData>();
		for (int i = 0; i < count; i++) {
			Node n = abPath.path[i];
            WorldTileData targetTile = plane.GetTileAtPosition(n.position);            
            path.Add(targetTile);
        }
		return path;
	}

	public static void MergeTilePaths(List<WorldTileData> mother, List<WorldTileData> toAdd) {
        // toAdd loses its first tile, and mother receives the rest. An empty toAdd throws.
        toAdd.RemoveAt(0);
		mother.AddRange(toAdd);
	}

	public static List<WorldTileData> GetTilePath(ABPath abPath, WorldPlaneData plane, bool clampIfCoastEnd = false, bool removeLoops = false) {
		List<WorldTileData>  path = new List<WorldTileData>();
		foreach (Node n in abPath.path) {
			WorldTileData targetTile = plane.GetTileAtPosition(n.position);
			// The coast tile itself is kept, and the nodes after it are ignored.
			if (clampIfCoastEnd && targetTile.IsCoast) {
				path.Add(targetTile);
				break;
			}
			path.Add(targetTile);
		}
        if (removeLoops)
        {
            RemoveLoops(path);
        }
		return path;
	}

	public static void ClampWhenCoastEnds(List<WorldTileData>  path) {
		int i = path.FindIndex(t => t.IsCoast);
		if (i != -1) {
			// Keeps the first coast tile. ClampWhenTileTypeBegins and ClampWhenIsRiverBegins
			// remove the matching tile as well.
			i = i + 1;
			path.RemoveRange(i, path.Count - i);
		}
	}

	public static void ClampWhenTileTypeBegins(List<WorldTileData>  path, WorldTileType type) {
		int i = path.FindIndex(t => t.Type == type);
		if (i != -1) {
			path.RemoveRange(i, path.Count - i);
		}
	}

    public static void ClampWhenIsRiverBegins(List<WorldTileData> path)
    {
        int i = path.FindIndex(t => t.isRiver);
        if (i != -1) {
            path.RemoveRange(i, path.Count - i);
        }
    }

    public static void RemoveLoops(List<WorldTileData> path)
    {
        List<WorldTileData> defLoopTiles = new List<WorldTileData>();
        List<int> loopLengths = new List<int>();
        
        // For each tile, the scan looks for its first later repeat by position, records the gap,
        // and jumps i to the repeat. This way nested loops are not recorded.
        for (int i = 0; i < path.Count - 1; i++)
        {
            for (int j = i + 1; j < path.Count ; j++)
            {
                if (path[i].Position == path[j].Position)
                {
                    defLoopTiles.Add(path[i]);
                    loopLengths.Add(j-i);
                    i = j;
                    break;
                }
            }
        }

        int count =0;
        foreach (var defLoopTile in defLoopTiles)
        {
            // IndexOf finds the recorded tile in the list as it stands after earlier removals.
            // Removing the gap keeps the repeat, so A B C A D becomes A D.
            int i = path.IndexOf(defLoopTile);
            if (i != -1 && loopLengths[count] > 0)
            {
                path.RemoveRange(i, loopLengths[count]);
            }
            count++;
        }
    }

}
