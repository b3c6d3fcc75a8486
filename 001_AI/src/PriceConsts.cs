/*
 * Data records: the subtypes of each item type, and costs per type-subtype pair and per material.
 */
using System.Collections.Generic;

public class ItemTypeSubtypes
{
    public ItemType type;

    public List<ItemSubType> subTypes;
}
public class ItemCost
{
    public ItemType type;

    public ItemSubType subType;

    public int cost;
}

public class ItemMaterialCost
{
    public WorldTileResources material;
    public int cost;
}
