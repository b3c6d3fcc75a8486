/*
 * Holds a world tile together with a turn count and a flag, all set once by the constructor.
 */
using UnityEngine;

public class PathHighlightObject
{
    public WorldTileData targetTile;
    public int turnCount;
    public bool avInFirstTurn;

    public PathHighlightObject(WorldTileData t, int tC, bool avIFT)
    {
        targetTile = t;
        turnCount = tC;
        avInFirstTurn = avIFT;
    }
}
