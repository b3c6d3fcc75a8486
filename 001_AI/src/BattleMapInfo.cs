/*
 * Serializable map record holding a name plus tile and plane type arrays.
 */
using System;

[Serializable]
public class BattleMapInfo
{
    public string name;
    public WorldTileType[] tileTypes;
    public PlaneType[] planesTypes;
}
